namespace AndoridSyncGuide
{
    /// <summary>
    /// 电话号码类型
    /// </summary>
    public enum PhoneType
    {
        /// <summary>
        /// 自定义
        /// </summary>
        CustomTel = 0,

        /// <summary>
        /// 住宅电话
        /// </summary>
        HomeTel,

        /// <summary>
        /// 手机号码
        /// </summary>
        MobileTel,

        /// <summary>
        /// 公司电话
        /// </summary>
        WorkTel,

        /// <summary>
        /// 公司传真
        /// </summary>
        WorkFax,

        /// <summary>
        /// 住宅传真
        /// </summary>
        HomeFax,

        /// <summary>
        /// 寻呼机
        /// </summary>
        Pager,

        /// <summary>
        /// 其他电话
        /// </summary>
        OtherTel,
    }
}
