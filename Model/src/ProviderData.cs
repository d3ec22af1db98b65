/*
 * Provider identity pair: a numeric id and a name.
 */
namespace Model
{
    public class ProviderData
    {
        public long ProviderID { get; set; }
        public string Name { get; set; }
    }
}
