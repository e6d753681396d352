using System.Collections.Generic;
using System.Drawing;
using AndoridSyncGuide.Calendar;

namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 日历(Calendar 表的一行)及其日程
    /// </summary>
    public class CalendarEntity
    {
        public CalendarEntity()
        {
            EventList = new List<CalendarEventEntity>();
        }

        public int ID { get; set; }
        public string Title { get; set; }
        public bool ReadOnly { get; set; }
        public bool Hidden { get; set; }
        /// <summary>
        /// 是否显示颜色(2.0 及以上)
        /// </summary>
        public bool ColorDisplay { get; set; }
        public int StoreID { get; set; }
        public Color Color { get; set; }
        public List<CalendarEventEntity> EventList { get; set; }
    }
}
