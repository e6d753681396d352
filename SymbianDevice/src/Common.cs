using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AndoridSyncGuide;

namespace SymbianDevice
{
    /// <summary> 连接状态 </summary>
    public enum ServerCheckState
    {
        /// <summary> 未连接设备 </summary>
        Disconected = -1,
        /// <summary> 正在检测设备兼容性 </summary>
        Checking = 0,
        /// <summary> 正在安装 </summary>
        Installing = 1,
        /// <summary> 需要重新启动连接手机 </summary>
        NeedStart = 2,
        /// <summary> 服务器正在运行 </summary>
        Runing = 3,
        /// <summary> 需要以程序方式启动服务端 </summary>
        NeedUserCheck = 4,
        /// <summary> 安装超时 </summary>
        TimeOut = 5,
        /// <summary> 设备不兼容 </summary>
        Discompatibility = 6
    }

    /// <summary> 文件夹权限 </summary>
    enum Folder_File_Attribute
    {
        /// <summary>
        /// Each permission is a single bit, so a file's permissions combine with OR and are tested
        /// with AND. For example, READ | WRITE is 0x300.
        /// </summary>
        CONA_FPERM_READ = 0x100,
        CONA_FPERM_WRITE = 0x200,
        CONA_FPERM_DELETE = 0x400,
        CONA_FPERM_FOLDER = 0x800,
        CONA_FPERM_DRIVE = 0x1000,
        CONA_FPERM_HIDDEN = 0x2000,
        CONA_FPERM_ROOT = 0x4000
    }

    /// <summary> 初始化SDK相关参数 </summary>
    enum Option_types : uint
    {
        /// <summary>
        /// This enum is uint like the native option codes it names. It has a single member, so any
        /// other value has no name here.
        /// </summary>
        DMAPI_OPTION_SET_MANUFACTURER = 1
    };


    public delegate void HttpDownloadCallBack(DownLoadEventArgs arg);

    /// <summary>
    /// 下载的状态
    /// </summary>
    public enum DownLoadState
    {
        /// <summary>
        /// 准备
        /// </summary>
        Prepare,
        /// <summary>
        /// 正在下载
        /// </summary>
        DownLoading,
        /// <summary>
        /// 超时
        /// </summary>
        Timeout,
        /// <summary>
        /// 错误
        /// </summary>
        Error,
        /// <summary>
        /// 完成
        /// </summary>
        Finished,
        /// <summary>
        /// 取消
        /// </summary>
        Cancel
    }

    /// <summary>
    /// Unknow is pinned to -1, so the rest count on from 0: Waitting 0, Downloading 1, Failed 2,
    /// Successful 3, Cancelled 4. This is a separate enum from DownLoadState and their numbers do
    /// not line up.
    /// </summary>
    public enum DownloadStates
    {
        Unknow = -1, Waitting, Downloading, Failed, Successful, Cancelled
    }
    /// <summary> 设备类型 </summary>
    enum Device_types : uint
    {
        /// <summary> 未知 </summary>
        CONAPI_UNKNOWN_DEVICE = 0x000000,
        /// <summary> Series 40 </summary>
        CONAPI_SERIES40_DEVICE = 0x1000001,
        /// <summary> Series 60 2nd Edition </summary>
        CONAPI_SERIES60_2ED_DEVICE = 0x2000010,
        /// <summary> Series 60 3rd Edition </summary>
        CONAPI_SERIES60_3ED_DEVICE = 0x2000020,
        /// <summary> Series 80 </summary>
        CONAPI_SERIES80_DEVICE = 0x2000100,
        /// <summary> Nokia 7710 </summary>
        CONAPI_NOKIA7710_DEVICE = 0x2001000
    };

    /// <summary> 设备连接状态信息 </summary>
    enum Device_callback_info : uint
    {
        /// <summary> 设备连接 </summary>
        CONAPI_CONNECTION_ADDED = 0x1,
        /// <summary> 取消连接 </summary>
        CONAPI_CONNECTION_REMOVED = 0x2,
        /// <summary> 设备名称改变 </summary>
        CONAPI_DEVICE_RENAMED = 0x4
    };

