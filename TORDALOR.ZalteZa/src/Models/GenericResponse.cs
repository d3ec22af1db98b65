/*
 * Wraps any reply payload with a status, a timestamp and an error array.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class GenericResponse<T> where T : class
    {
        public T data { get; set; }
        public ErrorMessage[] errors { get; set; }
        /// <summary>
        /// False both when errors is null and when it is an empty array.
        /// </summary>
        public bool hasErrors { get { return this.errors != null && this.errors.Length > 0; } }
        public string status { get; set; }
        public string timestamp { get; set; }
    }
}
