using System;
using System.Runtime.InteropServices;

namespace SymbianDevice
{
    /// <summary>
    /// Static entry points into ConnAPI.dll plus bit helpers for the values it returns. Every
    /// import uses StdCall and reports failure through its uint result, not an exception, so each
    /// caller must check that code. String parameters go as UTF-16 only on imports that set
    /// CharSet.Unicode. DM, FS and find handles are IntPtr values made by the library and must be
    /// closed with the matching close or end call. Memory the library allocates (device arrays,
    /// application lists, file and folder info) must go back through the matching CONAFree call
    /// with the count it reported.
    /// </summary>
    class SymbianWrapper
    {
        #region CONAApi

        #region (functions)

        /// <summary>
        /// CharSet.Unicode sends device as a null-terminated UTF-16 string. Call this before any
        /// other call that relies on the library, and pair it with CONAUninitialize at shutdown.
        /// </summary>
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAInitialize(uint dwAPIVersion, String device, IntPtr pdwParam);
        /// <summary>
        /// Counterpart of CONAInitialize. It takes no string, so it needs no CharSet.
        /// </summary>
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAUninitialize(IntPtr pdwParam);
        /// <summary>
        /// Unlike the other imports, the result here is a version number, not an error code, so it
        /// must not be checked against the error constants.
        /// </summary>
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAGetConnAPIVersion();

        #endregion

        #region CFAPI

        /// <summary>
        /// The DMAPI_Initialize and FSAPI_Initialize docs below ask for the same handle pointer
        /// that is passed here as pdwParam, so keep that value until those subsystems are
        /// terminated.
        /// </summary>
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CFAPI_Initialize(uint dwAPIVersion, IntPtr pdwParam);
        /// <summary>
        /// Counterpart of CFAPI_Initialize. Without string arguments no CharSet is needed.
        /// </summary>
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CFAPI_Terminate(IntPtr pdwParam);

        #endregion

        #region DMAPI

        /// <summary>
        /// Opens a client connection to DM subsystem.
        /// </summary>
        /// <param name="dwAPIVersion"></param>reservered for verson chcek. currently 0 must be given. 
        /// <param name="pdwParam"></param>Refer to Section 4.2.1. Pointer to dialog handle. Pass pointer to handle that is used by CFAPI_Initialize. In some environments this parameter is useless.
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint DMAPI_Initialize(uint dwAPIVersion, IntPtr pdwParam);

        /// <summary>
        ///  This API is used to request API version. Caller must check that version number is supported version number and if not it must not use this API version. 
        /// if it is not supported it must be enabled to use interface where used API version is defined at. 
        /// </summary>
        /// <returns></returns>API version
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint DMAPI_GetAPIVersion();

        /// <summary>
        /// Terminates all client connections to the DM.
        /// </summary>
        /// <param name="pdwParam"></param>NULL.
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint DMAPI_Terminate(IntPtr pdwParam);

        /// <summary>
        /// Closes a client connection to the DM.
        /// </summary>
        /// <param name="hDMHandle"></param>handle Valid DM hande
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONACloseDM(IntPtr hDMHandle);

        /// <summary>
        /// Opens a client connection to the DM.
        /// </summary>
        /// <param name="hDMHandle"></param> receives the DM handle
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAOpenDM(ref IntPtr hDMHandle);


        /// <summary>
        /// This interface is used to register DM event handling callback. Callback handling has been implemented to use a new event callback implementation. 
        /// Event listening works event though event notification type changes. Register order listening will define notification call order too. The first will be notified first. 
        /// When event notification has been initialized it can be change from message based to callback. 
        /// When application is registered as device notify listener and new devices are connected at that time application will receive device connection event. 
        /// After registration, when event will be called all connected devices will be called with it almost same time. To other devices event will be return buffer full event. 
        /// </summary>
        /// <param name="hDMHandle"></param>Valid DM hande
        /// <param name="dwState"></param>	Defines new state request. Refer to Section 4.3.22.
        /// <param name="pINotify"></param>	Pointer to notification callback interface  (Refer to Section 4.2.2.5)
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONARegisterDMNotifyIF(System.IntPtr hDMHandle, uint dwState, IntPtr pINotify);

