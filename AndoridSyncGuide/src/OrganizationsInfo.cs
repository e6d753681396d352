/*
 * Holds one organization entry for a PeopleInfo owner and tracks which of its properties were
 * changed. Every property setter except State and EditMembers records a member name through
 * SetEditMembers, but only while the owner is Added or Modified. The constructors assign fields
 * directly and record nothing. Organizations.ResetState sets State back to Unchanged.
 */
using System;
using System.Collections.Generic;

namespace AndoridSyncGuide
{
    public class OrganizationsInfo : IPrimary
    {
        public OrganizationsInfo()
        {
            // The id stays -1 until the full constructor or OrgId supplies one.
            _orgId = -1;
            editMembers = new List<string>();
        }

        public OrganizationsInfo(PeopleInfo owner)
            : this()
        {
            _owner = owner;
        }

        /// <summary>
        /// Fields are written directly, so building an entry this way leaves EditMembers empty even
        /// when the owner is Added or Modified.
        /// </summary>
        public OrganizationsInfo(PeopleInfo owner, Int32 orgId, string orgName, string position, OrgCaptionType captionType, String label, Boolean isprimary)
            : this(owner)
        {
            _orgId = orgId;
            _orgName = orgName;
            _position = position;
            _captionType = captionType;
            _label = label;
            _isprimary = isprimary;
        }

        private State state;

        public State State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// SetEditMembers adds each name at most once. Names match the property names, except that
        /// Owner records "PersonId".
        /// </summary>
        private List<String> editMembers;
        public List<String> EditMembers
        {
            get { return editMembers; }
            set { editMembers = value; }
        }

        private String _label;

        public String Label
        {
            get { return _label; }
            set { _label = value; SetEditMembers("Label"); }
        }
        private Boolean _isprimary;

        public Boolean Isprimary
        {
            get { return _isprimary; }
            set { _isprimary = value; SetEditMembers("Isprimary"); }
        }
        private String _orgName;

        public String OrgName
        {
            get { return _orgName; }
            set { _orgName = value; SetEditMembers("OrgName"); }
        }

        private String _position;

        public String Position
        {
            get { return _position; }
            set { _position = value; SetEditMembers("Position"); }
        }

        private PeopleInfo _owner;

        public PeopleInfo Owner
        {
            get { return _owner; }
            set { _owner = value; SetEditMembers("PersonId"); }
        }

        private OrgCaptionType _captionType;

        public OrgCaptionType CaptionType
        {
            get { return _captionType; }
            set { _captionType = value; SetEditMembers("CaptionType"); }
        }

        private int _orgId;

        public int OrgId
        {
            get { return _orgId; }
            set { _orgId = value; SetEditMembers("OrgId"); }
        }

        /// <summary>
        /// Reads Owner.State, so Owner must be non-null before any recording setter runs. Assigning
        /// null to Owner throws NullReferenceException here, because the new value is read right
        /// after it is stored.
        /// </summary>
        private void SetEditMembers(string name)
        {
            if (Owner.State == State.Added || Owner.State == State.Modified) {
                if (!editMembers.Contains(name)) {
                    editMembers.Add(name);
                }
            }
        }
    }
}
