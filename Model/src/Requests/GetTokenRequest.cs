/*
 * Request that carries only a session id string.
 */
namespace Model.Requests
{
    public class GetTokenRequest
    {
        public string sessionID{get;set;}
    }
}
