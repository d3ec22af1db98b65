/*
 * One error entry of a reply: text, enum code and extra detail.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class ErrorMessage
    {
        public string description { get; set; }
        public ErrorCode errorCode { get; set; }
        public object errorinfo { get; set; }
    }
}
