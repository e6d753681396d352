using System;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO;
using DriverDetchor;

namespace AndoridSyncGuide
{
	class AdbHelper
	{
		internal const int DEFAULT_TIMEOUT = 5000;		// default timeout for socket connection
		internal const int NONE_TIMEOUT = 0;
		private static string CMD_AdbStart = "start-server";
		private static string m_AdbPath = @"Android/Bin/AndroidInterface.exe";
		private static int mTimeout = DEFAULT_TIMEOUT;

		private static ErrorCode lastError = ErrorCode.Success;
		/// <summary>
		/// Last exception code
		/// </summary>
		internal static ErrorCode LastError
		{
			get
			{
				return lastError;
			}
		}

		/// <summary>
		/// create a socket
		/// </summary>
		/// <param name="serialNumber"></param>
		/// <returns></returns>
		internal static Socket CreateSocket(string serialNumber) {

			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			// set the receive buffer size
			socket.ReceiveBufferSize = 512 * 1024;
			// set NoDelay is ture
			// we send the data as little as possible to reduce the delay
			socket.NoDelay = true;
			// set timeout
			socket.SendTimeout = mTimeout;
			socket.ReceiveTimeout = mTimeout;

			// first connection try
			try {
				socket.Connect("localhost", 5037);
			}
			catch {

				CommandLineHelper.RunOnce(Path.Combine(Application.StartupPath, m_AdbPath), CMD_AdbStart);
				// second connection try
				try {
					socket.Connect("localhost", 5037);
				}
				catch {

					lastError = ErrorCode.NoConnect;
					socket.Close();
					return null;
				}
			}

			lastError = ErrorCode.Success;
			SetDevice(socket, serialNumber);
			if (lastError != ErrorCode.Success) {
				socket.Close();
				return null;
			}
			return socket;
		}




		/// <summary>
		/// set the device
		/// </summary>
		/// <param name="socket"></param>
		/// <param name="serialNumber"></param>
		internal static void SetDevice(Socket socket, string serialNumber) {
			if (!string.IsNullOrEmpty(serialNumber)) {
				string req = new StringBuilder().Append("host:transport:").Append(serialNumber).ToString();
				byte[] adbReq = FormAdbRequest(req);
				if (!Write(socket, adbReq)) {
					lastError = ErrorCode.WriteError;
					return;
				}

				if (!IsOK(socket)) {
					lastError = ErrorCode.ReplyError;
					return;
				}

				lastError = ErrorCode.Success;
			}
		}

		/// <summary>
		/// Command remote device
		/// </summary>
		/// <param name="command">To be performed's command</param>
		/// <param name="serialNumber">Device serial number</param>
		/// <returns>Command exectue's result</returns>
		internal static string ExecuteRemoteCommand(string command, string serialNumber) {

			// 1. create a new socket 
			// 2. set device using transport command
			Socket socket = CreateSocket(serialNumber);
			if (lastError != ErrorCode.Success) {
				return null;
			}

			// shell command
			string commandString = new StringBuilder().Append("shell:").Append(command).ToString();
			byte[] request = FormAdbRequest(commandString);
			if (!Write(socket, request)) {
				lastError = ErrorCode.WriteError;
				socket.Close();
				return null;
			}

			if (!IsOK(socket)) {
				lastError = ErrorCode.ReplyError;
				socket.Close();
				return null;
			}

			// The output runs to the end of the stream.
			MemoryStream output = new MemoryStream();
			try {
				new NetworkStream(socket).CopyTo(output);
			}
			catch {
				lastError = ErrorCode.ReadError;
				socket.Close();
				return null;
			}

			lastError = ErrorCode.Success;
			socket.Shutdown(SocketShutdown.Both);
			socket.Close();
			return Encoding.UTF8.GetString(output.ToArray());
		}

		/// <summary>
		/// Transform a string into a byte [] array in ADB format
		/// ADB format :[4 bytes char (size)]+[Real data]
		/// </summary>
		/// <param name="req">Request</param>
		/// <returns></returns>
		internal static byte[] FormAdbRequest(string req) {

			int req_len = Encoding.UTF8.GetBytes(req).Length;
			string message = string.Format("{0:X4}{1}", req_len, req);

			return Encoding.UTF8.GetBytes(message);
		}

		/// <summary>
		/// Set timeout
		/// </summary>
		/// <param name="span"></param>
		internal static void SetTimeout(int span) {
			mTimeout = span;
		}

		/// <summary>
		/// Write data to the socket
		/// </summary>
		/// <param name="socket"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		internal static bool Write(Socket socket, byte[] data) {
			return Write(socket, data, -1);
		}

		/// <summary>
		/// Write data to the socket
		/// </summary>
		/// <param name="socket"></param>
		/// <param name="data"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		internal static bool Write(Socket socket, byte[] data, int length) {

			int total = 0;
			int count = length == -1 ? data.Length : length;

			try {
				while (total < count) {
					int sent = socket.Send(data, total, count - total, SocketFlags.None);
					if (sent <= 0) {
						break;
					}

					total += sent;
				}

				return true;
			}
			catch {

				return false;
			}
		}

		/// <summary>
		/// Read data from the socket
		/// </summary>
		/// <param name="socket"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		internal static bool Read(Socket socket, byte[] data) {
			return Read(socket, data, -1);
		}

		/// <summary>
		/// Read data from the socket
		/// </summary>
		/// <param name="socket"></param>
		/// <param name="data"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		internal static bool Read(Socket socket, byte[] data, int length) {

			int total = 0;
			int count = length == -1 ? data.Length : length;

			try {

				while (total < count) {
					int received = socket.Receive(data, total, count - total, SocketFlags.None);
					if (received <= 0) {
						break;
					}

					total += received;
				}

				return true;
			}
			catch {

				return false;
			}
		}

		/// <summary>
		/// Check the reply
		/// </summary>
		/// <param name="socket"></param>
		/// <returns></returns>
		internal static bool IsOK(Socket socket) {
			byte[] reply = new byte[4];
			if (!Read(socket, reply)) {
				lastError = ErrorCode.ReadError;
				return false;
			}

			lastError = ErrorCode.Success;
			return isOkay(reply);
		}

		/// <summary>
		/// Check whether the reply is okay
		/// </summary>
		/// <param name="reply"></param>
		/// <returns></returns>
		private static bool isOkay(byte[] reply) {
			return (reply[0] == 0x4F) && (reply[1] == 0x4B) && (reply[2] == 0x41) && (reply[3] == 0x59);
		}
	}




}
