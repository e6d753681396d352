using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

// Test helper: an HTTP server on 127.0.0.1 and an ephemeral port. Each request is answered by the
// test's handler, which writes the raw response.
sealed class LocalHttpServer : IDisposable
{
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    public int Requests;

    public LocalHttpServer(Action<Stream> handler)
    {
        listener.Start();
        Thread thread = new Thread(() =>
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        // The request head ends with an empty line.
                        string head = "";
                        int b;
                        while (!head.EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0)
                        {
                            head += (char)b;
                        }
                        Interlocked.Increment(ref Requests);
                        try { handler(stream); } catch (IOException) { }
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        });
        thread.IsBackground = true;
        thread.Start();
    }

    public string Url(string path)
    {
        return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/" + path;
    }

    // Writes a response head announcing length bytes, then body (which may be shorter).
    public static void Respond(Stream stream, string status, byte[] body, long length)
    {
        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + length + "\r\nConnection: close\r\n\r\n");
        stream.Write(head, 0, head.Length);
        stream.Write(body, 0, body.Length);
    }

    public void Dispose()
    {
        listener.Stop();
    }
}
