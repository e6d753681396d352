using System.Collections.Generic;

namespace AndoridSyncGuide
{
    /// <summary>
    /// The phone's contacts by person id, with the phone's starred group.
    /// </summary>
    public class Contacts : Dictionary<int, PeopleInfo>
    {
        /// <summary>
        /// Id of the starred group in the groups table; 0 when the phone has none.
        /// </summary>
        public int StarredGroupId { get; set; }

        /// <summary>
        /// The starred group's sync id.
        /// </summary>
        public string StarredGroupSyncId { get; set; }
    }
}
