/*
 * Holds one entry with a kind, caption type, name and label for a PeopleInfo owner. It records
 * changed members in EditMembers while the owner is Added or Modified. Setters record their own
 * name, except that Owner records "PersonId" and ContMethId and State record nothing. The
 * constructors set fields directly and record nothing. ConvertCaptionTypeOfIM turns the caption
 * type into a "pre:N" string.
 */
using System;
using System.Collections.Generic;

namespace AndoridSyncGuide
{
    public class OtherContMethInfo : IPrimary
    {
        public OtherContMethInfo()
        {
            // The id stays -1 until one is given.
            _contMethId = -1;
            editMembers = new List<string>();
        }

        public OtherContMethInfo(PeopleInfo owner)
            : this()
        {
            _owner = owner;
        }

        /// <summary>
        /// Label is not a parameter and stays null. Because fields are assigned directly, nothing
        /// is recorded in EditMembers.
        /// </summary>
        public OtherContMethInfo(PeopleInfo owner, Int32 contMethId, string contMethName, ContMethkind contMethkind, CaptionType captionType, Boolean isprimary)
            : this(owner)
        {
            _contMethId = contMethId;
            _contMethName = contMethName;
            _contMethkind = contMethkind;
            _captionType = captionType;
            _isprimary = isprimary;
        }

        private String _label;

        private Boolean _isprimary;

        private PeopleInfo _owner;

        private Int32 _contMethId;

        private State state;

        public State State
        {
            get { return state; }
            set { state = value; }
        }

        private string _contMethName;


        private CaptionType _captionType;


        private ContMethkind _contMethkind;
        private List<string> editMembers;

        public List<String> EditMembers
        {
            get { return editMembers; }
            set { editMembers = value; }
        }

        public PeopleInfo Owner
        {
            get { return _owner; }
            set { _owner = value; SetEditMembers("PersonId"); }
        }

        /// <summary>
        /// Unlike the other data setters, this one leaves EditMembers unchanged.
        /// </summary>
        public int ContMethId
        {
            get { return _contMethId; }
            set { _contMethId = value; }
        }

        public ContMethkind ContMethkind
        {
            get { return _contMethkind; }
            set { _contMethkind = value; SetEditMembers("ContMethkind"); }
        }

        public String ContMethName
        {
            get { return _contMethName; }
            set { _contMethName = value; SetEditMembers("ContMethName"); }
        }

        public CaptionType CaptionType
        {
            get { return _captionType; }
            set { _captionType = value; SetEditMembers("CaptionType"); }
        }

        public String Label
        {
            get { return _label; }
            set { _label = value; SetEditMembers("Label"); }
        }

        public Boolean Isprimary
        {
            get { return _isprimary; }
            set { _isprimary = value; SetEditMembers("Isprimary"); }
        }

        /// <summary>
        /// Maps Home, Work, Other, Skype, QQ, GooleTalk, ICQ and Jabber to "pre:0" through "pre:7",
        /// in that order. For example, Skype gives "pre:3". Any other caption type returns
        /// String.Empty.
        /// </summary>
        public String ConvertCaptionTypeOfIM()
        {
            String pre = String.Empty;
            switch (_captionType) {
                case CaptionType.Home:
                    pre = "pre:0";
                    break;
                case CaptionType.Work:
                    pre = "pre:1";
                    break;
                case CaptionType.Other:
                    pre = "pre:2";
                    break;
                case CaptionType.Skype:
                    pre = "pre:3";
                    break;
                case CaptionType.QQ:
                    pre = "pre:4";
                    break;
                case CaptionType.GooleTalk:
                    pre = "pre:5";
                    break;
                case CaptionType.ICQ:
                    pre = "pre:6";
                    break;
                case CaptionType.Jabber:
                    pre = "pre:7";
                    break;
            }
            return pre;
        }
        /// <summary>
        /// Reads Owner.State, so with the parameterless constructor every recording setter throws
        /// NullReferenceException until a non-null Owner is assigned. The Owner setter itself works
        /// because it stores the new owner before calling this. Contains keeps each name to a
        /// single entry.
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