        /// <summary>
        ///  This function free memory that has attached to CONAPI_DEVICE structure Note that this function will free memory that only depends of array of structure.
        /// For each dwDevices we need to call one by one CONAFreeDeviceStructure
        /// </summary>
        /// <param name="dwCount"></param> for m, the pdwCount from CONAGetDevices                               nums
        /// <param name="pDevices"></param> CONAPI_DEVICE                                device info
        /// <returns></returns> Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAFreeDeviceStructure(uint dwCount, IntPtr pDevices);

        /// <summary>
        /// This function is used to get array of CONAPI_DEVICE structs for client. When Pdevices passed as NULL the pdwCount returns total number 
        /// of phones and call returns 0 (if successful). In this case client can just return the phone count. When Pdevices is given as not NULL 
        ///function will return devices in the array. After this client must call CONAFreeDeviceStructure for each used CONAPI_DEVICE.
        /// </summary>
        /// <param name="hDMHandle"></param>Valid DM handle.
        /// <param name="dwCount"></param> total count of CONAPI_DEVICE
        /// <param name="pDevices"></param>Pointer to array of CONAPI_DEVICE.
        /// <returns></returns> Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAGetDevices(IntPtr hDMHandle, IntPtr pdwCount, IntPtr pDevices);

        /// <summary>
        /// pdwCount must point to caller-allocated memory of at least 4 bytes that receives a uint.
        /// The caller reads it back (for example with Marshal.ReadInt32) and frees it afterwards.
        /// </summary>
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAGetDeviceCount(IntPtr hDMHandle, IntPtr pdwCount);

        /// <summary>
        /// This function free memory that was allocated with CONAGetDeviceInfo function. Note that this function will free memory that depends of structure.
        /// For each aST we need to call one by one CONAFreeDeviceInfoStructure
        /// </summary>
        /// <param name="count"></param> returned count from CONAGetDeviceInfo, call nums
        /// <param name="aSt"></param>  pointer to an array of CONAPI_DEVICE_INFO_GENERAL structs from CONAGetDeviceInfo,can also use biger struce instances to replace it like CONAPI_DEVICE_INFO_PRODUCT,CONAPI_DEVICE_INFO_PROPERTIES,CONAPI_DEVICE_INFO_ICON. should be add some actions attention here.					
        /// <returns></returns> Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAFreeDeviceInfoStructure(uint count, IntPtr aSt);


        /// <summary>
        ///  Gets device information of the requested kind.
        /// </summary>
        /// <param name="hDMHandle"></param> Valid DM handle.
        /// <param name="pcount"></param>  m, the count composed of"COUNAPI_DEVICE_XXX" IDs,start with "GENERAL" could work now.
        /// <param name="count"></param> len of pcount 
        /// <param name="aParam"></param> receives the device information structure, e.g. CONAPI_DEVICE_INFO_GENERAL.
        /// <returns>Connection API error code</returns>
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAGetDeviceInfo(IntPtr hDMHandle, String pcount, uint count, ref IntPtr aParam);

        /// <summary>
        /// This function will have save of memory space left information from cache (if device state< CONAPI_DEVICE_PAIRED_AND_TRUSTED then
        /// device cache of space left will be used). API deviece driver channel is used to getting this kind of space left if device is paired and trusted.	
        /// </summary>
        /// <param name="hDMHandle"></param> 	
        /// <param name="strValue"></param>	  m,  pstrValue 
        /// <param name="i1"></param> pdlValue, dlong should be changed to be two int pointer
        /// <param name="i2"></param> pdlFree, dlong should be changed to be two int pointer
        /// <param name="i3"></param> pfLastUpdateTo
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAGetMemoryValues(IntPtr hDMHandle, string strValue, IntPtr i1, IntPtr i2, IntPtr i3);

        #endregion

        #region FSAPI
        /// <summary>
        /// Opens a client connection to FS sybsystem.
        /// </summary>
        /// <param name="dwAPIVersion"></param>reservered for verson chcek. currently 0 must be given. 
        /// <param name="pdwParam"></param>Refer to Section 4.2.1. Pointer to dialog handle. Pass pointer to handle that is used by CFAPI_Initialize. In some environments this parameter is useless.
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint FSAPI_Initialize(uint dwAPIVersion, IntPtr pdwParam);

