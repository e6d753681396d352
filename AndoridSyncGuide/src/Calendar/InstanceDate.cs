using System;
namespace AndoridSyncGuide.Calendar
{
    /// <summary>
    /// 重复日程的实例
    /// </summary>
   [Serializable]
    public class InstanceDate
    {
        /// <summary>
        /// Read-only after construction; the start is not checked against the end.
        /// </summary>
        private DateTime _startDate;
        private DateTime _endDate;
        /// <summary>
        /// 实例开始时间
        /// </summary>
        public DateTime StartDate
        {
            get { return _startDate; }           
        }
        /// <summary>
        /// 实例结束时间
        /// </summary>
        public DateTime EndDate
        {
            get { return _endDate; }      
        }
        /// <summary>
        /// 实例构造函数
        /// </summary>
        /// <param name="start">开始时间日期</param>
        /// <param name="end">结束时间日期</param>
       public InstanceDate(DateTime start,DateTime end)
       {
           _startDate = start;
           _endDate = end;
       }
    }
}
