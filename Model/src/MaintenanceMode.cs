/*
 * Normal or in-maintenance state.
 */
namespace Model
{
    public enum MaintenanceMode
    {
        Normal,
        InMaintenance
    }
}
