/*
 * Holds PhoneInfo entries and indexes the first primary added for each PhoneType, alongside the
 * base PrimaryInfo. GetPrimaryPhoneInfo uses that index and falls back to the first entry of the
 * type. GetPhoneInfos lists every entry of the type, and ResetState marks all entries Unchanged.
 */
using System.Collections.Generic;

namespace AndoridSyncGuide
{
    public class Phones : AttachInfoList<PhoneInfo>
    {
        private Dictionary<PhoneType, PhoneInfo> primList = new Dictionary<PhoneType, PhoneInfo>();
        /// <summary>
        /// Isprimary and PhoneType are read when the entry is added. Changing them later does not
        /// update primList.
        /// </summary>
        protected override void DoBuildPrimary(PhoneInfo info)
        {
            if (info.Isprimary && !primList.ContainsKey(info.PhoneType)) {
                primList.Add(info.PhoneType, info);
            }
            base.DoBuildPrimary(info);
        }

        /// <summary>
        /// Returns null only when no entry has the given type.
        /// </summary>
        public PhoneInfo GetPrimaryPhoneInfo(PhoneType kind)
        {
            PhoneInfo result = null;
            if (primList.ContainsKey(kind)) {
                result = primList[kind];
            }

            if (result == null && this.Count > 0) {
                foreach (PhoneInfo info in this) {
                    if (info.PhoneType == kind) {
                        result = info;
                        break;
                    }
                }
            }

            return result;
        }

        public List<PhoneInfo> GetPhoneInfos(PhoneType kind)
        {
            List<PhoneInfo> result = new List<PhoneInfo>();
            foreach (PhoneInfo info in this) {
                if (info.PhoneType == kind) {
                    result.Add(info);
                }
            }

            return result;
        }

        public void ResetState()
        {
            if (this.Count > 0) {
                foreach (PhoneInfo info in this) {
                    info.State = State.Unchanged;
                }
            }
        }
    }
}
