using System;
using System.Runtime.InteropServices;

namespace SymbianDevice
{
    public delegate bool BoolHandle();

    /// <summary>
    /// Call log filter types
    /// </summary>
    public enum CALLLOGTYPE : int
    {
        /// <summary>
        /// 0 is the value for no filtering. The other values each name one direction and outcome,
        /// and they are not bit flags to combine.
        /// </summary>
        CALLLOGTYPE_ALL = 0,
        CALLLOGTYPE_OUT_ACCEPT = 1,
        CALLLOGTYPE_OUT_MISSED = 2,
        CALLLOGTYPE_IN_ACCEPT = 3,
        CALLLOGTYPE_IN_MISSED = 4,
    }

    /// <summary>
    /// Change state of an item
    /// </summary>
    public enum ChangeMode : int
    {
        /// <summary>
        /// Sequential values, not flags, so an item holds exactly one change state.
        /// </summary>
        Added = 0,
        Deleted = 1,
        Modified = 2,
        UnModified = 3,
    }

    /// <summary>
    /// Phone change mode CONAPI Const Defines
    /// </summary>
    internal enum CONAChangeDeviceTrustedState_ENUM : uint
    {
        /// <summary>
        /// Each value uses its own bit in 0x0F00, clear of the search options (0xF000) and copy
        /// options (0x00FF).
        /// </summary>
        CONAPI_PAIR_DEVICE = 0x0100,			///< Pairs given device.
        CONAPI_UNPAIR_DEVICE = 0x0200,			///< Unpairs given device.
        CONAPI_SET_PCSUITE_TRUSTED = 0x0400,	///< Set trusted state as a trusted.
        CONAPI_SET_PCSUITE_UNTRUSTED = 0x0800	///< Set trusted stated as a non-trusted.
    }

    /// <summary>
    /// Phone search Phone options Const Defines
    /// </summary>
    internal enum CONASearchDevices_ENUM : uint
    {      
        /// <summary>
        /// Bits 12-15. Being distinct bits, they can be OR-ed, e.g. CONAPI_GET_PAIRED_PHONES |
        /// CONAPI_ALLOW_TO_USE_CACHE = 0x00005000.
        /// </summary>
        CONAPI_ALLOW_TO_USE_CACHE = 0x00001000,	///< If cache modified during time when call was made cache will be used.
        CONAPI_GET_ALL_PHONES = 0x00002000,		///< Searches all phones that user has used with pc suite and paired.
        CONAPI_GET_PAIRED_PHONES = 0x00004000,	///< Searches all paired phones.
        CONAPI_GET_TRUSTED_PHONES = 0x00008000,	///< Searches all trusted phones.
    }


    /***********************/
    /* File Manager const  */
    /***********************/

    /// <summary>
    /// This enumeration indicates copy files options options
    /// </summary>
    internal enum CONACopyFile_ENUM
    {
        /// <summary>
        /// Direction flags use bits 1-3 and the overwrite and rename flags use bits 4-5, so one
        /// direction can be OR-ed with one conflict flag. The enum is int-based and not marked
        /// [Flags], so the result needs a cast to uint for dwOptions.
        /// </summary>
        CONA_DIRECT_PHONE_TO_PC = 0x00000002,	///< Transfer direction defines source and destination media types. 
        CONA_DIRECT_PC_TO_PHONE = 0x00000004,	///< Transfer direction defines source and destination media types
        CONA_DIRECT_PHONE_TO_PHONE = 0x00000008,///< Transfer direction defines source and destination media types
        CONA_OVERWRITE = 0x00000010,			///< If file is exist it is overwritten
        CONA_RENAME = 0x00000020,				///< If file name is exist only file is exist error is returned. 
        CONA_TRANSFER_ALL = 0x00000040,			///< Source file name match to multiple files and are transfered at sametime. 
    }

    /// <summary>
    /// This enumeration indicates delete folder options
    /// </summary>
    internal enum CONADeleteFolder_ENUM
    {
        /// <summary>
        /// EMPTY is 0, so it adds nothing when OR-ed. Leaving out WITH_FILES means only an empty
        /// folder is deleted.
        /// </summary>
        CONA_DELETE_FOLDER_EMPTY = 0x00000000,			///< Deleted only if target is empty folder. 
        CONA_DELETE_FOLDER_WITH_FILES = 0x00000001		///< Removes folder and all  subfolder files from given path.
    }

