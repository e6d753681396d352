/*
 * Holds OrganizationsInfo entries and indexes a primary entry for each OrgCaptionType, alongside
 * the single primary kept by AttachInfoList. Lookups prefer that index and fall back to a scan,
 * and ResetState marks every entry Unchanged.
 */
using System.Collections.Generic;

namespace AndoridSyncGuide
{
    public class Organizations : AttachInfoList<OrganizationsInfo>
    {
        private Dictionary<OrgCaptionType, OrganizationsInfo> primList = new Dictionary<OrgCaptionType, OrganizationsInfo>();
        /// <summary>
        /// The first primary added for a caption type stays in primList and later ones are not
        /// stored here, although the base still moves its PrimaryInfo to them.
        /// </summary>
        protected override void DoBuildPrimary(OrganizationsInfo info)
        {
            if (info.Isprimary && !primList.ContainsKey(info.CaptionType)) {
                primList.Add(info.CaptionType, info);
            }
            base.DoBuildPrimary(info);
        }

        /// <summary>
        /// Returns the indexed primary for kind, else the first entry of that kind in list order,
        /// else null.
        /// </summary>
        public OrganizationsInfo GetPrimaryOrgInfo(OrgCaptionType kind)
        {
            OrganizationsInfo result = null;
            if (primList.ContainsKey(kind)) {
                result = primList[kind];
            }

            if (result == null && this.Count > 0) {
                foreach (OrganizationsInfo info in this) {
                    if (info.CaptionType == kind) {
                        result = info;
                        break;
                    }
                }
            }

            return result;
        }

        public void ResetState()
        {
            if (this.Count > 0) {
                foreach (OrganizationsInfo info in this) {
                    info.State = State.Unchanged;
                }
            }
        }
    }
}