        /// <summary>
        /// Terminates all client connections to the FS including used memory free. Client must free all memory area reserved by FS event structures before application termination.
        /// </summary>
        /// <param name="pdwParam"></param>NULL
        /// <returns></returns>
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint FSAPI_Terminate(IntPtr pdwParam);

        /// <summary>
        /// Opens a new client connection to the FS. Function will open first FS that has been connected. Only one FS result will be found.
        /// </summary>
        /// <param name="pstrSerialNumber"></param>	   device id
        /// <param name="pdwMedia"></param>	    Media type where client requested
        /// <param name="phFSHandle"></param>	Pointer to the created FS object handle to which all other FS functions
        /// <param name="pdwDeviceID"></param>	Pointer to a device id where device was connected actually
        /// <returns></returns> Connection API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAOpenFS(string pstrSerialNumber, IntPtr pdwMedia, ref IntPtr phFSHandle, IntPtr pdwDeviceID);

        /// <summary>
        /// Close client connection to the FS and return new value. Client must free all memory area reserved by FS event structures for the client what is closing FS.
        /// </summary>
        /// <param name="phFSHandle"></param>	Pointer to a valid FS object handle
        /// <returns></returns>DM API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONACloseFS(IntPtr phFSHandle);


        /// <summary>
        /// Registers FS callback that will be called when file operation is happen.
        /// </summary>
        /// <param name="phFSHandle"></param>	Pointer to a valid FS object handle
        /// <param name="dwState"></param>	Defines new state request. 
        /// <param name="callback"></param>	Client callback to use, NULL for unregister
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONARegisterFSNotifyCallback(IntPtr phFSHandle, uint dwState, PFN_CONA_FS_CALLBACK callback);

        /// <summary>
        /// Installs given application to the device. Used to transfer application to the device
        /// </summary>
        /// <param name="hFSHandle"></param>	Pointer to a valid FS object handle
        /// <param name="dwApplicationType"></param>	Type of the application. If installation options are not obvious, client can use "API decides" value
        /// <param name="pApplicationStruct"></param>	Application structure
        /// <param name="dwOptions"></param>	Installation options see Appendix C - New Options defined for CONAPI
        /// <param name="pstrSourcePath"></param>	Source path where application structure is located.
        /// <param name="pstrTargetPath"></param>	Device path where application structure will be transferred. 
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAInstallApplication(IntPtr hFSHandle, uint dwApplicationType, IntPtr pApplicationStruct, uint dwOptions, string pstrSourcePath, string pstrTargetPath);

        /// <summary>
        /// Lists application that are installed to the device. Function will return memory block where there are array of "number of" CONAPI_APPLICATION_INFO structs.
        /// </summary>
        /// <param name="hFSHandle"></param>Pointer to a valid FS object handle
        /// <param name="dwOptions"></param>Options see Appendix C - New options defined for CONAPI
        /// <param name="pdwNumberOfAppInfoStructures"></param>	Pointer to number of application structures in the device
        /// <param name="ppAppInfoStructures"></param>Pointer to pointer to array of application data. Memory block will be allocated in CONAListApplication.
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAListApplications(IntPtr hFSHandle, uint dwOptions, IntPtr pdwNumberOfAppInfoStructures, ref IntPtr ppAppInfoStructures);

        /// <summary>
        /// This function frees memory block allocated in previous call for CONAListApplications.
        /// </summary>
        /// <param name="dwNumberOfAppInfoStructures"></param>Number of application structures in the device. The original(phone returned) should not be changed.
        /// <param name="ppAppInfoStructures"></param>Pointer to pointer to array of application data. Memory block will be freeed in CONAFreeApplicationInfoStructures.
        /// <returns></returns>DM API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAFreeApplicationInfoStructures(uint dwNumberOfAppInfoStructures, ref IntPtr ppAppInfoStructures);


