/*
 * Base for the request models, giving each one a sessionID property.
 */
namespace TORDALOR.ZalteZa.Models
{
    public abstract class ClientRequestBase
    {
        public string sessionID { get; set; }
    }
}
