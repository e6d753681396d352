// Stand-in for the adb server on 127.0.0.1:5037 and the Android phone behind it (no real device or adb here).
// The phone is a folder: its files are the phone's files ("/data/..." is "<folder>/data/..."), and it counts as
// attached while the folder exists. On start, each phone/*.sql file beside this program whose first line names a
// phone path ("-- /data/data/...db") is run into a new SQLite database at that path, unless the file is there already.
// Requests answered: host:devices, host:transport:<serial>, sync: (STAT, RECV, SEND, QUIT) and shell:<command>,
// which runs the command with /bin/sh in the phone folder and returns its output.
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AdbStub
{
    public class AdbServer : IDisposable
    {
        public const string Serial = "STUB000001";
        private readonly string root;
        private TcpListener listener;

        public AdbServer(string phoneFolder)
        {
            root = Path.GetFullPath(phoneFolder);
            string sqlFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "phone");
            foreach (string sqlFile in Directory.GetFiles(sqlFolder, "*.sql"))
            {
                string sql = File.ReadAllText(sqlFile);
                string db = LocalPath(sql.Substring(2, sql.IndexOf('\n') - 2).Trim());
                if (!File.Exists(db))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(db));
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + db))
                    {
                        conn.Open();
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, 5037);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private string LocalPath(string phonePath)
        {
            return Path.Combine(root, phonePath.TrimStart('/'));
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    bool transport = false;
                    while (true)
                    {
                        byte[] length = ReadExactly(stream, 4);
                        if (length == null)
                        {
                            return;
                        }
                        string request = Encoding.UTF8.GetString(ReadExactly(stream, Convert.ToInt32(Encoding.ASCII.GetString(length), 16)));
                        bool attached = Directory.Exists(root);
                        if (request == "host:devices")
                        {
                            Write(stream, "OKAY");
                            string list = attached ? Serial + "\tdevice\n" : string.Empty;
                            Write(stream, list.Length.ToString("X4") + list);
                            return;
                        }
                        if (request == "host:transport:" + Serial && attached)
                        {
                            Write(stream, "OKAY");
                            transport = true;
                        }
                        else if (request == "sync:" && transport)
                        {
                            Write(stream, "OKAY");
                            Sync(stream);
                            return;
                        }
                        else if (request.StartsWith("shell:") && transport)
                        {
                            Write(stream, "OKAY");
                            Write(stream, Shell(request.Substring(6)));
                            return;
                        }
                        else
                        {
                            string message = request.StartsWith("host:transport:") ? "device not found" : "unknown request";
                            Write(stream, "FAIL" + message.Length.ToString("X4") + message);
                            return;
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// The sync service: each request is a 4-letter id, a little-endian length and that many bytes.
        /// </summary>
        private void Sync(NetworkStream stream)
        {
            while (true)
            {
                byte[] head = ReadExactly(stream, 8);
                if (head == null)
                {
                    return;
                }
                string id = Encoding.ASCII.GetString(head, 0, 4);
                string argument = Encoding.UTF8.GetString(ReadExactly(stream, BitConverter.ToInt32(head, 4)));
                if (id == "STAT")
                {
                    FileInfo file = new FileInfo(LocalPath(argument));
                    bool isDir = Directory.Exists(file.FullName);
                    Write(stream, "STAT");
                    Write(stream, file.Exists ? 0x81A4 : isDir ? 0x41ED : 0);
                    Write(stream, file.Exists ? (int)file.Length : 0);
                    Write(stream, file.Exists || isDir ? (int)ToUnix(file.LastWriteTimeUtc) : 0);
                }
                else if (id == "RECV")
                {
                    string path = LocalPath(argument);
                    if (!File.Exists(path))
                    {
                        Fail(stream, "No such file or directory");
                        return;
                    }
                    byte[] data = File.ReadAllBytes(path);
                    for (int offset = 0; offset < data.Length; offset += 65536)
                    {
                        int count = Math.Min(65536, data.Length - offset);
                        Write(stream, "DATA");
                        Write(stream, count);
                        stream.Write(data, offset, count);
                    }
                    Write(stream, "DONE");
                    Write(stream, 0);
                }
                else if (id == "SEND")
                {
                    // The argument is "<path>,<mode>"; DATA chunks follow, then DONE with the modification time.
                    string path = LocalPath(argument.Substring(0, argument.LastIndexOf(',')));
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    try
                    {
                        using (FileStream file = new FileStream(path, FileMode.Create))
                        {
                            while (true)
                            {
                                byte[] chunk = ReadExactly(stream, 8) ?? throw new EndOfStreamException();
                                int value = BitConverter.ToInt32(chunk, 4);
                                if (Encoding.ASCII.GetString(chunk, 0, 4) == "DONE")
                                {
                                    file.Close();
                                    File.SetLastWriteTimeUtc(path, new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds((uint)value));
                                    break;
                                }
                                file.Write(ReadExactly(stream, value) ?? throw new EndOfStreamException(), 0, value);
                            }
                        }
                    }
                    catch (IOException)
                    {
                        // The client broke off the push, as a real adb server sees it: end this connection
                        // only, without the partial file.
                        File.Delete(path);
                        return;
                    }
                    Write(stream, "OKAY");
                    Write(stream, 0);
                }
                else
                {
                    if (id != "QUIT")
                    {
                        Fail(stream, "unknown sync request");
                    }
                    return;
                }
            }
        }

        private string Shell(string command)
        {
            ProcessStartInfo info = new ProcessStartInfo("/bin/sh", "-c \"" + command.Replace("\\", "\\\\").Replace("\"", "\\\"") + " 2>&1\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = root;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private static long ToUnix(DateTime utc)
        {
            return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        private static void Fail(NetworkStream stream, string message)
        {
            Write(stream, "FAIL");
            Write(stream, Encoding.UTF8.GetByteCount(message));
            Write(stream, message);
        }

        private static void Write(NetworkStream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void Write(NetworkStream stream, int value)
        {
            stream.Write(BitConverter.GetBytes(value), 0, 4);
        }

        /// <summary>
        /// Reads count bytes, or returns null when the client closes first.
        /// </summary>
        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            int total = 0;
            while (total < count)
            {
                int read = stream.Read(buffer, total, count - total);
                if (read <= 0)
                {
                    return null;
                }
                total += read;
            }
            return buffer;
        }
    }
}
