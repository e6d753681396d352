namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 恢复数据库进度回调,cancel 设为 true 中止恢复
    /// </summary>
    public delegate void RestoreDbCallback(int total, int index, string text, ref bool cancel);
}
