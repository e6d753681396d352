namespace AndoridSyncGuide
{
    /// <summary>
    /// 电子邮件类型
    /// </summary>
    public enum EmailAddressType_enum
    {
        /// <summary>
        /// 未指定类型
        /// </summary>
        NotSpecified = 0,
        /// <summary>
        /// 优先
        /// </summary>
        Preferred =1,
        /// <summary>
        /// 某 Internet 服务提供商 (ISP) 提供的电子邮件地址
        /// </summary>
        Internet = 2,
        /// <summary>
        ///X400 地址类型 此值是为与备用移动设备和 PC 系统兼容而提供的
        /// </summary>
        X400 = 4,
    }
}
