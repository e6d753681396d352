namespace AndoridSyncGuide
{
    /// <summary>
    /// 数据的四种状态
    /// </summary>
    public enum State
    {
        /// <summary>
        /// 未改变
        /// </summary>
        Unchanged,

        /// <summary>
        /// 增加
        /// </summary>
        Added,

        /// <summary>
        /// 删除
        /// </summary>
        Deleted,

        /// <summary>
        /// 修改
        /// </summary>
        Modified
    }
}
