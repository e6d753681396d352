namespace AndoridSyncGuide.Calendar
{
    /// <summary>
    /// 日程同步回调函数
    /// </summary>
    /// <param name="total">总数量</param>
    /// <param name="current">当前索引</param>
    /// <param name="title">当前日程标题</param>
    /// <returns></returns>
    public delegate bool CalendarSyncCallback(int total, int current, string title);
}
