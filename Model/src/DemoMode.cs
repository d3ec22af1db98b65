/*
 * Five demo settings: none, quick demo, full demo, both, or quick demo alone.
 */
namespace Model
{
    public enum DemoMode
    {
        None,
        QuickDemo,
        Demo,
        DemoAndQuickDemo,
        QuickDemoOnly
    }
}
