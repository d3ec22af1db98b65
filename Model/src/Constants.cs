namespace Model
{
    /// <summary>
    /// Values shared by the data contracts of the service replies.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// XML namespace of the service's data contracts.
        /// </summary>
        public const string SchemaDotNet = "http://schemas.datacontract.org/2004/07/Model";
    }
}
