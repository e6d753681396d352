/*
 * Plain mutable holder for one call-log entry. Each public property reads and writes only its own
 * private backing field, with no validation, conversion or defaults beyond the type's zero or
 * null, so callers decide every value's format and meaning.
 */
using System.Collections.Generic;
using SymbianDevice.CallLog;

namespace SymbianDevice.CallLog
{
    public class ECallLog
    {
        private int oID;
        /// <summary>
        /// Nothing here enforces that ID is unique or positive; any int, including zero, is stored
        /// as given.
        /// </summary>
        public int ID
        {
            get { return oID; }
            set { oID = value; }
        }

        private string oCallTime;
        public string CallTime
        {
            get { return oCallTime; }
            set { oCallTime = value; }
        }
        private string oContactName;
        public string ContactName
        {
            get { return oContactName; }
            set { oContactName = value; }
        }

        /// <summary>
        /// The property shares its name with its type, so inside this class CallType can mean
        /// either the property or the type.
        /// </summary>
        private CallType oCallType;
        public CallType CallType
        {
            get { return oCallType; }
            set { oCallType = value; }
        }

        private int oDuration;
        public int Duration
        {
            get { return oDuration; }
            set { oDuration = value; }
        }

        private string oPhoneNumber;
        public string PhoneNumber
        {
            get { return oPhoneNumber; }
            set { oPhoneNumber = value; }
        }

        private string oPhoneType;
        public string PhoneType
        {
            get { return oPhoneType; }
            set { oPhoneType = value; }
        }

        private string oLocation;
        public string Location
        {
            get { return oLocation; }
            set { oLocation = value; }
        }
    }
}