    /// <summary>
    /// This enumeration finds options
    /// </summary>
    internal enum CONAFindBegin
    {
        /// <summary>
        /// Passed in dwFindOptions of CONAFindBegin. Bit 7 does not clash with the copy option bits
        /// above.
        /// </summary>
        CONA_FIND_USE_CACHE = 0x00000080,	///< If operation failed because of  unable to determine media status cached information is used. 
    }

    /***********************/
    /* Device Manager const*/
    /***********************/

    /// <summary>
    /// Currently supported two states for CONAGetDeviceInfo
    /// </summary>
    internal enum CONAGetDeviceInfo_ENUM : uint
    {
        /// <summary>
        /// Each kind sits in its own nibble (bits 16, 20, 24, 28), so the values are distinct and
        /// can be told apart when combined.
        /// </summary>
        CONAPI_DEVICE_GENERAL_INFO = 0x00010000,							///< General device information available after paired.
        CONAPI_DEVICE_PRODUCT_INFO = 0x00100000,							///< Not supported yet!
        CONAPI_DEVICE_PROPERTIES_INFO = 0x01000000,							///< device properties item can be queried from device
        CONAPI_DEVICE_ICON_INFO = 0x10000000,								///< Define the device icon info	
    }

    /// <summary>
    /// Folder info options
    /// </summary>
    internal enum CONAGetFolderInfo_Options : int
    {
        /// <summary>
        /// The enum is int. The highest value, 0x08000000, still fits below int.MaxValue, so no
        /// value turns negative.
        /// </summary>
        CONA_GET_FOLDER_INFO = 0x00000001,		///< Gets only information for current folder, sub folder no content or info update
        CONA_GET_FOLDER_CONTENT = 0x00000002,	///< Gets current folder content
        CONA_GET_FOLDER_AND_SUB_FOLDERS_CONTENT = 0x00000004, ///< Get current folder content and sub folders content.
        CONA_COMPARE_AND_UPDATE_IF_NEEDED = 0x00000100, ///< Fetches recent information from the device in case the local and device versions don't match
        CONA_DEFAULT_FOLDER = 0x00010000,		///< Return information from default folder (needed when call is done without FSHandle)
        CONA_INFORM_IF_USER_ACTION_NEEDED = 0x00020000,///< If user action is needed some SW can't allow UI create the connection. Return code CONAPI_OPERATION_NOT_AVAILABLE is given.
        CONA_WAIT_THAT_USER_ACTION_IS_DONE = 0x00040000,///< Waits until user has made the wanted actions in device.
        CONA_USE_IF_NOTICATION = 0x01000000,	///< Some actions on device may cause side effect like inform user to make actions on phone.
        CONA_USE_CB_NOTICATION = 0x02000000,	///< again about the action info on device side..
        CONA_NOT_SET_FILE_DETAILS = 0x04000000,	///< get operation. Client knows all needed information about selected CONAPI_FILE_INFO. No File size, MIME type, date time is filled. 
        /// <summary>
        /// Output flag. CONA_IS_ALL_DATA_RECEIVED in SymbianWrapper reads it as (dwState &gt;&gt;
        /// 27) &amp; 1. Example: 0x08000000 &gt;&gt; 27 = 1.
        /// </summary>
        CONA_ALL_DATA_SENT = 0x08000000			///< OUT: get function only! Set this flag if all data are sent on device also when packet count < MAX. In these cases CONA client should ask next packet if needed is. 
    }

    /// <summary>
    /// This structure indicates an application file.
    /// </summary>
    internal struct CONAPI_APPLICATION_FILE
    {
        /// <summary>
        /// LPWStr marshals the string as a pointer to null-terminated UTF-16. When the struct is
        /// read back with Marshal.PtrToStructure, a managed copy is made, and the native buffer is
        /// still freed only through the library.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrFileName;			///< File name
        public UInt32 dwOptions;						///< Options
    }

    /// <summary>
    /// Element type of the array returned by CONAListApplications. That array must be freed with
    /// CONAFreeApplicationInfoStructures, passing the count exactly as returned. Field order must
    /// match the native layout.
    /// </summary>
    internal struct CONAPI_APPLICATION_INFO
    {
        public UInt32 dwSize;							///< In, Size of this structure in bytes
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrName;			///< Pointer to application user-visible name string
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrDescription;		///< Pointer to application description string
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrVendor;			///< Pointer to vendor string
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrVersion;			///< Pointer to version string
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrParentAppNam;		///< Java only! - This name contains parent application name
        public UInt32 dwApplicationSize;				///< Size of the application to be installad			
        public UInt32 dwApplicationType;				///< This structure will contain either SIS or Java application data.
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrUID;				///< Optional UID, used for Symbian only
        public UInt32 dwOptions;						///< Options see Symbian(CONAPI_APPLICATION_OPTIONS) Options defined for using with this structure
        public IntPtr  pstrValue;				///< This will point to another struct for Java or Symbian
    }

