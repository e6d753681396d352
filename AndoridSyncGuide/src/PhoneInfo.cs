/*
 * Holds one phone number entry for a PeopleInfo owner and records edited members in EditMembers
 * while the owner is Added or Modified. Number, Label, Isprimary and PhoneType record their names.
 * Owner, PhoneId and State record nothing, and the constructors set fields directly. NumberKey
 * exposes the number reversed and builds it on first use.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AndoridSyncGuide
{
    public class PhoneInfo : IPrimary
    {
        public PhoneInfo()
        {
            // The id stays -1 until the full constructor or PhoneId sets it.
            _phoneId = -1;
            editMembers = new List<string>();
        }

        public PhoneInfo(PeopleInfo owner)
            : this()
        {
            _owner = owner;
        }

        public PhoneInfo(PeopleInfo owner, int phoneId, String number, String label, Boolean isprimary, PhoneType phoneType)
            : this(owner)
        {
            _phoneId = phoneId;
            _number = number;
            _label = label;
            _isprimary = isprimary;
            _phoneType = phoneType;
        }

        private List<String> editMembers;
        public List<String> EditMembers
        {
            get { return editMembers; }
            set { editMembers = value; }
        }

        private State state;

        public State State
        {
            get { return state; }
            set { state = value; }
        }

        private PeopleInfo _owner;

        /// <summary>
        /// Unlike the other entry types, assigning Owner records nothing, so a null owner can be
        /// stored without throwing.
        /// </summary>
        public PeopleInfo Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }
        private int _phoneId;

        public int PhoneId
        {
            get { return _phoneId; }
            set { _phoneId = value; }
        }

        private Boolean _isprimary;

        public Boolean Isprimary
        {
            get { return _isprimary; }
            set { _isprimary = value; SetEditMembers("Isprimary"); }
        }

        private String _label;
        public String Label
        {
            get { return _label; }
            set { _label = value; SetEditMembers("Label"); }
        }


        private String _number;
        public String Number
        {
            get { return _number; }
            set { _number = value; SetEditMembers("Number"); }
        }

        private String _numberkey;
        /// <summary>
        /// Built on the first read where Number is non-empty and kept in _numberkey, then reused on
        /// later reads as long as it is non-empty. Returns null if read before Number has ever been
        /// non-empty.
        /// </summary>
        public String NumberKey
        {
            get
            {
                if (!String.IsNullOrEmpty(_number) && String.IsNullOrEmpty(_numberkey)) {
                    _numberkey = GetNumberKey();
                }

                return _numberkey;
            }
        }

        /// <summary>
        /// Reverses the number character by character, so "0123456" gives "6543210". A null or
        /// empty number gives String.Empty.
        /// </summary>
        private String GetNumberKey()
        {
            if (!String.IsNullOrEmpty(_number)) {
                StringBuilder key = new StringBuilder();
                int length = _number.Length;
                for (int i = length - 1; i >= 0; i--) {
                    key.Append(_number[i]);
                }

                return key.ToString();
            }

            return String.Empty;
        }

        private PhoneType _phoneType;
        public PhoneType PhoneType
        {
            get { return _phoneType; }
            set { _phoneType = value; SetEditMembers("PhoneType"); }
        }

        /// <summary>
        /// Reads Owner.State, so Owner must be non-null before any recording setter runs. Each name
        /// is added at most once.
        /// </summary>
        private void SetEditMembers(string name) {
            if (Owner.State == State.Added || Owner.State == State.Modified) {
                if (!editMembers.Contains(name)) {
                    editMembers.Add(name);
                }
            }
        }
    }
}
