namespace AndoridSyncGuide
{
    /// <summary>
    /// 地址类型
    /// </summary>
    public enum DeliveryAddressType_enum
    {
        /// <summary>
        /// 未指定类型
        /// </summary>
        NotSpecified = 0,

        /// <summary>
        /// 带有首选标记
        /// </summary>
        Preferred = 1,

        /// <summary>
        /// 国内地址
        /// </summary>
        Domestic = 2,

        /// <summary>
        /// 国际地址
        /// </summary>
        Ineternational = 4,

        /// <summary>
        /// 邮寄地址
        /// </summary>
        Postal = 8,

        /// <summary>
        /// 包裹地址
        /// </summary>
        Parcel = 16,

        /// <summary>
        /// 住所地址
        /// </summary>
        Home = 32,

        /// <summary>
        /// 公司地址
        /// </summary>
        Work = 64
    }
}
