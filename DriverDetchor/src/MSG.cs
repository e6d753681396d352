/*
 * Watches Windows device-change messages through a hidden form and raises OnDriverDetect with a
 * matched DriverInfo. The constructor registers the window for three device interface classes,
 * loads the known driver list and takes enumeration snapshots for three device families. An
 * arrival message is matched by parsing the interface path and asking DriverHelper about each
 * known driver in turn. A device-node change re-enumerates each family and reports a device
 * without a driver that its snapshot lacks, then replaces that snapshot.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DriverDetchor;
using System.Runtime.InteropServices;

namespace DriverDetchor
{
    public delegate void DoDriverDetectHandler(DriverInfo driInfo);

    /// <summary>
    /// Hidden, zero-size, borderless form whose only job is to own a window handle for
    /// device-change notifications and raise OnDriverDetect.
    /// </summary>
    public class MSG_X : Form
    {
        private const int WM_DEVICECHANGE = 0x219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_CONFIGCHANGECANCELED = 0x19;
        private const int DBT_CONFIGCHANGED = 0x18;
        private const int DBT_CUSTOMEVENT = 0x8006;
        private const int DBT_DEVICEQUERYREMOVE = 0x8001;
        private const int DBT_DEVICEQUERYREMOVEFAILED = 0x8002;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVICEREMOVEPENDING = 0x8003;
        private const int DBT_DEVICETYPESPECIFIC = 0x8005;
        private const int DBT_DEVNODES_CHANGED = 0x0007;
        private const int DBT_QUERYCHANGECONFIG = 0x0017;
        private const int DBT_USERDEFINED = 0xFFFF;

        public event DoDriverDetectHandler OnDriverDetect;

        /// <summary>
        /// Known driver definitions, loaded once in the constructor; CheckMessage tries them in
        /// list order.
        /// </summary>
        private List<DriverInfo> m_driverInfos;
        //iphone，nokia，android共用的today上一次的连接镜像
        private List<DriverInfo> m_TmpDriverLists;
        /// <summary>
        /// Previous enumeration result for one family; CheckDriverMessage compares a fresh
        /// enumeration against it and then replaces it.
        /// </summary>
        private List<DriverInfo> m_TmpM8DriverLists;
        private List<DriverInfo> m_TmpOmsDriverLists;

        private List<DriverInfo> m_TmpNokiaDriverLists;

        private System.ComponentModel.IContainer components = null;


        public MSG_X()
        {
            InitializeComponent();
            // Uses this.Handle, which creates the window handle if needed, so notifications are
            // sent to this form.
            RegisterNotify();
            this.m_driverInfos = DriverHelper.GetDriverList();
            //本次手机连接情况, iphone，nokia，android共用的today
            this.m_TmpDriverLists = DriverHelper.EnumUsbDriver(m_driverInfos);

            // Baseline snapshots taken at construction, so the first node-change message only
            // reports devices that appeared since then.
            this.m_TmpM8DriverLists = DriverHelper.EnumUsbDriver(DriverHelper.GetM8DriverInfo(true));
            this.m_TmpOmsDriverLists = DriverHelper.EnumUsbDriver(DriverHelper.GetOmsDriverInfo(true));
            this.m_TmpNokiaDriverLists = DriverHelper.EnumUsbDriver(DriverHelper.GetNokiaDriverInfo(true));
        }



        public static List<DriverInfo> GetAllPhones()
        {
            return DriverHelper.EnumUsbDriver(DriverHelper.GetDriverList());
        }

        private void RegisterNotify()
        {
            Guid[] guids = {new Guid("{A5DCBF10-6530-11D2-901F-00C04FB951ED}"),           
                               new Guid("{53F56307-B6BF-11D0-94F2-00A0C91EFB8B}"),
                               new Guid("{4D1E55B2-F16F-11CF-88CB-001111000030}")};
            Win32Api.DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface;

            foreach (Guid guid in guids)
            {
                // Each class is registered separately, so a failure for one still lets the others
                // register.
                try
                {
                    devBroadcastDeviceInterface = new Win32Api.DEV_BROADCAST_DEVICEINTERFACE();
                    devBroadcastDeviceInterface.dbcc_size = Marshal.SizeOf(devBroadcastDeviceInterface);
                    devBroadcastDeviceInterface.dbcc_reserved = 0;
                    devBroadcastDeviceInterface.dbcc_devicetype = 5;
                    devBroadcastDeviceInterface.dbcc_guid = guid;
                    Win32Api.RegisterDeviceNotification(this.Handle, devBroadcastDeviceInterface, 0);
                }
                catch
                { 
                }
            }
        }

        private void DoDeviceDetect(DriverInfo dinfo)
        {
            if (this.OnDriverDetect != null)
                this.OnDriverDetect(dinfo);
        }

        private void CheckMessage(System.Windows.Forms.Message m)
        {
            if (m.LParam == IntPtr.Zero) return;
            Win32Api.DEV_BROADCAST_HDR bh = (Win32Api.DEV_BROADCAST_HDR)Marshal.PtrToStructure(m.LParam, typeof(Win32Api.DEV_BROADCAST_HDR));
            // Only broadcasts whose header carries the device type 5 used at registration are read
            // as the interface layout; others are ignored.
            if (m.LParam == IntPtr.Zero || bh.dbch_devicetype != 5u)
            {
                //窗口消息 ，或者非设备消息
                return;
            }
            try
            {
                Win32Api.DEV_BROADCAST_DEVICEINTERFACE_A devInf = (Win32Api.DEV_BROADCAST_DEVICEINTERFACE_A)Marshal.PtrToStructure(m.LParam, typeof(Win32Api.DEV_BROADCAST_DEVICEINTERFACE_A));
                // The name follows three 4-byte fields and a 16-byte GUID, so it starts 28 bytes
                // into the broadcast and is read as UTF-16.
                IntPtr namePtr = new IntPtr(m.LParam.ToInt64() + 8 + 4 + Marshal.SizeOf(Guid.NewGuid()));
                String sName = Marshal.PtrToStringUni(namePtr);
                sName = sName.ToUpper();
                //注: Win7 带驱动的机子与没带的机子更换 ＵＳＢ口大小写 不同:)              
                if (sName.IndexOf("\\\\?\\") == 0)
                {
                    sName = sName.Replace("\\\\?\\", "");
                    sName = sName.Replace('#', '\\');
                }
                String[] nameParts = sName.Split(new char[] { '\\' });
                if (nameParts == null || nameParts.Length < 3)
                {
                    return;
                }
                // From the example, driverId is USB\VID_1234&PID_5678 and hardProductId is ABC;
                // segments after the third are ignored.
                String driverId = String.Format("{0}\\{1}", nameParts[0], nameParts[1]);
                String hardProductId = nameParts[2];
                // Only the first known driver that yields a match raises the event; any exception
                // in parsing or matching ends handling without an event.
                foreach (DriverInfo dinfo in this.m_driverInfos)
                {
                    DriverInfo oDriInfo = DriverHelper.EnumUsbDriver(driverId, hardProductId, dinfo);
                    if (oDriInfo != null)
                    {
                        DoDeviceDetect(oDriInfo);
                        break;
                    }
                }
            }
            catch
            {
            }

        }

        private void CheckM8AndOmsMessage(Message m)
        {
            // The three families are checked in this order, each against its own snapshot, so one
            // message can raise up to three events.
            DriverInfo m8 = DriverHelper.GetM8DriverInfo(true);
            CheckDriverMessage(m8, ref m_TmpM8DriverLists);
            DriverInfo oms = DriverHelper.GetOmsDriverInfo(true);
            CheckDriverMessage(oms, ref m_TmpOmsDriverLists);

            //新增: for nokia 共用的today
            DriverInfo nokia = DriverHelper.GetNokiaDriverInfo(true);
            CheckDriverMessage(nokia, ref m_TmpNokiaDriverLists);
        }

        /// <summary>
        /// Raises at most one event, for the first enumerated device that has no driver installed
        /// and whose instance ID no previous entry starts with, case-insensitively. Because
        /// preLists is passed by ref, assigning it replaces the caller's snapshot field.
        /// </summary>
        private void CheckDriverMessage(DriverInfo driverInfo, ref List<DriverInfo> preLists)
        {
            List<DriverInfo> cuLists = DriverHelper.EnumUsbDriver(driverInfo);

            // An empty or null enumeration clears the stored snapshot in place, so a device seen
            // again later counts as new.
            if (cuLists == null || cuLists.Count == 0)
            {
                if (preLists != null)
                {
                    //当前没有安装任何驱动，则重置上一次镜像
                    preLists.Clear();
                }
                return;
            }

            Boolean isKnown = false;  //标识是否变化

            //解析新增加的机型
            foreach (DriverInfo dinfo in cuLists)
            {

                // Devices with a driver never raise an event here but still enter the new
                // snapshot; CurrentDevice and its InstanceId must be non-null on every result.
                if (!dinfo.CurrentDevice.IsInstallDriver)
                {
                    isKnown = false;
                    if (preLists == null || preLists.Count == 0)
                    {
                        isKnown = false;
                    }
                    else
                    {
                        foreach (DriverInfo predinfo in preLists)
                        {
                            // Example: the previous ID USB\VID_1234\ABC&0 starts with the current
                            // USB\VID_1234\ABC, so the device counts as known.
                            if (predinfo.CurrentDevice.InstanceId.ToUpper().IndexOf(dinfo.CurrentDevice.InstanceId.ToUpper()) == 0)
                            {
                                isKnown = true;
                                break;
                            }
                        }
                    }
                    if (!isKnown)
                    {
                        preLists = cuLists;
                        DoDeviceDetect(dinfo);
                        break;
                    }
                }

            }
            // The snapshot is replaced on every path that reaches here, whether or not an event
            // was raised.
            preLists = cuLists;
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == WM_DEVICECHANGE)
            {
                int nId = m.WParam.ToInt32();
                // A node change runs the snapshot comparison for the three families; an arrival
                // runs the interface-name match against all known drivers.
                switch (nId)
                {
                    case DBT_DEVNODES_CHANGED:  //系统中的设备节点发生了变化
                        CheckM8AndOmsMessage(m);
                        break;
                    case DBT_DEVICEARRIVAL:  //检测到媒体/存储设备加入系统
                        CheckMessage(m);
                        break;
                    default:
                        break;
                }
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(0, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MSG";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "MSG";
            this.ResumeLayout(false);
        }
    }
}
