/*
 * Provider modes numbered one to three, carried as LoginResponse.ProviderMode.
 */
namespace Model
{
    public enum EProviderMode
    {
        SyriNex = 1,
        Client = 2,
        CySec = 3
    }
}
