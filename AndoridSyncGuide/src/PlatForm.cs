/*
 * Device platforms, valued 0, 1 and 2 in declaration order.
 */
namespace AndoridSyncGuide
{
    public enum PlatForm
    {
        Android,
        iPhone,
        WM
    }
}