    /// <summary> 设备状态 </summary>
    enum Device_callback_status : uint
    {
        /// <summary>
        /// LIST_UPDATED is 0, so it cannot be found with a bit test and must be compared for
        /// equality. The other three are single bits.
        /// </summary>
        CONAPI_DEVICE_LIST_UPDATED = 0x0,
        CONAPI_DEVICE_ADDED = 0x1,
        CONAPI_DEVICE_REMOVED = 0x2,
        CONAPI_DEVICE_UPDATED = 0x4
    };

    /// <summary> 手机服务 </summary>
    enum Services_ENUM : uint
    {
        /// <summary> Datacopy Client-Server连接服务 </summary>
        CONAPI_DS_SERVICE = 0x1000,
        /// <summary> Device Management Client-Server连接服务 </summary>
        CONAPI_DM_SERVICE = 0x2000,
        /// <summary> Nokia Extensions Framework Client-Server连接服务 </summary>
        CONAPI_NEF_SERVICE = 0x3000,
        /// <summary> Datacopy Client-Server SMS连接服务 </summary>
        CONAPI_DS_SMS_SERVICE = 0x4000,
        /// <summary> Datacopy Client-Server MMS连接服务 </summary>
        CONAPI_DS_MMS_SERVICE = 0x5000,
        /// <summary> Datacopy Client-Server 因特网连接服务 </summary>
        CONAPI_DS_BOOKMARKS_SERVICE = 0x6000,
        /// <summary> 文件浏览服务 </summary>
        CONAPI_FOLDER_BROWSING_SERVICE = 0x7000,
        /// <summary> 用户环境变量服务 </summary>
        CONAPI_USER_DEFINED_SERVICE = 0x8000
    };

    /// <summary> 文件浏览服务支持信息 </summary>
    enum File_System_support : uint
    {
        /// <summary> 不支持 </summary>
        CONAPI_FS_NOT_SUPPORTED = 0x0,
        /// <summary> 支持 </summary>
        CONAPI_FS_SUPPORTED = 0x1,
        /// <summary> 支持Java安装 </summary>
        CONAPI_FS_INSTALL_JAVA_APPLICATIONS = 0x10,
        /// <summary> 支持Symbian安装 </summary>
        CONAPI_FS_INSTALL_SIS_APPLICATIONS = 0x20,
        /// <summary> 支持Symbian9.0安装 </summary>
        CONAPI_FS_INSTALL_SISX_APPLICATIONS = 0x40,
        /// <summary> 支持文件转换 </summary>
        CONAPI_FS_FILE_CONVERSION = 0x100,
        /// <summary>
        /// These are bit flags, while NOT_SUPPORTED is 0 and only matches by equality. For example,
        /// SUPPORTED | INSTALL_SIS_APPLICATIONS is 0x21.
        /// </summary>
        CONAPI_FS_LIST_APPLICATIONS = 0x200,
        /// <summary> 支持卸载应用程序 </summary>
        CONAPI_FS_UNINSTALL_APPLICATIONS = 0x400,
        /// <summary> 支持扩展操作 </summary>
        CONAPI_FS_EXTENDED_OPERATIONS = 0x800
    };

    /// <summary> 数据同步服务支持信息 </summary>
    enum Synchronization_support : uint
    {
        /// <summary> 数据同步不支持 </summary>
        CONAPI_SYNC_NOT_SUPPORTED = 0x0,
        /// <summary> SyncML are supported by Datacopy </summary>
        CONAPI_SYNC_SA_DS = 0x1,
        /// <summary> SyncML are supported by SDK DM </summary>
        CONAPI_SYNC_SA_DM = 0x2,
        /// <summary> Client-initialized synchronization is supported. </summary>
        CONAPI_SYNC_CI_DS = 0x10
    };

