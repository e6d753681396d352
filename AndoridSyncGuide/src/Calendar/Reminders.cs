/*
 * A reminder lead time in minutes for an event, with an int delivery method that both constructors
 * set to 1.
 */
using System;
namespace AndoridSyncGuide.Calendar
{
    /// <summary>
    /// 日程提醒时间
    /// </summary>
    [Serializable]
    public class Reminders
    {
        int eventId;
        int minutes;
        int method;

        /// <summary>
        /// 初始化Reminders类(方法默认为1)
        /// </summary>
        /// <param name="eventId">事件id</param>
        /// <param name="minutes">提写提醒时间</param>
        public Reminders(int eventId, int minutes)
        {
            this.eventId = eventId;
            this.minutes = minutes;
            this.method = 1;
        }
        /// <summary>
        /// 初始化Reminders类(方法默认为1)
        /// </summary>
        /// <param name="minutes">提写提醒时间</param>
        public Reminders(int minutes)
        {
            // Leaves eventId at 0 for a caller to set through EventId.
            this.minutes = minutes;
            this.method = 1;
        }

        /// <summary>
        /// 事件id
        /// </summary>
        public int EventId
        {
            get { return eventId; }
            set { eventId = value; }
        }
        /// <summary>
        /// 提写提醒时间
        /// </summary>
        public int Minutes
        {
            get { return minutes; }
            set { minutes = value; }
        }
        /// <summary>
        /// 方法
        /// </summary>
        public int Method
        {
            get 
            {
                // A stored 0 is rewritten to 1 on read, so Method never returns 0, even after
                // being set to 0.
                if (method == 0)
                {
                    method = 1;
                }
                return method;        
            }
            set { method = value; }
        }
    }
}
