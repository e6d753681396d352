namespace AndoridSyncGuide
{
    /// <summary>
    /// 设定属性
    /// </summary>
    public interface IPrimary
    {
        /// <summary>
        /// 获取或设置为首选属性
        /// </summary>
        bool Isprimary
        {
            // This marks whether a contact item is the preferred entry.
            get;
            set;
        }
    }
}
