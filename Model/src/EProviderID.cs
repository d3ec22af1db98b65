/*
 * Provider identifiers; the single member MainProvider is fixed at one.
 */
namespace Model
{
    public enum EProviderID
    {
        MainProvider = 1
    }
}