    /// <summary>
    /// This structure indicates Java application files.
    /// </summary>
    internal struct CONAPI_APPLICATION_JAVA
    {
        /// <summary>
        /// Java applications are described by this pair, JAD and JAR, each as a UTF-16 string
        /// pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrFileNameJad;		///< JAD file name
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrFileNameJar;		///< JAR file name
    }

    /// <summary>
    /// This structure indicates a SIS application file.
    /// </summary>
    internal struct CONAPI_APPLICATION_SIS
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrFileNameSis;		///< SIS file name
    }

     /// <summary>
    ///  This structure indicates connection information for the given transport layer.
    /// </summary>
    internal struct CONAPI_CONNECTION_INFO
    {
        /// <summary>
        /// Layout mirror of the native connection record. The strings are UTF-16 pointers owned by
        /// whoever allocated the struct.
        /// </summary>
        public UInt32 dwDeviceID;					///< device id CONAHandle
        public UInt32 dwMedia;						///< Media  Media where FS connected
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrDeviceName;				///< device CONAHandle name
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrAddress;					///< Device address
        public UInt32 dwState;						///< device's state, enum define
    }

    /// <summary>
    /// This structure indicates a file type conversion.
    /// </summary>
    internal struct CONAPI_CONVERT_FILE_TYPE
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrFileExtension;			///< Source file extension
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrFileMIMEType;				///< Source file MIME type
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrOutputFileExtension;		///< Output file extension
    }

    /// <summary>
    /// This structure indicates device data. Will be enlarged when needs came.
    /// </summary>
    internal struct CONAPI_DEVICE
    {
        /// <summary>
        /// Element of the array filled by CONAGetDevices. It is released with
        /// CONAFreeDeviceStructure using the count that call reported.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrSerialNumber;			///< Device SN
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrFriendlyName;			///< Device FriendlyName
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrModel;				///< Device Model
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrManufacturer;			///< Device Manufacture
        /// <summary>
        /// Counts the entries behind pItems. pItems is never dereferenced when this is 0.
        /// </summary>
        public UInt32 dwNumberOfItems;			///< Number of items in pItems
        /// <summary>
        /// Kept as a raw IntPtr, so the entries must be read one by one with Marshal.PtrToStructure
        /// at the stride of the item struct.
        /// </summary>
        public IntPtr pItems;					///< ptr to struct CONAPI_DEVICE_INFO_GENERAL
    }



    /// <summary>
    ///  This structure indicates device general information.
    ///  this is the pitems mentioned above
    /// </summary>
    internal struct CONAPI_DEVICE_GEN_INFO
    {
        /// <summary>
        /// Must hold the byte size of this struct as marshalled, e.g.
        /// Marshal.SizeOf(typeof(CONAPI_DEVICE_GEN_INFO)).
        /// </summary>
        public UInt32 dwSize;							///< Defines the size of the structure in bytes.
        public UInt32 dwType;							///< Defines the device type	CONAPI_DEVICE_TYPE
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrTypeName;				///< Defines the device type textual format.
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrSWVersion;			///< Defines the device software version.
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrUsedLanguage;			///< Defines the device language.
        /// <summary>
        /// Bitmask, so test bits with &amp;; don't compare for equality.
        /// </summary>
        public UInt32 dwSyncSupport; 					///< UINT defines the synchronisation	support	CONAPI_SYNC_UI_BITMASK	
        public UInt32 dwFileSystemSupport;				///< UINT Bit field of file system support	CONAPI_FS_UI_BITMASK
    }

    /// <summary>
    /// This structure indicates device information regarding the icon.
    /// </summary>
    internal struct CONAPI_DEVICE_INFO_ICON
    {
        public UInt32 dwSize;						///< Defines the size of the structure in bytes.
        public UInt32 dwParam;						///< Flags for the operation (*Currently not used, set always to 0*)
        /// <summary>
        /// Kept as IntPtr instead of a marshalled string, so the caller reads the bytes itself.
        /// </summary>
        public IntPtr pstrTarget;					///< icon path in the phone,ASCII. we need to HEX it...(second byte)
        public UInt32 dwDataLength;					///< size of the icon size, CanstantULL is not marshed yet
        public IntPtr pData;						///< The actual icon data.
    }

    
    ///
    /// This structure indicates device information regarding the product.
    /// 
    internal struct CONAPI_DEVICE_INFO_PRODUCT
    {
        public UInt32 dwSize;						///< Defines the size of the structure in bytes.
        /// <summary>
        /// Raw pointer, read manually. It is not marshalled as a string.
        /// </summary>
        public IntPtr pstrProductCode;				///< pointer to the product code. still string..
    }


    /// <summary>
    /// This enum Defines device information operations
    /// </summary>
    internal enum CONAPI_DEVICE_INFO_PROPERTIES_ENUM : uint
    {
        /// <summary>
        /// Bit values for dwTargetPropertyType in CONAPI_GET_PROPERTY.
        /// </summary>
        CONAPI_DEVICE_GET_PROPERTY = 0x00000001,	///< This will enable to ask device's properties.
        CONAPI_DEVICE_IS_APP_SUPPORTED = 0x00000002,	///< This will enable to ask is application supported.
    };

    /// <summary>
    /// This structure indicates device gets properties, this is to access the device capabilities...
    /// </summary>
    internal struct CONAPI_DEVICE_INFO_PROPERTIES
    {
        public UInt32 dwSize;						///< Defines the size of the structure in bytes.
        /// <summary>
        /// Number of entries behind pGetPropertyInfoStructs. With 0, that pointer is not read.
        /// </summary>
        public UInt32 dwNumberOfStructs;				///<number of the GET_PROPERTY
        public IntPtr pGetPropertyInfoStructs;		///< Pointer to CONAPI_GET_PROPERTY_INFO structures
    }

    /// <summary>
    /// This structure indicates the in arguments
    /// </summary>
    internal struct CONAPI_GET_PROPERTY
    {
        public  UInt32 dwSize;						///< Defines the size of the structure in bytes.
        /// <summary>
        /// Takes a CONAPI_DEVICE_INFO_PROPERTIES_ENUM value cast to uint.
        /// </summary>
        public UInt32 dwTargetPropertyType;				///< Defines type of the target application or possibilities to use  ///CONAPI_DEVICE_INFO_PROPERTIES_ENUM
        public IntPtr pstrPropertyName;					///< Name of the property what is wanted to get out 
        public UInt32 dwResult;						///< Result indicator
        public IntPtr pstrPropertyValue;					///< Value of the defined property 
    }
    
    /// <summary>
    /// Enum State for the device, few spesific masks definition following
    /// CONAPI_IS_DEVICE_UNPAIRED( dwState );
    /// CONAPI_IS_DEVICE_PAIRED( dwState );
    /// CONAPI_IS_PCSUITE_TRUSTED( dwState );
    /// CONAPI_IS_DEVICE_WRONG_MODE( dwState )
    /// </summary>
    internal enum CONAPI_DEVICE_swState : uint
    {
        /// <summary>
        /// 0 sets no bits, so every CONAPI_IS_* helper returns false for a non-functional device.
        /// </summary>
        CONAPI_DEVICE_NOT_FUNCTIONAL = 0,			///< Device is not functional.
        /// <summary>
        /// Bits 0-3 match the shifts 0, 1, 2 and 3 used by the CONAPI_IS_* helpers in
        /// SymbianWrapper.
        /// </summary>
        CONAPI_DEVICE_UNPAIRED = 0x00000001,		///< Device is not paired.
        CONAPI_DEVICE_PAIRED = 0x00000002,			///< here the paried state meet..
        CONAPI_DEVICE_PCSUITE_TRUSTED = 0x00000004,	///< Phone trust state;
        CONAPI_DEVICE_WRONG_MODE = 0x00000008,		///< Device is in wrong mode.
    };

    /// <summary>
    /// This structure indicates file information regarding the file.
    /// </summary>
    internal struct CONAPI_FILE_INFO
    {
        /// <summary>
        /// Element type for CONAGetFileInfo and CONAFindNextFile. Native memory behind it is
        /// released with CONAFreeFileInfoStructure.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrName;					///< Pointer to file name
        public UInt32 dwAttributes;					///< File attributes
        /// <summary>
        /// Two 32-bit halves. Combine them as ((long)dwHighDateTime &lt;&lt; 32) |
        /// (uint)dwLowDateTime before converting. Example: high 1, low 0 gives 4294967296.
        /// </summary>
        public FILETIME tFileTime;			///< File timestamp
        /// <summary>
        /// 32-bit unsigned, so sizes range from 0 to 4,294,967,295 bytes.
        /// </summary>
        public UInt32 dwFileSize;					///< File size in bytes
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrMIMEType;				///< Pointer to file MIME type  
    }

    /// <summary>
    /// This structure indicates folder content which can be queried from device.  
    /// </summary>
    internal struct CONAPI_FOLDER_CONTENT
    {
        /// <summary>
        /// Must be set by the client to the marshalled size before the call.
        /// </summary>
        public UInt32 dwSize;						///< In, Defines size of the CONAPI_FOLDER_CONTENT in bytes. 
        public IntPtr pFolderInfo;					///< Pointer to CONAPI_FOLDER_INFO 
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrPath;					///< Pointer to a null terminated unicode string containing a full path (in: client, out:FS)
        /// <summary>
        /// In/out: on entry it is the capacity of pFileInfo, on return the number actually filled.
        /// Iterate using the returned value only.
        /// </summary>
        public UInt32 dwNumberOfFileInfo;			///< In/OUT, in: max, out: actual number of  CONAPI_FILE_INFO structures in the pFileInfo array.
        public IntPtr pFileInfo;					///< Pointer to first CONAPI_FILE_INFO structure in the array
        public UInt32 dwNumberOfSubFolderContent;	///< In/Out,, in: max, out: actual number of sub folder content structures in the pSubFolderContent array.
        public IntPtr pSubFolderContent;			///< Pointer to the first CONAPI_FOLDER_CONTENT structure in the sub folder array.
        /// <summary>
        /// Points back up the tree. Code that walks both sub folders and parents must avoid
        /// revisiting nodes.
        /// </summary>
        public IntPtr pParentFolder;				///< Pointer to the mother folder content structure
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrValue;				///< Pointer to the CONAPI_ADD_INFO, unknown... when the folder can be LIST!
    }

    /// <summary>
    /// This struct indicates folder information which can be queried from device.   
    /// </summary>
    internal struct CONAPI_FOLDER_INFO
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrName;					///< file name .
        public UInt32 dwAttributes;					///< folder attributes ..can be used to indicate special folders (??? not always available)
        public FILETIME tFolderTime;				///< Last modified date time of the folder (UTC time is used, client MUST convert value to local time) 
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrLabel;				///< Disc label (**) currently volume will not make any sense(contain)
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrMemoryType;			///< CONAPI_MEMORY_TYPES , for special folders default can nt be used.
    }


    /// <summary>
    /// This struct indicates folder information which can be queried from device.    ///
    /// </summary>
    internal struct CONAPI_FOLDER_INFO2
    {
        /// <summary>
        /// Set by the caller to the marshalled size of this struct before passing it in.
        /// </summary>
        public UInt32 dwSize;												///< In, size of this structure
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrName;								///< Name of directory (if directory name contains new space then last char must be removed, exp dir "filename " = "filename".
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrLocation;							///< Directory path (Absolute path to this folder directory)
        public UInt32 dwAttributes;												///< Folder attributes
        public FILETIME tFolderTime;							///< Last modified date time of the folder (UTC time is used, client MUST convert value to local time) 
        [MarshalAs(UnmanagedType.LPWStr)] 
        public string pstrLabel;											///< Volume label in text
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrMemoryType;										///< The name depends of the system and language but typically 'Phone' or 'Memory card'
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrID;												///< Volume id in text format
        public Int64 dlFreeMemory;											///< msb is first, lsb is second
        public Int64 dlTotalMemory;											///< msb is first, lsb is second
        public Int64 dlUsedMemory;												///< msb is first, lsb is second
        /// <summary>
        /// Non-zero means true. Test it against 0, not 1.
        /// </summary>
        public UInt32 dwContainFiles;											///< Boolean value true if directory has files 
        public UInt32 dwContainFolders;										///< Boolean value os true if directory has more folders
        public Int64 dlTotalSize;												///< only for net?? what's the net...
        [MarshalAs(UnmanagedType.LPWStr)]
        public string  pstrValue;												///< this is the CONAPI_ADD_INFO...the LIST for folder and attribute? what the' for?
    }
}
