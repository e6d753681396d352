/*
 * Holds OtherContMethInfo entries and indexes primaries by ContMethkind and then by CaptionType,
 * so each kind and caption pair keeps the first primary added. Lookups use that index and fall
 * back to the first matching entry, or they list every match. ResetState marks all entries
 * Unchanged.
 */
using System.Collections.Generic;

namespace AndoridSyncGuide
{
    public class OtherContMeths : AttachInfoList<OtherContMethInfo>
    {
        private Dictionary<ContMethkind, Dictionary<CaptionType, OtherContMethInfo>> primList = new Dictionary<ContMethkind, Dictionary<CaptionType, OtherContMethInfo>>();
        /// <summary>
        /// The inner dictionary for a kind is created on the first primary of that kind. A later
        /// primary for the same pair is not stored here, but it still becomes the base PrimaryInfo.
        /// </summary>
        protected override void DoBuildPrimary(OtherContMethInfo info)
        {
            if (info.Isprimary) {
                if (!primList.ContainsKey(info.ContMethkind)) {
                    primList.Add(info.ContMethkind, new Dictionary<CaptionType, OtherContMethInfo>());
                }
                if (!primList[info.ContMethkind].ContainsKey(info.CaptionType)) {
                    primList[info.ContMethkind].Add(info.CaptionType, info);
                }
            }
            base.DoBuildPrimary(info);
        }

        /// <summary>
        /// Returns the indexed primary for the pair, else the first entry in list order matching
        /// both kind and type, else null.
        /// </summary>
        public OtherContMethInfo GetPrimaryContMethInfo(ContMethkind kind, CaptionType type)
        {
            OtherContMethInfo result = null;
            if (primList.ContainsKey(kind) && primList[kind].ContainsKey(type)) {
                result = primList[kind][type];
            }

            if (result == null && this.Count > 0) {
                foreach (OtherContMethInfo info in this) {
                    if (info.ContMethkind == kind && info.CaptionType == type) {
                        result = info;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a new list in list order, empty when nothing matches. It ignores the primary
        /// index.
        /// </summary>
        public List<OtherContMethInfo> GetContMethInfos(ContMethkind kind, CaptionType type)
        {
            List<OtherContMethInfo> result = new List<OtherContMethInfo>();
            foreach (OtherContMethInfo info in this) {
                if (info.ContMethkind == kind && info.CaptionType == type) {
                    result.Add(info);
                }
            }

            return result;
        }

        public void ResetState()
        {
            if (this.Count > 0) {
                foreach (OtherContMethInfo info in this) {
                    info.State = State.Unchanged;
                }
            }
        }
    }
}
