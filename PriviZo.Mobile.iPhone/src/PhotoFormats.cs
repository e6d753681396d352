namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 头像尺寸
    /// </summary>
    public enum PhotoFormats
    {
        THUMBNAIL = 0,
        MEDIUM = 1,
        ORIGINAL = 2
    }
}
