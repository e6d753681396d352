/*
 * Organization labels: Custom is 0, then Home, Work and Other are 1-3.
 */
namespace AndoridSyncGuide
{
    /// <summary>
    /// 联系人组织中地址类型
    /// </summary>
    public enum OrgCaptionType
    {
        Home = 1,
        Work = 2,
        Other = 3,
        Custom = 0,
    }
}
