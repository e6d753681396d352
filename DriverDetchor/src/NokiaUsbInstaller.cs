/*
 * Extends the shared USB installer so that, once the main driver is installed for a device
 * instance, the interface children of that device also get a driver. The instance's ParentIdPrefix
 * is read from its registry Enum key, and interface nodes are looked up under the NMWCD Enum key.
 * For each of five interface suffixes that exists, the first child instance with no OEM inf
 * recorded has its service checked and the base install run with a second INF section. Any failure
 * returns false and skips the remaining steps.
 */
using System;
using System.IO;
namespace DriverDetchor
{
    /// <summary>
    /// nokia驱动安装
    /// </summary>
    public class NokiaUsbInstaller : UsbInstaller
    {
        public static String INF_SECTION = "DriverInstall.NT";

        public static String NOKIA_DRIVER_CLASS_GUID = "{4F919108-4ADF-11d5-882D-00B0D02FE381}";
        public static String NOKIA_SERVER_NAME = "nmwcd";

        /// <summary>
        /// Service name and section used for the interface children, distinct from the main pair
        /// above.
        /// </summary>
        public static String NMWCD_NOKIA_SERVER_NAME = "nmwcdc";  //nokia nmwcdc服务名
        public static String NMWCD_NOKIA_INF_SECTION = "OtherX.NT";

        public NokiaUsbInstaller(String hardwareId)
            : base(NOKIA_DRIVER_CLASS_GUID, hardwareId)
        {
        }

        public NokiaUsbInstaller(String driverGuid, String hardwareId)
            : base(driverGuid, hardwareId)
        {
        }

        /// <summary>
        /// The given list goes only into the field for the detected platform; other platforms store
        /// nothing.
        /// </summary>
        public NokiaUsbInstaller(String driverGuid, String hardwareId, String[] serviceList)
            : base(driverGuid, hardwareId)
        {
            if (this._currentPlatform == SystemPlatform.Platform.X86)
            {
                this._x86_Service_Lists = serviceList;
            }
            else if (this._currentPlatform == SystemPlatform.Platform.X64)
            {
                this._x64_Service_Lists = serviceList;
            }
        }

        /// <summary>
        /// Both platforms default to the same single service name.
        /// </summary>
        protected override void InitInstaller()
        {
            if (this._currentPlatform == SystemPlatform.Platform.X86)
            {
                this._x86_Service_Lists = new String[] { NOKIA_SERVER_NAME };
            }
            else if (this._currentPlatform == SystemPlatform.Platform.X64)
            {
                this._x64_Service_Lists = new String[] { NOKIA_SERVER_NAME };
            }
        }

        /// <summary>
        /// 安装USB驱动程序
        /// </summary>
        /// <param name="instanceId">"USB\\NOKIA_PROFILE1\\5&6EFF5FC&1&4" 一定是NOKIA_PROFILE1不存在则认为驱动没有安装</param>
        /// <param name="szINFName">inf文件名，如：ccdmbus.inf 必须在此路径下</param>
        /// <param name="serverName">服务名,用于检测服务是否存在</param>
        /// <param name="szINFSection">inf节信息</param>
        /// <returns>成功返回true</returns>
        public override bool InstallUsbDriver(String instanceId, String szINFName, String serverName, String szINFSection,String x64InstallerPath)
        {
            //先装主驱动
            bool ret = base.InstallUsbDriver(instanceId, szINFName, serverName, szINFSection, x64InstallerPath);
            // Without the main driver, the interface children are not attempted.
            if (!ret)
            {
                return false;
            }

            //再解析出NOKIA_PROFILE1的nlid值，安装NMWCD***的驱动
            String[] idParts = instanceId.Split(new char[] { '\\' });
            // Example: USB\P1\5&AB&1&4 splits into three parts and gives the key
            // SYSTEM\CurrentControlSet\Enum\USB\P1\5&AB&1&4; fewer parts return false even though
            // the main install succeeded.
            if (idParts == null || idParts.Length < 3)
            {
                return false;
            }
            String deviceKey = String.Format("SYSTEM\\CurrentControlSet\\Enum\\{0}\\{1}\\{2}", idParts[0], idParts[1], idParts[2]);
            string nlId = string.Empty;
            object parentIdPrefix = RegistryHelper.GetKeyValue(deviceKey, "ParentIdPrefix");
            // Without ParentIdPrefix the child instances cannot be matched, so this counts as
            // failure.
            if (parentIdPrefix == null)
            {
                return false;
            }
            nlId = parentIdPrefix.ToString();
            String[] strItems = RegistryHelper.GetSubNodes("SYSTEM\\CurrentControlSet\\Enum\\NMWCD");
            // A null or empty list of NMWCD Enum subkeys means there are no interface children, so
            // the main install alone is success.
            if (strItems == null || strItems.Length == 0)
            {
                return true;
            }
            //否则说明需要装驱动            
            String nmwcdNode_OTH = String.Format("NMWCD\\{0}&IF_OTH", idParts[1]);  //NMWCD\5&3016AA6A&A_IF_OTH
            // Node names use the second instance-ID part; with the example each is NMWCD\P1&IF_
            // followed by the suffix, such as NMWCD\P1&IF_OTH.
            String nmwcdNode_OBX = String.Format("NMWCD\\{0}&IF_OBX", idParts[1]);  //NMWCD\5&3016AA6A&A_IF_OBX
            String nmwcdNode_DEV = String.Format("NMWCD\\{0}&IF_DEV", idParts[1]);  //NMWCD\5&3016AA6A&A_IF_DEV;用于anka手机同步电话本图片
            String nmwcdNode_ATC = String.Format("NMWCD\\{0}&IF_ATC", idParts[1]);  //NMWCD\5&3016AA6A&A_IF_ATC;NSB测试手机
            String nmwcdNode_LC = String.Format("NMWCD\\{0}&IF_LC", idParts[1]);  //NMWCD\5&3016AA6A&A_IF_LC

            // The interface inf is expected beside the main inf; if szINFName has no directory
            // part, Path.Combine yields just the file name.
            String strNmwcdInfPath = Path.Combine(Path.GetDirectoryName(szINFName), "ccdcmbo.inf");
            // Suffixes are tried in a fixed order; each is installed only if its node exists, and
            // the first one that fails stops the rest.
            if (CheckNode(strItems, nmwcdNode_OTH))
            {
                if (!InstallNMWCDDriver(strNmwcdInfPath, nmwcdNode_OTH, nlId,x64InstallerPath))
                {
                    return false;
                }
            }
            if (CheckNode(strItems, nmwcdNode_OBX))
            {
                if (!InstallNMWCDDriver(strNmwcdInfPath, nmwcdNode_OBX, nlId,x64InstallerPath))
                {
                    return false;
                }
            }
            if (CheckNode(strItems, nmwcdNode_DEV))
            {
                if (!InstallNMWCDDriver(strNmwcdInfPath, nmwcdNode_DEV, nlId,x64InstallerPath))
                {
                    return false;
                }
            }
            if (CheckNode(strItems, nmwcdNode_ATC))
            {
                if (!InstallNMWCDDriver(strNmwcdInfPath, nmwcdNode_ATC, nlId,x64InstallerPath))
                {
                    return false;
                }
            }
            if (CheckNode(strItems, nmwcdNode_LC))
            {
                if (!InstallNMWCDDriver(strNmwcdInfPath, nmwcdNode_LC, nlId,x64InstallerPath))
                {
                    return false;
                }
            }

            // Reached only when every present node succeeded, so this is true.
            return ret;
        }