    /// <summary>
    /// Three groups sit in separate hex digits: package types 0x1-0x8, uninstall modes 0x100/0x200
    /// and list filters 0x1000-0x4000. One value from each group can be OR'd without overlap.
    /// Unlike its neighbours, this enum is int, not uint.
    /// </summary>
    enum Installation_ENUM
    {
        /// <summary> Symbian .sis/.sisx package </summary>
        CONA_APPLICATION_TYPE_SIS = 0x1,
        /// <summary> Sun MIDP-2.0 .jar package </summary>
        CONA_APPLICATION_TYPE_JAVA = 0x2,
        /// <summary> Symbian .theme package </summary>
        CONA_APPLICATION_TYPE_THEMES = 0x4,
        /// <summary> Unknown file format, package type was not recognized. </summary>
        CONA_APPLICATION_TYPE_UNKNOWN = 0x8,
        /// <summary> Uninstall application normally. </summary>
        CONA_DEFAULT_UNINSTALLATION = 0x100,
        /// <summary> Uninstall application without user interaction. </summary>
        CONA_SILENT_UNINSTALLATION = 0x200,
        /// <summary> List all installed applications. </summary>
        CONA_LIST_ALL_APPICATIONS = 0x1000,
        /// <summary> List java applications. </summary>
        CONA_LIST_JAVA_APPICATIONS = 0x2000,
        /// <summary> List theme applications. </summary>
        CONA_LIST_THEMES_APPICATIONS = 0x4000
    };

    /// <summary> 流量服务支持信息 </summary>
    enum OBEX_Capability_ENUM : uint
    {
        /// <summary> 获取当前网络 </summary>
        CONAPI_DEVICE_GET_CURRENT_NETWORK = 0x1000004,
        /// <summary> 获取国家代码 </summary>
        CONAPI_DEVICE_GET_COUNTRY_CODE = 0x2000004,
        /// <summary> 获取网络ID </summary>
        CONAPI_DEVICE_GET_NETWORK_ID = 0x3000004,
        /// <summary> 获取服务端版本号 </summary>
        CONAPI_DEVICE_GET_VERSION = 0x100004,
        /// <summary> 获取UUID </summary>
        CONAPI_DEVICE_GET_UUID = 0x200004,
        /// <summary> 获取文件Object类型 </summary>
        CONAPI_DEVICE_GET_OBJTYPE = 0x300004,
        /// <summary> 获取文件路径 </summary>
        CONAPI_DEVICE_GET_FILEPATH = 0x400004,
        /// <summary> 获取文件夹路径 </summary>
        CONAPI_DEVICE_GET_FOLDERPATH = 0x500004,
        /// <summary> 获取文件夹权限/类型 </summary>
        CONAPI_DEVICE_GET_FOLDERMEMTYPE = 0x600004,
        /// <summary> 获取文件夹剔除 </summary>
        CONAPI_DEVICE_GET_FOLDEREXCLUDE = 0x700004,
        /// <summary> 获取所有信息 </summary>
        CONAPI_DEVICE_GET_ALL_VALUES = 0x800004
    } ;

    /// <summary>
    /// The two halves form one 64-bit value: ((ulong)dwHighDateTime &lt;&lt; 32) | dwLowDateTime.
    /// The field order, low then high, must stay as is for the layout to match.
    /// </summary>
    struct FILETIME
    {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    };

    //'##################### CONNECTION ########################

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    delegate void OnDeviceListUpdated();

    /// <summary>
    /// Native code reads this struct as a table of function pointers, so the field order must not
    /// change. Each pointer is made from a delegate, and that delegate must stay referenced for as
    /// long as native code may call it, or the collector can free it.
    /// </summary>
    unsafe struct IDMAPIDeviceNotify
    {
        public IntPtr pfnOnDeviceListUpdated; // PFNONDEVICELISTUPDATE
        public IntPtr pfnOnDeviceAdded; // PFNONDEVICEADDED
        public IntPtr pfnOnDeviceRemoved; // PFNONDEVICEREMOVED
        public IntPtr pfnOnDeviceUpdated; // PFNONDEVICEUPDATED
    };

