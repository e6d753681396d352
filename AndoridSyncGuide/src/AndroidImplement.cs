using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AndoridSyncGuide.AndroidDevice;

namespace AndoridSyncGuide
{
    /// <summary>
    /// The link to the Android phone through the adb server on localhost:5037. Initalize starts
    /// watching the server's device list; files are moved with Transfer.
    /// </summary>
    public class AndroidImplement
    {
        private const int PollInterval = 1000;
        private readonly object locker = new object();
        private Timer watcher;
        /// <summary>
        /// Serial of the attached phone; empty while none is attached.
        /// </summary>
        private string serialNumber = string.Empty;

        /// <summary>
        /// Raised when the phone is attached and when it goes, on the watcher's thread.
        /// </summary>
        public event EventHandler Connect;

        /// <summary>
        /// Asks the adb server for its device list now and then once a second.
        /// </summary>
        public void Initalize()
        {
            if (watcher == null)
            {
                watcher = new Timer(Watch, null, 0, Timeout.Infinite);
            }
        }

        /// <summary>
        /// The state seen by the last look at the device list.
        /// </summary>
        public bool IsConnected
        {
            get { return !string.IsNullOrEmpty(serialNumber); }
        }

        /// <summary>
        /// Looks at the device list now.
        /// </summary>
        public bool CheckConnected()
        {
            Update(GetDeviceSerial());
            return IsConnected;
        }

        /// <summary>
        /// Pulls a file from the phone, creating the local folder first.
        /// </summary>
        public TransferResult DownloadFile(string remotePath, string localPath)
        {
            if (!IsConnected && !CheckConnected())
            {
                return TransferResult.Fail;
            }
            Common.CheckFolder(Path.GetDirectoryName(localPath));
            AndroidTransferEventArgs e = new AndroidTransferEventArgs();
            new Transfer(serialNumber).DoPullFile(remotePath, localPath, e);
            return e.Result;
        }

        private void Watch(object state)
        {
            Update(GetDeviceSerial());
            watcher.Change(PollInterval, Timeout.Infinite);
        }

        private void Update(string serial)
        {
            bool changed;
            lock (locker)
            {
                changed = serial != serialNumber;
                serialNumber = serial;
            }
            if (changed && Connect != null)
            {
                Connect(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sends host:devices; the reply is a hex length and then "serial\tstate" lines. Returns the
        /// first serial in the device state, or empty.
        /// </summary>
        private static string GetDeviceSerial()
        {
            Socket socket = AdbHelper.CreateSocket(string.Empty);
            if (socket == null)
            {
                return string.Empty;
            }
            try
            {
                byte[] length = new byte[4];
                if (AdbHelper.Write(socket, AdbHelper.FormAdbRequest("host:devices")) && AdbHelper.IsOK(socket) && AdbHelper.Read(socket, length))
                {
                    byte[] list = new byte[Convert.ToInt32(Encoding.ASCII.GetString(length), 16)];
                    AdbHelper.Read(socket, list);
                    foreach (string line in Encoding.UTF8.GetString(list).Split('\n'))
                    {
                        string[] fields = line.Split('\t');
                        if (fields.Length == 2 && fields[1] == AndroidConnectState.device.ToString())
                        {
                            return fields[0];
                        }
                    }
                }
            }
            finally
            {
                socket.Close();
            }
            return string.Empty;
        }
    }
}
