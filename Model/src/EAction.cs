/*
 * Four kinds of change: adding, deleting or updating an item, or a snapshot.
 */
namespace Model
{
    public enum EAction
    {
        Add,
        Delete,
        Update,
        Snapshot
    }
}
