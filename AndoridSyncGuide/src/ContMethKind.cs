namespace AndoridSyncGuide
{
    /// <summary>
    /// 联系方式
    /// </summary>
    public enum ContMethkind
    {                     
        /// <summary>
        /// 电子邮件
        /// </summary>
        Email = 1,

        /// <summary>
        /// 地址信息
        /// </summary>
        PostalAddress,

        /// <summary>
        /// IM takes the value 3, following PostalAddress.
        /// </summary>
        IM
    }
}
