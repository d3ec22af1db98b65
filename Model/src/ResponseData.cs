/*
 * Error code and message pair; the parameterless constructor sets code 0 and an empty message
 * rather than null.
 */
namespace Model
{
    public class ResponseData
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

        public ResponseData(int errCode, string errMessage)
        {
            this.ErrorCode = errCode;
            this.ErrorMessage = errMessage;
        }

        public ResponseData()
        {
            this.ErrorCode = 0;
            this.ErrorMessage = string.Empty;
        }   
    }
}
