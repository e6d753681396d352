namespace SymbianDevice.SMS
{
    /// <summary>
    /// 0 is not a member, so a default SMSType matches neither Directory nor File.
    /// </summary>
    public enum SMSType
    {
        /// <summary>
        /// 0FF
        /// </summary>
        Directory = 1,

        /// <summary>
        /// 0F0
        /// </summary>
        File = 2
    }

    /// <summary>
    /// 短信默认的类别及显示的目录
    /// </summary>
    public enum SMSDefaultFolderType
    {
        /// <summary>
        /// apple的草稿
        /// </summary>
        SmsFolderMask_Drafts = 0x1,

        /// <summary>
        /// apple的发件箱
        /// </summary>
        SmsFolderMask_OutBox = 0x2,

        /// <summary>
        /// apple的收件箱
        /// </summary>
        SmsFolderMask_Inbox = 0x3,

        /// <summary>
        /// apple的已发送
        /// </summary>
        SmsFolderMask_SentMail = 0x4,

        /// <summary>
        /// aople的已删除
        /// </summary>
        SmsFolderMask_Wastebasket = 0x5,

        /// <summary>
        /// wm的自定义文件夹名
        /// </summary>
        OtherSmsFolder = 0
    }

    /// <summary>
    /// Each flag is a single bit, so a message's state is an OR of several, for example
    /// MSGFLAG_READ | MSGFLAG_HASATTACH = 0x11. Test each flag with AND. Without [Flags], ToString
    /// on a combined value prints the number.
    /// </summary>
    public enum ReadFlags
    {
        /// <summary>
        /// OOM 未读
        /// </summary>
        MSGFLAG_READ = 0x1,

        /// <summary>
        /// 修改  否
        /// </summary>
        MSGFLAG_UNMODIFIED = 0x2,

        /// <summary>
        /// 已发送过 是
        /// </summary>
        MSGFLAG_SUBMIT = 0x4,

        /// <summary>
        /// 不确定
        /// </summary>
        MSGFLAG_UNSENT = 0x8,

        /// <summary>
        /// 包含附件
        /// </summary>
        MSGFLAG_HASATTACH = 0x10,

        /// <summary>
        /// 发件箱
        /// </summary>
        MSGFLAG_FROMME = 0x20,

        /// <summary>
        /// 重发送
        /// </summary>
        MSGFLAG_ASSOCIATED = 0x40,

        /// <summary>
        /// 待回执
        /// </summary>
        MSGFLAG_RESEND = 0x80,

        /// <summary>
        /// 已回执
        /// </summary>
        MSGFLAG_RN_PENDING = 0x100,

        /// <summary>
        /// 不确定
        /// </summary>
        MSGFLAG_NRN_PENDING = 0x200
    }
}
