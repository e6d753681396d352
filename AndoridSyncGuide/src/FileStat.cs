using System.Net.Sockets;
using System.Text;

namespace AndoridSyncGuide
{
    /// <summary>
    /// A remote file's size and modification time, asked for with the sync STAT request on a
    /// socket already in sync mode. Both stay 0 when the file is missing or the reply is wrong.
    /// </summary>
    internal class FileStat
    {
        internal FileStat(Socket syncSock, string remotePath)
        {
            byte[] path = Encoding.UTF8.GetBytes(remotePath);
            byte[] request = new byte[8 + path.Length];
            Encoding.ASCII.GetBytes("STAT").CopyTo(request, 0);
            ArrayHelper.Swap32bitsToArray(path.Length, request, 4);
            path.CopyTo(request, 8);

            // The reply is "STAT" followed by mode, size and modification time.
            byte[] reply = new byte[16];
            if (AdbHelper.Write(syncSock, request) && AdbHelper.Read(syncSock, reply) && Encoding.ASCII.GetString(reply, 0, 4) == "STAT")
            {
                Size = (uint)ArrayHelper.Swap32bitFromArray(reply, 8);
                Modified = (uint)ArrayHelper.Swap32bitFromArray(reply, 12);
            }
        }

        internal long Size { get; private set; }

        /// <summary>
        /// Seconds since 1970; 0 means the file does not exist.
        /// </summary>
        internal long Modified { get; private set; }
    }
}