    //'##################### FILE SHELL ########################
    // File system methods

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    delegate uint PFN_CONA_SEARCH_CALLBACK(uint dwState, IntPtr pConnInfoStructure);
    /// <summary>
    /// Byte counts are 32-bit, so totals above 4 GB do not fit. Work out progress in 64 bits and
    /// guard against dwAllBytes being 0: 512 of 2048 gives 25.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    delegate uint PFN_CONA_FS_CALLBACK(uint dwFSFunction, uint dwState, uint dwTransferredBytes, uint dwAllBytes);

    // AxonDataCopyAPI - File system and Data Synchronization COM interface
    unsafe struct IFSAPINotify
    {
        /// <summary>
        /// Same rule as the device notify table: the field order is the native layout, and each
        /// delegate behind a pointer must be kept alive.
        /// </summary>
        public IntPtr pfnOnFSOperationState; // PFNONFSOPERATIONSTATE
        public IntPtr pfnOnFSConnectionLost; // PFNONFSCONNECTIONLOST
        public IntPtr pfnOnFSUpdated; // PFNONFSOPERATIONSTATE
    };


    /// <summary>
    /// Each command is identified by its number, so existing values must stay fixed. Gaps such as
    /// 7, 17, 26-29 and 52-74 are unused codes. A new command needs an unused number.
    /// </summary>
    public enum NDCOMMAND : uint
    {
        RGetCallLog = 1, //获取通话记录
        RDeleteCallLog = 2,// 删除通话记录
        RAddCallLog = 3,// 添加通话记录     

        //短信
        RGetAllSMSFolder = 4,// 获取所有的短信文件夹
        RGetAllSMSByFolder = 5,// 获取某文件夹的短信
        RDeleteSMS = 6,// 删除短信  （参数： 类型为文件夹时传个int参数，类型为邮件是只传邮件ID)
        RSendSmsMessage = 8,// 发送短信到手机
        RRecvSmsMessage = 9,// 接收短信，手机的当前短信的json传回给客户端
        RSetSmsFlags = 10,// 设置短信状态

        //通讯录
        RGetAllContact = 11,// 获取所有的联系人
        RGETContactDetail = 12,// 获取联系人详细信息（参数： ContactId）
        RDeleteContact = 13,// 删除联系人（参数：ContactId ）
        REditContact = 14,// 编辑联系人(json传回给手机，+ 表示联系人的Id）
        RAddContact = 15,// 添加联系人（json传回给手机）
        RGetAllContactDetail = 16,// 获取所有联系人的详细信息

        //文件管理
        RGetFileList = 18, //获取文件文件夹列表，（参数： 传个字符串路径, 如果是传 || ，表示获取文件根目录下的所有文件夹）
        RDeleteAFile = 19,// 删除文件夹或文件
        RGetFileProperty = 20,// 获取文件属性,不含文件夹内部文件
        RRenameAFile = 21,// 重命名文件
        RMakeADir = 22,// 建立新文件夹
        RDownloadFile = 23,// 下载文件
        RUploadFile = 24,// 上传文件
        RMoveFile = 25,// 移动文件/文件夹

        //电源
        RGetSystemVer = 30, //获取系统版本
        RReboot = 31, // 重启手机
        RPowerOff = 32,  // 关机

        /// <summary>
        ///  收藏夹-拨号信息-日程日历-安装卸载程序-WIN进程控制-系统信息查看-输入文字串指令-USB监听
        /// </summary>
        RGetIEFavoritesFolder = 33, //获取ie收藏夹列表
        RGetAllTask = 34, // 获取手机上所有的任务
        REditTask = 35, // 更改任务
        RAddTask = 36, // 添加任务
        RGetTaskDetail = 37, // 获取任务详细
        RDeleteTask = 38,// 删除任务
        RUninstallApplication = 39, // 卸载程序： 参数为程序编号
        RGetAllCalendar = 40, //获取所有的日程安排(json 传回）
        REditCalendar = 41, //编辑日程安排（json 传回, id 为原ID）
        RAddCalendar = 42, // 添加日程安排（json 传回）
        RGetCalendarDetail = 43, // 获取日程详情 （Id ）
        RDeleteCalendar = 44,// 删除日程安排（Id）
        RProcessTmail = 45, // 处理Tmail 的打开/关闭
        RQueryApplicationList = 46, // 获取已安装软件
        RQueryProcess = 47, // 获取运行中的进程列表
        RQueryWindows = 48, // 获取打开的窗口列表
        RKillProcess = 49, // 杀进程
        RKillWindows = 50, // 关窗口
        RShowWindows = 51, // 显示某窗口（ 激活）

