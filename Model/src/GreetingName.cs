namespace Model
{
    /// <summary>
    /// Which name a greeting uses.
    /// </summary>
    public enum GreetingName
    {
        FirstName,
        UserName
    }
}
