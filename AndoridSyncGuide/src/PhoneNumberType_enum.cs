namespace AndoridSyncGuide
{
    /// <summary>
    /// 电话号码类型
    /// </summary>
    public enum PhoneNumberType_enum
    {
        /// <summary>
        /// 无
        /// </summary>
        None = -1,

        /// <summary>
        ///  没有指定类型。
        /// </summary>
        NotSpecified = 0,

        /// <summary>
        /// 首选
        /// </summary>
        Preferred = 1,

        /// <summary>
        /// 住宅号码
        /// </summary>
        Home = 2,

        /// <summary>
        /// 移动设备发送的短信(SMS) 文本消息
        /// </summary>
        Msg = 4,

        /// <summary>
        /// 在工作时所使用的号码
        /// </summary>
        Work = 8,

        /// <summary>
        /// 来自语音邮件系统的号码 (PTYPE_VOICEMAIL)。
        /// </summary>
        Voice = 16,

        /// <summary>
        /// 传真号码
        /// </summary>
        Fax = 32,

        /// <summary>
        /// 移动电话号码(手机电话号码) 
        /// </summary>
        Cellular = 64,

        /// <summary>
        /// 视频会议或可视电话号码
        /// </summary>
        Video = 128,

        /// <summary>
        /// 该号码与寻呼机或电报机相关。此属性在 RIM pagegateway.cpl 中使用。
        /// </summary>
        Pager = 256,

        /// <summary>
        ///用于远程登录电子布告栏服务 (BBS) 的号码
        /// </summary>
        BBS = 512,

        /// <summary>
        /// 与调制解调器一起使用的号码，用来串行连接到 PC 或终端设备
        /// </summary>
        Modem = 1024,

        /// <summary>
        /// 与车载电话一起使用的号码
        /// </summary>
        Car = 2048,

        /// <summary>
        /// 与综合服务数字化网络 (ISDN) 服务一起使用的号码
        /// </summary>
        ISDN = 4096,

        /// <summary>
        /// 个人通信服务 (PCS)，基于数字技术的移动设备通讯服务
        /// </summary>
        PCS = 8192
    }
}
