using System;
using System.Runtime.InteropServices;


namespace SymbianDevice
{
    #region COMMON
    /// <summary>
    /// This structure indicates Date and Time:
    /// </summary>
    struct API_DATE_TIME
    {
        /// <summary>
        /// Field order and types must match the native date-time struct, because C# structs marshal
        /// with sequential layout by default. The callee reads dwSize to tell how many bytes it was
        /// given.
        /// </summary>
        public UInt32 dwSize;         ///< In,	Spesifies the size of this struct in bytes 
        public UInt16 wYear;           ///< In,	Specifies the year (0-0x0FFFF) 
        public byte bMonth;           ///< In,	Specified the month (0x01-0x0C) 
        public byte bDay;             ///< In,	Specified the day (0x01-0x1F) 
        public byte bHour;            ///< In,	Specified the hour (0x00-0x17) 
        public byte bMinute;          ///< In,	Specified the minute (0x00-0x3B) 
        public byte bSecond;          ///< In,	Specified the second (0x00-0x3B)
        public int lTimeZoneBias;     ///< In,	timeZone, i.e +3600 if now is +2h
        public int lDaylightBias;     ///< In,	TimeZone
    }
    #endregion 
}
