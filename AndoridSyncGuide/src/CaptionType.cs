/*
 * Address and IM labels share values: AIM equals Home (1), WindowsLive equals Work, and Yahoo
 * equals Other.
 */
namespace AndoridSyncGuide
{
    /// <summary>
    /// 地址类型
    /// </summary>
    public enum CaptionType
    {
        Home = 1,
        Work,
        Other,
        Custom = 0,
        AIM = 1,
        WindowsLive,
        Yahoo,
        Skype,
        QQ,
        GooleTalk,
        ICQ,
        Jabber,
    }
}