        /// <summary>
        /// Uninstall selected application.
        /// </summary>
        /// <param name="hFSHandle"></param>Pointer to a valid FS object handle
        /// <param name="dwOptions"></param>	Options see Appendix C - New options defined for CONAPI
        /// <param name="pstrAppName"></param>	Pointer to application name. (By default book this field contents must be NULL)
        /// <param name="pstrAppUID"></param>	Pointer to application UID (By default book this field contents must be NULL)
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAUninstallApplication(IntPtr hFSHandle, uint dwOptions, string pstrAppName, string pstrAppUID);

        /// <summary>
        ///  Moves file from one media/folder to another.
        /// </summary>
        /// <param name="hFSHandle"></param>Pointer to a valid FS object handle	
        /// <param name="dwOptions"></param>Options see Appendix C - New options defined for CONAPI
        /// <param name="pstrFileName"></param>Pointer to filename
        /// <param name="pstrSourcePath"></param>Pointer to source path  
        ///	<param name="pstrTargetPath"></param>Pointer to target path.	
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAMoveFile(IntPtr hFSHandle, uint dwOptions, string pstrFileName, string pstrSourcePath, string pstrTargetPath);

        /// <summary>
        ///  Copies file from one media/folder to another. Note: If you define same target path as in source path and do not define different file name, 
        /// TestCask shows a dialog box that asks name for the file (TestCask creates pstrFileName from pstrSourcePath)
        /// </summary>
        /// <param name="hFSHandle"></param>Pointer to a valid FS object handle
        /// <param name="dwOptions"></param>Options see Appendix C - New options defined for CONAPI
        /// <param name="pstrFileName"></param>	Pointer to filename
        /// <param name="pstrSourcePath"></param>	Pointer to source path  
        /// <param name="pstrTargetPath"></param>	Pointer to target path. 
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONACopyFile(IntPtr hFSHandle, uint dwOptions, string pstrFileName, string pstrSourcePath, string pstrTargetPath);



        /// <summary>
        /// Registers FS callback that will be called when file operation is happen.
        /// </summary>
        /// <param name="hFSHandle"></param>	Pointer to a valid FS object handle
        /// <param name="dwState"></param>	Defines new state request. 
        /// <param name="pINotify"></param>		 Interface that has four callback functions (see chapter 3.2.3.3)]
        /// <returns></returns>DM API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONARegisterFSNotifyIF(IntPtr hFSHandle, uint dwState, IntPtr pINotify);

        /// <summary>
        /// Sets the cureent folder for the client not for FS for all clients.
        /// </summary>
        /// <param name="hFSHandle"></param>Pointer to a valid FS object handle
        /// <param name="pstrPath"></param>	Pointer to new current folder. 
        /// <returns></returns>DM API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONASetCurrentFolder(IntPtr hFSHandle, string pstrPath);

        /// <summary>
        /// Deletes specified folder. "Specified Folder" means the folder that is formed from source folder and file(folder) name.
        /// </summary>
        /// <param name="hFSHandle"></param>	
        /// <param name="pstrFolderName"></param>	Name of folder that will be deleted 
        /// <param name="dwDeleteOptions"></param>options,using CONAPI_DELETE_FOLDER to delete folder and option is seted by defalt	
        /// <param name="pstrTargetPath"></param>	Path defines where the folder is, absolute path from root
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONADeleteFolder(IntPtr hFSHandle, string pstrFolderName, uint dwDeleteOptions, string pstrTargetPath);

        /// <summary>
        /// Function deletes specified file from the device. 
        /// </summary>
        /// <param name="hFSHandle"></param>	
        /// <param name="pstrFileName"></param>	Name of file that will be deleted 	
        /// <param name="pstrTargetPath"></param>	Path defines where the file is, absolute path from root
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONADeleteFile(IntPtr hFSHandle, string pstrFileName, string pstrTargetPath);


