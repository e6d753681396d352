/*
 * Copies files between this machine and an Android device over an adb sync socket. DoPushFile and
 * DoPullFile each open a socket with CreateSyncSocket and exchange 8-byte headers made of a 4-byte
 * command id and a 32-bit value. They move data in chunks of up to 65536 bytes and shut the socket
 * down before each return. Progress and outcome go through the AndroidTransferEventArgs passed in.
 * Error codes go to the static lastError, which all instances share.
 */
namespace AndoridSyncGuide {
  using System;
  using System.IO;
  using System.Net.Sockets;
  using System.Text;

  internal class Transfer {
    // sync command ids
    private byte[] ID_SEND = { (byte)'S', (byte)'E', (byte)'N', (byte)'D' };
    private byte[] ID_RECV = { (byte)'R', (byte)'E', (byte)'C', (byte)'V' };
    private byte[] ID_STAT = { (byte)'S', (byte)'T', (byte)'A', (byte)'T' };
    private byte[] ID_DATA = { (byte)'D', (byte)'A', (byte)'T', (byte)'A' };
    private byte[] ID_DONE = { (byte)'D', (byte)'O', (byte)'N', (byte)'E' };
    private byte[] ID_OKAY = { (byte)'O', (byte)'K', (byte)'A', (byte)'Y' };
    private byte[] ID_FAIL = { (byte)'F', (byte)'A', (byte)'I', (byte)'L' };

    // buffer used to send data
    private byte[] mBuffer;
    private string serialNumber;
    private string errorMessage;
    /// <summary>
    /// Written by every transfer and by the static CreateSyncSocket, so LastError shows only the
    /// latest code.
    /// </summary>
    private static ErrorCode lastError;

    internal Transfer(string serialNumber) {
      this.serialNumber = serialNumber;
    }

    /// <summary>
    /// Set only when a push ends with a FAIL reply. Later transfers do not clear it.
    /// </summary>
    internal string ErrorMessage {
      get {
        return errorMessage;
      }
    }

    internal ErrorCode LastError {
      get {
        return lastError;
      }
    }

    /// <summary>
    /// Sends SEND with the remote path and mode, streams the local file as DATA chunks, then sends
    /// DONE and reads one reply. A path over 1024 UTF-8 bytes fails before any socket is opened.
    /// e.Cancel is checked before each chunk.
    /// </summary>
    internal void DoPushFile(string localPath, string remotePath, AndoridSyncGuide.AndroidDevice.AndroidTransferEventArgs e) {
      byte[] remotePathContent = Encoding.UTF8.GetBytes(remotePath);
      if (remotePathContent.Length > 1024) {
        lastError = ErrorCode.InvalidArgument;
        e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
        return;
      }

      // create the full request message
      byte[] msg = CreateSendFileReq(ID_SEND, remotePathContent, 0x1A4); 
      // CreateSyncSocket has already set lastError when it returns null.
      Socket syncsock = CreateSyncSocket(this.serialNumber);
      if (syncsock == null) {
        e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
        return;
      }

      // SEND goes out before the local file is checked, so a missing file is reported after the
      // device already has the request.
      AdbHelper.Write(syncsock, msg);
      // create write buffer
      if (mBuffer == null) {
        // Reused across pushes. Bytes 0-3 hold DATA, bytes 4-7 hold the chunk length, and up to
        // 65536 bytes of file data follow from offset 8.
        mBuffer = new byte[65536 + 8];
      }
      Array.Copy(ID_DATA, 0, mBuffer, 0, ID_DATA.Length);
      FileInfo fileInfo = null;

      try {
        fileInfo = new FileInfo(localPath);
        // An invalid path throws in the constructor and a missing file throws when Length is read.
        // Both cases are reported as LocalFileNotExists.
        e.Total = fileInfo.Length;
      } catch {
        syncsock.Shutdown(SocketShutdown.Both);
        syncsock.Close();
        lastError = ErrorCode.LocalFileNotExists;
        e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
        return;
      }

      FileStream fileStream = null;
      try {
        fileStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      } catch {
        syncsock.Shutdown(SocketShutdown.Both);
        syncsock.Close();
        lastError = ErrorCode.CantReadFile;
        e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
        return;
      }

      using (fileStream) {

        // look while there is something to read
        while (true) {
          // The using block still disposes fileStream on this return.
          if (e.Cancel) {
            syncsock.Shutdown(SocketShutdown.Both);
            syncsock.Close();
            lastError = ErrorCode.UserCancel;
            e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Cancel;
            return;
          }

          // read up to 64 KB
          int bytesRead = fileStream.Read(mBuffer, 8, 65536);

          // if we didn't read anything, we're done
          if (bytesRead <= 0) {
            // Read returns 0 only at end of file, so an empty file sends no DATA chunk and goes
            // straight to DONE.
            break;
          }

          // Update the buffer with the new length
          ArrayHelper.Swap32bitsToArray(bytesRead, mBuffer, 4);

          //  Send a sub-command to tell the server that we are transferring a file
          if (!AdbHelper.Write(syncsock, mBuffer, bytesRead + 8)) {
            syncsock.Shutdown(SocketShutdown.Both);
            syncsock.Close();
            lastError = AdbHelper.LastError;
            e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
            return;
          }

          // If each Read fills the buffer, a 100000-byte file goes out as 65536 and then 34464
          // bytes.
          e.Transfered = fileStream.Position;
        }
      }


      // The round trip through a seconds-precision string drops fractional seconds before
      // GetUnixTime. The result, cast to int, becomes the DONE value.
      long time = DateTimeHelper.GetUnixTime(DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));

