/*
 * Declares the importer contract of progress and completion events plus an Import that returns a
 * success flag, along with three sets of contact type values.
 */
using System;
using AndoridSyncGuide;

namespace iPhoneImportSyncGuide
{
    public interface SyncInterface
    {
        event EventHandler<SyncProgressEventArgs> SyncProgress;
        event EventHandler<SyncCompletedEventArgs> SyncCompleted;

        bool Import();
    }

    /// <summary>
    /// Each value is a power of two so values combine bitwise: Home | Work gives 96.
    /// </summary>
    public enum DeliveryAddressType_enum
    {
        NotSpecified = 0,
        Preferred = 1,
        Domestic = 2,
        Ineternational = 4,
        Postal = 8,
        Parcel = 16,
        Home = 32,
        Work = 64,
    }

    public enum EmailAddressType_enum
    {
        NotSpecified = 0,
        Preferred = 1,
        Internet = 2,
        X400 = 4,
    }

    public enum PhoneNumberType_enum
    {
        NotSpecified = 0,
        Preferred = 1,
        Home = 2,
        Msg = 4,
        Work = 8,
        Voice = 16,
        Fax = 32,
        Cellular = 64,
        Video = 128,
        Pager = 256,
        BBS = 512,
        Modem = 1024,
        Car = 2048,
        ISDN = 4096,
        PCS = 8192,
    }
}
