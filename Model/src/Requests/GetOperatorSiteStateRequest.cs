/*
 * Request that carries only an operator name string.
 */
namespace Model.Requests
{
    public class GetOperatorSiteStateRequest
    {
        public string operatorName { get; set; }
    }
}
