/*
 * Keeps a list of IPrimary items and remembers a primary one as items go in through Add or Insert,
 * which hide List<T>'s versions so that DoBuildPrimary sees each added item.
 */
using System.Collections.Generic;

namespace AndoridSyncGuide
{
    public class AttachInfoList<T> : List<T> where T : IPrimary
    {
        public void Add(T info)
        {
            DoBuildPrimary(info);
            base.Add(info);
        }

        public void Insert(int index, T info)
        {
            DoBuildPrimary(info);
            base.Insert(index, info);
        }

        private T primary;
        /// <summary>
        /// Returns the item most recently added or inserted with Isprimary set, else the first
        /// item, else default when the list is empty.
        /// </summary>
        protected T PrimaryInfo
        {
            get
            {
                if (primary == null && this.Count > 0) {
                    return base[0];
                }

                return primary;
            }
        }

        protected virtual void DoBuildPrimary(T info)
        {
            if (info.Isprimary) {
                primary = info;
            }
        }
    }
}