        /// <summary>
        /// Matches case-insensitively after prefixing each subkey with NMWCD\, so subkey
        /// p1&amp;if_oth matches NMWCD\P1&amp;IF_OTH.
        /// </summary>
        private bool CheckNode(String[] subNodes, String nodeName)
        {
            foreach (String node in subNodes)
            {
                String nodeId = "NMWCD\\" + node;
                if (nodeId.ToUpper().Equals(nodeName.ToUpper()))
                {
                    return true;
                }

            }
            return false;
        }


        /// <summary>
        /// 操作逻辑:
        /// 先检查是否已经安装，如果已经安装，则直接返回true，否则查找驱动是否已经调试，如果已经调试，则安装，返回true
        /// </summary>
        /// <param name="NMWCDNode"></param>
        /// <param name="usbNodePri"></param>
        /// <returns></returns>
        private bool InstallNMWCDDriver(String infPath, String NMWCDNode, String usbNodePri,String x64InstallerPath)
        {
            //1:检查是否安装nmwcdc的驱动
            String[] nmwcdcData = RegistryHelper.GetSubNodes("SYSTEM\\CurrentControlSet\\Enum\\" + NMWCDNode);
            // A node with no instance subkeys has nothing to install and counts as success.
            if (nmwcdcData == null || nmwcdcData.Length == 0)
            {
                return true;
            }
            Boolean isFind = false;
            String workNode = String.Empty;
            foreach (String usbSubNode in nmwcdcData)
            {
                // Takes the first instance whose name contains the ParentIdPrefix and has no OEM
                // inf recorded; an instance that already has one is skipped as installed.
                if (usbSubNode.ToUpper().IndexOf(usbNodePri.ToUpper()) >= 0)
                {
                    workNode = NMWCDNode + "\\" + usbSubNode;
                    if (String.IsNullOrEmpty(GetOemInf(workNode)))
                    {
                        isFind = true;
                        break;
                    }
                }
            }
            if (isFind)
            {
                //需要执行安装excutablepath\nmwcd.exe install nokiausb.inf  OtherX.NT nmwcdc        
                CheckAndInstallService(new String[] { NMWCD_NOKIA_SERVER_NAME }, infPath, NMWCD_NOKIA_INF_SECTION);
                // CheckAndInstallService is called with the child service name before the base
                // install runs on the instance path under the node.
                return base.InstallUsbDriver(workNode, infPath, NMWCD_NOKIA_SERVER_NAME, NMWCD_NOKIA_INF_SECTION,x64InstallerPath);
            }
            else
            {
                // No uninstalled matching instance means there is nothing to do, which counts as
                // success.
                return true;
            }
        }

    }
}
