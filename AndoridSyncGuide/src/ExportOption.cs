namespace AndoridSyncGuide
{
    //导出选项
    public enum ExportOption : long
    {
        /// <summary>
        /// 导出通讯录
        /// </summary>
        AddressBook = 1,
        /// <summary> 
         /// 导出短信
        /// </summary>
        MSG = 2,
        /// <summary>
        /// 导出通话记录
        /// </summary>
        CallHistory = 4,
        /// <summary>
        /// 导出电子书
        /// </summary>
        eBook = 8,
        /// <summary>
        /// 导出应用
        /// </summary>
        Application = 16,
        /// <summary>
        /// 导出日历
        /// </summary>
        Calendar = 32,
        /// <summary>
        /// 导出记事本
        /// </summary>
        Note = 64,
        /// <summary>
        /// 个人信息: contacts, messages, call history, calendar and notes
        /// </summary>
        PIM = AddressBook | MSG | CallHistory | Calendar | Note,
        /// <summary>
        /// 全部
        /// </summary>
        ALL = PIM | eBook | Application
    }
}
