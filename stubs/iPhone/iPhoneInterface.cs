// Stand-in for iPhoneInterface, the iPhone device API that PriviZo.Mobile.iPhone and iPhoneImportSyncGuide reach the phone through
// (not in this repository; the real one needs a device). It serves the phone's file tree from a
// local folder: the device path /a/b is the file <Root>/a/b. Root and VersionNumber (firmware as
// an integer, e.g. 113, 200, 300) are set through the constructor; the parameterless one reads
// the settings IPHONE_ROOT and IPHONE_VERSION from the environment. The phone counts as
// connected while Root is an existing folder.
using System;
using System.IO;

namespace PriviZo.Mobile.iPhone
{
    public class iPhoneInterface
    {
        public iPhoneInterface()
            : this(Environment.GetEnvironmentVariable("IPHONE_ROOT"), Convert.ToInt32(Environment.GetEnvironmentVariable("IPHONE_VERSION") ?? "300"))
        {
        }

        public iPhoneInterface(string root, int versionNumber)
        {
            Root = root;
            VersionNumber = versionNumber;
        }

        /// <summary>
        /// The local folder that holds the phone's file tree.
        /// </summary>
        public string Root { get; set; }

        public int VersionNumber { get; set; }

        public bool IsConnected
        {
            get { return !string.IsNullOrEmpty(Root) && Directory.Exists(Root); }
        }

        public CommonPath CommonPath
        {
            get { return new CommonPath(VersionNumber); }
        }

        private string Local(string path)
        {
            return Path.Combine(Root, path.TrimStart('/'));
        }

        public bool Exists(string path)
        {
            return IsConnected && (File.Exists(Local(path)) || Directory.Exists(Local(path)));
        }

        public bool CreateDirectory(string path)
        {
            if (!IsConnected)
                return false;
            Directory.CreateDirectory(Local(path));
            return true;
        }

        /// <summary>
        /// Owners are not kept; succeeds when the path exists.
        /// </summary>
        public bool Chown(string path, string uid)
        {
            return Exists(path);
        }

        /// <summary>
        /// Modes are not kept; succeeds when the path exists.
        /// </summary>
        public bool SetAttribute(string path, string mode, out string ret)
        {
            ret = string.Empty;
            return Exists(path);
        }

        public bool DownFromPhone(string remote, string local)
        {
            return DownFromPhone(remote, local, null, null);
        }

        public bool DownFromPhone(string remote, string local, DataTransferDelegate progress, DataTransferCompletedDelegate completed)
        {
            return IsConnected && Copy(Local(remote), local, progress, completed);
        }

        public bool CopyToPhone(string local, string remote)
        {
            return CopyToPhone(local, remote, null, null);
        }

        public bool CopyToPhone(string local, string remote, bool overwrite)
        {
            return (overwrite || !Exists(remote)) && CopyToPhone(local, remote, null, null);
        }

        public bool CopyToPhone(string local, string remote, DataTransferDelegate progress, DataTransferCompletedDelegate completed)
        {
            return IsConnected && Copy(local, Local(remote), progress, completed);
        }

        /// <summary>
        /// Copies a file, creating the target folder; the progress delegate is called once
        /// before the copy and may cancel it.
        /// </summary>
        private static bool Copy(string from, string to, DataTransferDelegate progress, DataTransferCompletedDelegate completed)
        {
            if (!File.Exists(from))
                return false;
            bool cancel = false;
            if (progress != null)
                progress(new FileInfo(from).Length, 0, 0, from, ref cancel);
            if (cancel)
                return false;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(from, to, true);
            }
            catch
            {
                return false;
            }
            if (completed != null)
                completed(new DataTransferCompletedEventArgs());
            return true;
        }
    }
}