        RCutScreen = 75, // 截屏
        RMouseEvent = 76, // 模拟鼠标事件
        RKeyEvent = 77, // 模拟键盘事件

        /// <summary>
        ///  获取手机IMEI
        /// </summary>
        RGetPhoneIMEI = 90,

        //电话
        RShellExecute = 100, //获取系统盘是否包括C盘的信息
        RMakePhoneCall = 110,//拨打电话
        RHandUpPhoneCall = 111,//挂电话

        //获取手机信息
        RGetMobileInfo = 120,  //获取手机CPU信息及RAM信息

        /// <summary>
        /// 联系人详细信息
        /// </summary>
        RGetContactOtherDetail = 130, //获取电话号码
        RSetContactOtherDetail = 131, //设置电话号码

        /// <summary>
        /// 设置手机参数
        /// </summary>
        RSetBackLight = 140,//设置/关闭 背光

        /// <summary>
        /// 手机面板主题服务
        /// </summary>
        RGetCurrentTheme = 147, //获取当前面板主题
        RGetAllTheme = 148, //获取所有面板主题
        RSetTheme = 149, //设置面板主题
        RSetWallPaper = 150,//设置墙布

        /// <summary>
        /// export等使用
        /// </summary>
        RCreateMessageInFolder = 151,  //在指定的文件夹中创建短信

        RCreateSMSFolder = 155, //创建短信存储的文件夹        

        /// <summary>
        /// 设置手机属性
        /// </summary>
        RSetRingTone = 160,//设置铃声


        /// <summary>
        /// 操作SIM卡的电话薄
        /// </summary>
        RSIMReadContact = 170, //读取SIM卡电话薄
        RSIMWriteContact = 171, //写入SIM卡电话薄  
        RSIMDeleteContact = 172, //删除SIM卡电话薄  

        /// <summary>
        /// Calendar
        /// </summary>
        RGetCalendarByDay = 180, //获取指定某一天的Calendar

        /// <summary>
        ///  未知 
        /// </summary>
        RUnKnown = 10009

    }

    public enum NDCOMMANDTYPE : uint
    {
        RCommandType_Command = 0,
        RCommandType_Data = 1,
        RCommandType_DataFinish = 2,
        RCommandType_Response = 3,
    }

    /// <summary>
    /// Numbering starts at 1, so default(PlatForm), which is 0, is not a named platform.
    /// </summary>
    public enum PlatForm : int
    {
        iPhone = 1,
        WM = 2,
        Android = 3,
        Symbain = 4,
    }

    #region Dtos
    /// <summary>
    /// The dates are nullable so that "not set" differs from DateTime.MinValue.
    /// </summary>
    public interface PersonDTO
    {
        int UID { get; set; }
        string GroupName { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string MiddleName { get; set; }
        string NickName { get; set; }
        string Suffix { get; set; }
        string Prefix { get; set; }
        string Organization { get; set; }
        string Department { get; set; }
        string JobTitle { get; set; }
        string Note { get; set; }
        DateTime? Birthday { get; set; }
        DateTime? CreationTime { get; set; }
        DateTime? LastModificationTime { get; set; }
    }

    public interface PropertyDTO
    {
        int UID { get; set; }
        int NdProperty { get; set; }
        int Label { get; set; }
        string LabelText { get; set; }
        string Value { get; set; }
    }

    #endregion Dtos

    public interface SyncInterface
    {
        event EventHandler<SyncProgressEventArgs> SyncProgress;
        event EventHandler<SyncCompletedEventArgs> SyncCompleted;
        bool Export();
        bool Import();
    }