        /// <summary>
        /// Free memory area reserved by function CONAGetFileInfo. After memory reserved area is freed pFileInfo is set NULL
        /// </summary>
        /// <param name="pFileInfo"></param>	
        /// <returns></returns>connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAFreeFileInfoStructure(IntPtr pFileInfo);
        /// <summary>
        /// Function returns file information about speficied file. Function will allocate memory for var pFileInfo at CONAPI_FILE_INFO struct. 
        /// After using file information client must free memory buffer with CONAFreeFileInfoStructure sincefda memory reserved by previous call is not 
        /// free when call again the function.
        /// </summary>
        /// <param name="hFSHandle"></param>Pointer to a valid FS object handle
        /// <param name="pstrFileName"></param>Name of the file
        /// <param name="pFileInfo"></param>	pointer CONAPI_FILE_INFO struct 
        /// <param name="pstrTargetPath"></param>Path defines where the file is, absolute path from root
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAGetFileInfo(IntPtr hFSHandle, string pstrFileName, IntPtr pFileInfo, string pstrTargetPath);


        /// <summary>
        ///  Creates folder to the disk: If you give pstrTargetPath == NULL then pstrFolderName contains full name for the folder.
        /// </summary>
        /// <param name="hFSHandle"></param>Pointer to a valid FS object handle
        /// <param name="pstrFolderName"></param>Name of folder that will be created
        /// <param name="pstrTargetPath"></param>Path defines where the folder is, absolute path from root
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONACreateFolder(IntPtr hFSHandle, string pstrFolderName, string pstrTargetPath);

        /// <summary>
        /// Ends folder/file find that has been started with CONAFindBegin
        /// </summary>
        /// <param name="hFSHandle"></param>Pointer to a valid FS object handle
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAFindEnd(IntPtr hFSHandle);

        /// <summary>
        ///  free memory CONAFreeFolderInfoStructure 
        /// </summary>
        /// <param name="pFolderInfo"></param>Pointer to the folder info structure
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAFreeFolderInfoStructure(IntPtr pFolderInfo);


        /// <summary>
        ///  Finds next folder in the wanted location. If folder can't be found, "NOT FOUND"-error is returned.
        /// </summary>
        /// <param name="hFindHandle"></param>Search handle from CONAFindBegin 	
        /// <param name="pFolderInfo"></param>Folder info structure filled with folder information
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAFindNextFolder(IntPtr hFindHandle, IntPtr pFolderInfo);


        /// <summary>
        /// Finds begin new search from given path of the given FS. Search is started from pstrTargetPath.
        /// </summary>
        /// <param name="hFSHandle"></param>	Pointer to a valid FS object handle
        /// <param name="dwFindOptions"></param>	Find options see Appendix C - New options defined for CONAPI
        /// <param name="phFindHandle"></param>Pointer to find handle that will be used with CONAFindNextFolder and CONAFindEnd functions
        /// <param name="pstrTargetPath"></param>	Search path, which contains folders and files. If wildcards are not used in the path string all folder and files are returned.
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAFindBegin(IntPtr hFSHandle, uint dwFindOptions, ref IntPtr phFindHandle, string pstrTargetPath);

        /// <summary>
        /// Finds next file that inclueded to findBegin function
        /// </summary>
        /// <param name="hFSHandle"></param>	Pointer to a valid FS object
        /// <param name="pFileInfo"></param>	Pointer to a CONAPI_FILE_INFO struct where found information is copied
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAFindNextFile(IntPtr hFSHandle, IntPtr pFileInfo);


        /// <summary>
        /// Rename file 
        /// </summary>
        /// <param name="hFSHandle"></param>Pointer to a valid FS object handle
        /// <param name="pstrFileName"></param>Name of file that will be renamed
        /// <param name="pstrNewFileName"></param>New file name without path
        /// <param name="pstrTargetPath"></param>Path defines where the file is, absolute path from root
        /// <returns></returns>Connection API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONARenameFile(IntPtr hFSHandle, string pstrFileName, string pstrNewFileName, string pstrTargetPath);