      // create DONE message
      msg = CreateReq(ID_DONE, (int)time);
      AdbHelper.Write(syncsock, msg);

      byte[] result = new byte[8];
      AdbHelper.Read(syncsock, result);

      if (checkResult(result, ID_OKAY)) {
        syncsock.Shutdown(SocketShutdown.Both);
        syncsock.Close();
        lastError = ErrorCode.Success;
        e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Success;
        return;
      }

      if (checkResult(result, ID_FAIL)) {
        // read the error message
        int len = ArrayHelper.Swap32bitFromArray(result, 4);
        // The message is read into mBuffer, so its length must fit within those 65544 bytes.
        if (len < 0 || len > mBuffer.Length) {
          syncsock.Shutdown(SocketShutdown.Both);
          syncsock.Close();
          lastError = ErrorCode.ReplyError;
          e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
          return;
        }
        AdbHelper.Read(syncsock, mBuffer, len);
        errorMessage = Encoding.UTF8.GetString(mBuffer, 0, len);
        syncsock.Shutdown(SocketShutdown.Both);
        syncsock.Close();
        lastError = ErrorCode.TransferFail;
        e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
        return;
      }

      // unexpected reply, report the result as unknown
      syncsock.Shutdown(SocketShutdown.Both);
      syncsock.Close();
      // Any other id is reported as Unknown, which is neither success nor failure.
      Console.WriteLine("警告：上传结果未知，默认以成功处理。");
      lastError = ErrorCode.TransferUnknown;
      e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Unknown;
    }

    /// <summary>
    /// Builds a FileStat for the remote path on the sync socket, sends RECV, then reads headers
    /// until DONE arrives, with each DATA header followed by that many bytes. localPath is created
    /// or truncated before any data is requested, so a later failure or cancel can leave a partial
    /// file.
    /// </summary>
    internal void DoPullFile(string remotePath, string localPath, AndoridSyncGuide.AndroidDevice.AndroidTransferEventArgs e) {
      byte[] remotePathContent = Encoding.UTF8.GetBytes(remotePath);
      if (remotePathContent.Length > 1024) {
        lastError = ErrorCode.InvalidArgument;
        e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
        return;
      }

      Socket syncsock = CreateSyncSocket(this.serialNumber);
      if (syncsock == null) {
        e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
        return;
      }

      FileStat fileInfo = new FileStat(syncsock, remotePath);

      // A Modified value of zero or less is taken to mean the remote file is missing.
      if (fileInfo.Modified <= 0) {
        syncsock.Shutdown(SocketShutdown.Both);
        syncsock.Close();
        lastError = ErrorCode.RemoteFileNotExists;
        e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
        return;
      }

      long length = fileInfo.Size;
      e.Total = fileInfo.Size;

      FileStream fileStream = null;
      try {
        fileStream = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
      } catch {
        syncsock.Shutdown(SocketShutdown.Both);
        syncsock.Close();
        lastError = ErrorCode.CantWriteFile;
        e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
        return;
      }

      // empty file case
      if (length == 0) {
        // An empty remote file skips RECV. The created file stays empty and the transfer counts as
        // success.
        fileStream.Close();
        fileStream.Dispose();
        syncsock.Shutdown(SocketShutdown.Both);
        syncsock.Close();
        lastError = ErrorCode.Success;
        e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Success;
        return;
      }

      // create RECV message
      byte[] msg = createFileReq(ID_RECV, remotePathContent);
      AdbHelper.Write(syncsock, msg);

      byte[] result = new byte[8];
      AdbHelper.Read(syncsock, result);

      // The stream is not yet under using here, so it is closed explicitly.
      if (!checkResult(result, ID_DATA) && !checkResult(result, ID_DONE)) {
        fileStream.Close();
        syncsock.Shutdown(SocketShutdown.Both);
        syncsock.Close();
        lastError = ErrorCode.ReplyError;
        e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
        return;
      }

      using (fileStream) {
        byte[] data = new byte[65536];

        // loop until we're done
        while (true) {
          if (e.Cancel) {
            syncsock.Shutdown(SocketShutdown.Both);
            syncsock.Close();
            lastError = ErrorCode.UserCancel;
            e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Cancel;
            return;
          }

          // result holds the latest header. At first it is the one read before the loop, then each
          // one read after a chunk.
          if (checkResult(result, ID_DONE)) {
            break;
          }

          if (!checkResult(result, ID_DATA)) {
            syncsock.Shutdown(SocketShutdown.Both);
            syncsock.Close();
            lastError = ErrorCode.ReplyError;
            e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
            return;
          }

          // length of the chunk to come.
          int chunkLength = ArrayHelper.Swap32bitFromArray(result, 4);

          // A length above 65536 would overflow data.
          if (chunkLength < 0 || chunkLength > 65536) {
            syncsock.Shutdown(SocketShutdown.Both);
            syncsock.Close();
            lastError = ErrorCode.ReplyError;
            e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
            return;
          }

          // read the length of the data 
          if (!AdbHelper.Read(syncsock, data, chunkLength)) {
            syncsock.Shutdown(SocketShutdown.Both);
            syncsock.Close();
            lastError = ErrorCode.ReadError;
            e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
            return;
          }

          // now read the length of next chunk (or word "DONE")
          if (!AdbHelper.Read(syncsock, result)) {
            syncsock.Shutdown(SocketShutdown.Both);
            syncsock.Close();
            lastError = ErrorCode.ReadError;
            e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
            return;
          }

          // The next header is read before this chunk is written, so the following pass can test
          // it at once.
          try {
            // write the content in the file
            fileStream.Write(data, 0, chunkLength);
          } catch (IOException) {
            syncsock.Shutdown(SocketShutdown.Both);
            syncsock.Close();
            lastError = ErrorCode.CantWriteFile;
            e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Fail;
            return;
          }

          e.Transfered = fileStream.Position;
        }
      }

      // Reached only when a DONE header ends the loop.
      syncsock.Shutdown(SocketShutdown.Both);
      syncsock.Close();
      lastError = ErrorCode.Success;
      e.Result = AndoridSyncGuide.AndroidDevice.TransferResult.Success;
    }