    /// <summary>
    /// Despite [Flags], these are sequential field ids, not bits. For example, FirstName |
    /// MiddleName is 1 | 2 = 3, which is LastName, so values must never be combined. The numbers
    /// match EContactField one for one, so a cast between the two keeps the field.
    /// </summary>
    [Flags]
    public enum ContactField
    {
        OID = 0,
        FirstName = 1,
        MiddleName = 2,
        LastName = 3,
        Suffix = 4,
        Title = 6,
        FileAs = 7,
        CompanyName = 10,
        Department = 12,
        JobTitle = 13,
        MobileTelephoneNumber = 14,
        BusinessTelephoneNumber = 15,
        Business2TelephoneNumber = 16,
        HomeTelephoneNumber = 17,
        Home2TelephoneNumber = 18,
        BusinessFaxNumber = 19,
        HomeFaxNumber = 21,
        CarTelephoneNumber = 22,
        IM1Address = 23,
        IM2Address = 24,
        IM3Address = 25,
        Email1Address = 26,
        Email2Address = 27,
        Email3Address = 28,
        PagerNumber = 29,
        AssistantTelephoneNumber = 31,
        RadioTelephoneNumber = 35,
        OfficeLocation = 36,
        HomeAddressStreet = 39,
        HomeAddressCity = 40,
        HomeAddressState = 41,
        HomeAddressPostalCode = 42,
        HomeAddressCountry = 43,
        OtherAddressStreet = 46,
        OtherAddressCity = 47,
        OtherAddressState = 48,
        OtherAddressPostalCode = 49,
        BusinessAddressStreet = 52,
        BusinessAddressCity = 53,
        BusinessAddressState = 54,
        BusinessAddressPostalCode = 55,
        BusinessAddressCountry = 56,
        Children = 57,
        Spouse = 58,
        AssistantName = 59,
        Birthday = 60,
        Anniversary = 61,
        Categories = 62,
        WebPage = 63,
        ContactBody = 70,
        Picture = 100,
        Unknown = 101
    }

    /// <summary>
    /// Two names are aliases: PhoneNumberStandard equals PhoneNumberGeneral (3) and CompanyAddress
    /// equals PostalAddress (10). Both names of a pair cannot appear as cases in one switch, and
    /// ToString on either value returns only one of them. Value 14 is skipped.
    /// </summary>
    public enum ESymbianContactField
    {
        EPbkFieldIdNone = 0,

        EPbkFieldIdLastName = 1,

        EPbkFieldIdFirstName = 2,

        EPbkFieldIdPhoneNumberGeneral = 3,
        EPbkFieldIdPhoneNumberStandard = EPbkFieldIdPhoneNumberGeneral,

        EPbkFieldIdPhoneNumberHome = 4,

        EPbkFieldIdPhoneNumberWork = 5,

        EPbkFieldIdPhoneNumberMobile = 6,

        EPbkFieldIdFaxNumber = 7,

        EPbkFieldIdPagerNumber = 8,

        EPbkFieldIdEmailAddress = 9,

        EPbkFieldIdPostalAddress = 10, // used by e.g. sync

        EPbkFieldIdURL = 11,

        EPbkFieldIdJobTitle = 12,

        EPbkFieldIdCompanyName = 13,
        EPbkFieldIdCompanyAddress = EPbkFieldIdPostalAddress,

        EPbkFieldIdDTMFString = 15,

        EPbkFieldIdDate = 16,

        EPbkFieldIdNote = 17,

        EPbkFieldIdPicture = 18,

        EPbkFieldIdThumbnailImage = 19,

        EPbkFieldIdVoiceTagIndication = 20,

        EPbkFieldIdSpeedDialIndication = 21,

        EPbkFieldIdPersonalRingingToneIndication = 22,

        EPbkFieldIdPOBox = 23,

        EPbkFieldIdExtendedAddress = 24,

        EPbkFieldIdStreetAddress = 25,

        EPbkFieldIdPostalCode = 26,

        EPbkFieldIdCity = 27,

        EPbkFieldIdState = 28,

        EPbkFieldIdCountry = 29,

        EPbkFieldIdWVID = 30,

        // Extended 3.1 fields