        /// <summary>
        /// Moves folder from one media/folder to another including the files
        /// </summary>
        /// <param name="hFSHandle"></param>Pointer to a valid FS object handle
        /// <param name="dwOptions"></param>Options see Appendix C - New options defined for CONAPI
        /// <param name="pstrSource"></param>Pointer to source, media, folder, and file name
        /// <param name="pstrDestination"></param>Pointer to destination, media, folder, and file name
        /// <param name="pParam"></param>Optional parameter. Can be used with asynchronous execution to return resulted device id.
        /// <returns></returns>DM API error code
        [DllImport("ConnAPI.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint CONAMoveFolder(IntPtr hFSHandle, uint dwOptions, string pstrSource, string pstrDestination, IntPtr pParam);

        #endregion

        #endregion

        /// <summary>
        /// Tests bit 0 with a mask compare. Example: state 0x05 gives 0x05 &amp; 0x01 = 0x01, so
        /// true. CONAPI_DEVICE_NOT_FUNCTIONAL (0) sets no bits, so this and the three helpers below
        /// all return false for it.
        /// </summary>
        public static bool CONAPI_IS_DEVICE_UNPAIRED(CONAPI_DEVICE_swState dwState) { if ((dwState & CONAPI_DEVICE_swState.CONAPI_DEVICE_UNPAIRED) == CONAPI_DEVICE_swState.CONAPI_DEVICE_UNPAIRED) { return true; } else { return false; } }
        /// <summary>
        /// Tests bit 1 (CONAPI_DEVICE_PAIRED, 0x02) by shifting. Example: 0x06 &gt;&gt; 1 = 0x03,
        /// and 0x03 &amp; 1 = 1, so true. For 0x05, 0x05 &gt;&gt; 1 = 0x02, and 0x02 &amp; 1 = 0,
        /// so false. The bits are independent, so one state can pass several of these tests.
        /// </summary>
        public static bool CONAPI_IS_DEVICE_PAIRED(CONAPI_DEVICE_swState dwState) { if ((((uint)dwState >> 1) & 0x01) == 0x01) { return true; } else { return false; } }
        /// <summary>
        /// Tests bit 2 (CONAPI_DEVICE_PCSUITE_TRUSTED, 0x04). Example: 0x06 &gt;&gt; 2 = 0x01, so
        /// true. 0x03 &gt;&gt; 2 = 0, so false.
        /// </summary>
        public static bool CONAPI_IS_PCSUITE_TRUSTED(CONAPI_DEVICE_swState dwState) { if ((((uint)dwState >> 2) & 0x01) == 0x01) { return true; } else { return false; } }
        /// <summary>
        /// Tests bit 3 (CONAPI_DEVICE_WRONG_MODE, 0x08). Example: 0x09 &gt;&gt; 3 = 0x01, so true.
        /// 0x07 &gt;&gt; 3 = 0, so false.
        /// </summary>
        public static bool CONAPI_IS_DEVICE_WRONG_MODE(CONAPI_DEVICE_swState dwState) { if ((((uint)dwState >> 3) & 0x01) == 0x01) { return true; } else { return false; } }


        /// <summary>
        /// Keeps bits 0-15. Example: 0x12340056 gives 0x0056. These three helpers take
        /// non-overlapping ranges (0-15, 16-23, 24-31), so together they split one packed uint
        /// without losing bits.
        /// </summary>
        public static uint GET_CONAPI_CB_STATUS(Device_callback_status Status) { return (0x0000FFFF) & (uint)Status; }
        /// <summary>
        /// Keeps bits 16-23, shifted down. Example: 0x12340056 &amp; 0x00FF0000 = 0x00340000, and
        /// &gt;&gt; 16 gives 0x34.
        /// </summary>
        public static uint GET_CONAPI_CB_INFO(Device_callback_info Status) { return ((0x00FF0000) & (uint)Status) >> 16; }
        /// <summary>
        /// Keeps bits 24-31, shifted down. Example: 0x12340056 &amp; 0xFF000000 = 0x12000000, and
        /// &gt;&gt; 24 gives 0x12. The result is always 0-255.
        /// </summary>
        public static uint GET_CONAPI_CB_INFO_DATA(Device_callback_info Status) { return ((0xFF000000) & (uint)Status) >> 24; }

        /// <summary>
        /// if TRUE all data are sent on device also when packet count < MAX.
        /// </summary>
        public static uint CONA_IS_ALL_DATA_RECEIVED(CONAGetFolderInfo_Options dwState) { return (((uint)dwState >> 27) & 0x01); }
    }
}