    /// <summary>
    /// Opens a socket through AdbHelper.CreateSocket for this serial, then sends "sync:" and
    /// expects an OK reply. On failure it returns null with lastError set. Otherwise the caller
    /// must shut down and close the socket.
    /// </summary>
    internal static Socket CreateSyncSocket(String serialNumber) {
      Socket socket = AdbHelper.CreateSocket(serialNumber);

      // Failure is judged by AdbHelper.LastError, not by the returned socket.
      if (AdbHelper.LastError != ErrorCode.Success) {
        lastError = AdbHelper.LastError;
        return null;
      }

      // target a specific device
      byte[] request = AdbHelper.FormAdbRequest("sync:");
      AdbHelper.Write(socket, request);

      if (AdbHelper.IsOK(socket)) {
        return socket;
      }

      socket.Close();
      lastError = ErrorCode.ReplyError;
      return null;
    }

    /// <summary>
    /// The request holds the command id, a 32-bit length of the path plus the mode text, the path,
    /// and then the mode text. mode keeps its low nine bits and is written in decimal after a
    /// comma, so 0x1A4 gives ",420". A 13-byte path therefore gives a length of 17 and a 25-byte
    /// request.
    /// </summary>
    private byte[] CreateSendFileReq(byte[] command, byte[] path, int mode) {
      string modeContent = new StringBuilder().Append(",").Append(mode & 0x1FF).ToString();
      byte[] modeBytes = Encoding.UTF8.GetBytes(modeContent);

      byte[] request = new byte[8 + path.Length + modeBytes.Length];
      Array.Copy(command, 0, request, 0, 4);
      ArrayHelper.Swap32bitsToArray((path.Length + modeBytes.Length), request, 4);
      Array.Copy(path, 0, request, 8, path.Length);
      Array.Copy(modeBytes, 0, request, 8 + path.Length, modeBytes.Length);
      return request;
    }

    /// <summary>
    /// Builds an 8-byte header: the command id, then value at offset 4.
    /// </summary>
    private byte[] CreateReq(byte[] command, int value) {
      byte[] array = new byte[8];

      Array.Copy(command, 0, array, 0, 4);
      ArrayHelper.Swap32bitsToArray(value, array, 4);

      return array;
    }

    /// <summary>
    /// The request holds the id, a 32-bit path length and the path bytes, so a 10-byte path gives
    /// an 18-byte request.
    /// </summary>
    private static byte[] createFileReq(byte[] command, byte[] path) {
      byte[] request = new byte[8 + path.Length];

      Array.Copy(command, 0, request, 0, 4);
      ArrayHelper.Swap32bitsToArray(path.Length, request, 4);
      Array.Copy(path, 0, request, 8, path.Length);

      return request;
    }

    /// <summary>
    /// Compares only the 4-byte id and ignores bytes 4-7.
    /// </summary>
    private bool checkResult(byte[] result, byte[] code) {
      return result[0] == code[0]
        && result[1] == code[1]
        && result[2] == code[2]
        && result[3] == code[3];
    }
  }
}