        EPbkFieldIdSecondName = 31,

        EPbkFieldIdPhoneNumberVideo = 32,

        EPbkFieldIdLastNameReading = 33,

        EPbkFieldIdFirstNameReading = 34,

        EPbkFieldIdLocationIdIndication = 35,

        EPbkFieldIdVOIP = 36,

        EPbkFieldIdPushToTalk = 37,

        EPbkFieldIdShareView = 38,

        EPbkFieldIdSIPID = 39,

        EPbkFieldIdCodTextID = 40,

        EPbkFieldIdCodImageID = 41,

        EPbkFieldIdMiddleName = 42,

        EPbkFieldIdAssistantName = 43,

        EPbkFieldIdAssistantNumber = 44,

        EPbkFieldIdAnniversary = 45,

        EPbkFieldIdSpouse = 46,

        EPbkFieldIdChildren = 47,

        EPbkFieldIdPrefix = 48,

        EPbkFieldIdSuffix = 49,

        EPbkFieldIdSyncronization = 50,

        EPbkFieldIdDepartment = 51,

        EPbkFieldIdCarNumber = 52

    }

    /// <summary>
    /// Same numbers as ContactField but without [Flags], so converting between the two by cast
    /// keeps each field.
    /// </summary>
    public enum EContactField
    {
        OID = 0,
        FirstName = 1,
        MiddleName = 2,
        LastName = 3,
        Suffix = 4,
        Title = 6,
        FileAs = 7,
        CompanyName = 10,
        Department = 12,
        JobTitle = 13,
        MobileTelephoneNumber = 14,
        BusinessTelephoneNumber = 15,
        Business2TelephoneNumber = 16,
        HomeTelephoneNumber = 17,
        Home2TelephoneNumber = 18,
        BusinessFaxNumber = 19,
        HomeFaxNumber = 21,
        CarTelephoneNumber = 22,
        IM1Address = 23,
        IM2Address = 24,
        IM3Address = 25,
        Email1Address = 26,
        Email2Address = 27,
        Email3Address = 28,
        PagerNumber = 29,
        AssistantTelephoneNumber = 31,
        RadioTelephoneNumber = 35,
        OfficeLocation = 36,
        HomeAddressStreet = 39,
        HomeAddressCity = 40,
        HomeAddressState = 41,
        HomeAddressPostalCode = 42,
        HomeAddressCountry = 43,
        OtherAddressStreet = 46,
        OtherAddressCity = 47,
        OtherAddressState = 48,
        OtherAddressPostalCode = 49,
        BusinessAddressStreet = 52,
        BusinessAddressCity = 53,
        BusinessAddressState = 54,
        BusinessAddressPostalCode = 55,
        BusinessAddressCountry = 56,
        Children = 57,
        Spouse = 58,
        AssistantName = 59,
        Birthday = 60,
        Anniversary = 61,
        Categories = 62,
        WebPage = 63,
        ContactBody = 70,
        Picture = 100,
        Unknown = 101,
    }

    /// <summary>
    /// These are bit values, for example Preferred | Internet = 0x3. Without [Flags], ToString on a
    /// combined value prints the number rather than the names.
    /// </summary>
    public enum EmailAddressType_enum
    {
        NotSpecified = 0,
        Preferred = 0x1,
        Internet = 0x2,
        X400 = 0x4
    }

    /// <summary>
    /// 导出数据的选项
    /// </summary>
    public enum ExportOption
    {
        /// <summary>
        /// 通讯录
        /// </summary>
        AddressBook = 0x1,

        /// <summary>
        /// 短信
        /// </summary>
        SMS = 0x2,

        /// <summary>
        /// 通话记录
        /// </summary>
        CallHistory = 0x4,

        /// <summary>
        /// 电子书
        /// </summary>
        eBook = 0x8,
        
        /// <summary>
        /// 应用程序
        /// </summary>
        Application = 0x10,

        /// <summary>
        /// 日历
        /// </summary>
        Calendar = 0x20,

        /// <summary>
        /// 备忘录
        /// </summary>
        Note = 0x40,
    }
}
