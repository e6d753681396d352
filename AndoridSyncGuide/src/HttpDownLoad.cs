/*
 * Downloads a URL over HTTP into file plus ".temp", then moves it onto the target. Progress is
 * saved through DownLoadManage as a DownTaskConfig record keyed by URL. A later call for the same
 * URL uses a Range request to resume from the saved byte count, or goes straight to the move when
 * the record shows the whole file. The optional callback shares one DownLoadEventArgs whose State
 * moves from Prepare through DownLoading to Finished, Cancel, Timeout or Error, and the Windows
 * Forms message loop is pumped after each report.
 */
using System;
using System.IO;
using System.Net;
using Microsoft.VisualBasic;

namespace AndoridSyncGuide
{
    public class HttpDownload
    {
        /// <summary>
        /// Sent as the Referer header on each request this instance makes.
        /// </summary>
        private string mReferer = "http://www.download.example";

        /// <summary>
        /// No callback and a 10-second timeout.
        /// </summary>
        public bool HttpDownloadFile(string Url, string file)
        {
            return HttpDownloadFile(Url, file, null, 10);
        }

        public bool HttpDownloadFile(string Url, string file, HttpDownloadCallBack callback)
        {
            return HttpDownloadFile(Url, file, callback, 10);
        }

        /// <summary>
        /// Returns true only when the body is fully written and the temp file has been moved onto
        /// file. Cancels and download errors return false after saving the bytes reached, when a
        /// record exists.
        /// </summary>
        public bool HttpDownloadFile(string Url, string file, HttpDownloadCallBack callback, int timeout)
        {
            bool success = true;
            string fileName = "";
            string tempFile = "";

            long startPos = 0;
            long fileSize = 0;

            long copySize = 0;

            // Placeholder arguments, so the catch blocks have an object to report even if the
            // request fails before the real one is built.
            DownLoadEventArgs downArgs = new DownLoadEventArgs(Url, file, fileName, fileSize, startPos);
            DownTaskConfig taskCfg = null;

            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;

            Stream responseStream = null;
            Stream tempStream = null;
            try
            {
                webRequest = (HttpWebRequest)WebRequest.Create(Url);
                // timeout is in seconds and Timeout takes milliseconds, so 10 becomes 10000.
                webRequest.Timeout = timeout * 1000;
                webRequest.AllowAutoRedirect = true;
                webRequest.AllowWriteStreamBuffering = true;
                webRequest.Referer = this.mReferer;
                //获取文件下载的信息
                taskCfg = DownLoadManage.GetInstance().GetDownInfo(Url);

                //判断是否已经下载完成
                bool downloaded = taskCfg != null && taskCfg.TotalSize > 0 && taskCfg.DownloadSize == taskCfg.TotalSize;
                // A record whose DownloadSize equals a positive TotalSize is treated as complete
                // and skips the network read, going to the move below.
                if (!downloaded)
                {
                    //判断是否支持断点下载文件
                    if (taskCfg != null)
                    {
                        //赋值文件长度
                        startPos = taskCfg.DownloadSize;
                        //赋值文件长度
                        fileSize = taskCfg.TotalSize;
                        //赋值开始下载的位置
                        copySize = startPos;

                        //Range 用于定义响应实体的哪一部分包含在返回的 Web 响应中。如果 Web 请求中包含一个范围，HttpWebResponse 包含请求资源的一个范围。如果您请求资源的范围超出范围，则会引发 WebException
                        webRequest.AddRange(startPos);
                    }

                    fileName = Path.GetFileName(file);

                    //Web 请求作为 WebResponse 对象返回。HttpWebResponse 类包含此响应的特定属性和方法。不要使用 new 关键字或重写此方法直接创建 HttpWebResponse 对象。
                    webResponse = (HttpWebResponse)webRequest.GetResponse();
                    //ContentLenth是web返回的文件的大小
                    if (startPos == 0)
                    {
                        // A ranged response's ContentLength covers only the remainder, so a resume
                        // keeps the stored TotalSize. ContentLength is -1 when the server sends no
                        // length.
                        fileSize = webResponse.ContentLength;
                    }


                    downArgs = new DownLoadEventArgs(Url, file, fileName, fileSize, startPos);

                    if (callback != null && fileSize > 0)
                    {
                        downArgs.State = DownLoadState.Prepare;
                        callback(downArgs);
                        // Lets a Windows Forms UI repaint and handle input between these
                        // synchronous reads.
                        System.Windows.Forms.Application.DoEvents();
                    }

                    //输入流,取回字节流
                    responseStream = webResponse.GetResponseStream();
                    if (file.Trim().Length == 0)
                    {
                        // Takes the name from the last segment of the final, possibly redirected,
                        // URI and joins it to downLoadCfgdbdir by plain concatenation.
                        fileName = webResponse.ResponseUri.Segments[webResponse.ResponseUri.Segments.Length - 1];
                        file = DownLoadManage.downLoadCfgdbdir + fileName;

                    }

                    tempFile = file + ".temp";

                    if (taskCfg == null)
                    {
                        // A new record starts as Waitting with 0 bytes; it is first passed to
                        // InsertDownInfo at a checkpoint, cancel or failure.
                        taskCfg = new DownTaskConfig(fileName, Url, DownloadStates.Waitting.ToString(), tempFile, file, fileSize, 0, DateTime.Now);
                    }


                    //建立临时文件保存文件
                    tempStream = new FileStream(tempFile, FileMode.OpenOrCreate);
                    //将当前位置设置为指定的值（添加指定的值到指定的当前位置）
                    tempStream.Seek(startPos, SeekOrigin.Current);
                    // The stream was opened at position 0, so the Seek above lands at startPos and
                    // new bytes follow those already on disk.
                    long startSecond = (long)DateAndTime.Timer;
                    byte[] bBuffer = new byte[5121];
                    int iBytesSize = responseStream.Read(bBuffer, 0, bBuffer.Length);


                    // 5120 * 40 = 204,800 bytes between saves; with full 5121-byte reads the 40th
                    // read reaches 204,840 and triggers one.
                    long saveInterval = 5120 * 40;//写入文件的间隔长度=200KB 
                    long unsavedSize = 0;

                    // The loop ends at the first 0-byte read, the end of the body.
                    while (iBytesSize > 0)
                    {
                        unsavedSize += iBytesSize;
                        copySize += iBytesSize;

                        long elapsedSeconds = (long)DateAndTime.Timer - startSecond;
                        if (elapsedSeconds > 0)
                        {
                            // Counts only this session's bytes: resumed at 1,000,000 and now at
                            // 1,600,000 after 3 s gives 200,000 bytes/s. The guard skips the first
                            // second and avoids dividing by zero.
                            downArgs.Speed = (copySize - startPos) / elapsedSeconds;
                        }

                        downArgs.ReceiveLength = copySize;

                        //写入流
                        tempStream.Write(bBuffer, 0, iBytesSize);

                        //修改任务配置
                        if (unsavedSize >= saveInterval)
                        {
                            unsavedSize = 0;
                            taskCfg.DownloadSize = copySize;
                            taskCfg.DownDate = DateTime.Now;
                            taskCfg.DownState = DownloadStates.Downloading.ToString();
                            DownLoadManage.GetInstance().InsertDownInfo(taskCfg);
                        }
                        if (callback != null)
                        {
                            downArgs.State = DownLoadState.DownLoading;
                            callback(downArgs);
                            System.Windows.Forms.Application.DoEvents();//下载完一个之后 不会出现假死状态了
                        }
                        // Checked after the chunk is written, so that chunk is kept and counted.
                        if (downArgs.Cancel)
                        {
                            // Saved as Downloading so the next call resumes from here; the temp
                            // file stays in place.
                            taskCfg.DownloadSize = copySize;
                            taskCfg.DownDate = DateTime.Now;
                            taskCfg.DownState = DownloadStates.Downloading.ToString();
                            DownLoadManage.GetInstance().InsertDownInfo(taskCfg);

                            if (callback != null)
                            {
                                downArgs.State = DownLoadState.Cancel;
                                callback(downArgs);
                                System.Windows.Forms.Application.DoEvents();
                            }
                            success = false;
                            break;
                        }
                        //重新读取下载的数据块,准备重复执行while循环
                        iBytesSize = responseStream.Read(bBuffer, 0, bBuffer.Length);
                    }

                    if (tempStream != null)
                    {
                        tempStream.Close();
                    }
                    // A body shorter than fileSize is a broken connection.
                    if (success && copySize < fileSize)
                    {
                        // Goes to the WebException handler, which reports Timeout and saves the
                        // bytes received. With fileSize -1 this check cannot fire.
                        throw new WebException("The response ended early.", WebExceptionStatus.ConnectionClosed);
                    }
                }
                else
                {
                    tempFile = taskCfg.TempFilePath;
                    file = file.Trim().Length == 0 ? taskCfg.FilePath : file;
                }

                if (success)
                {
                    try
                    {
                        // Clears the target first, because File.Move throws when the destination
                        // exists; taskCfg is non-null here on both branches.
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                        if (tempFile == taskCfg.TempFilePath)
                        {
                            Microsoft.VisualBasic.FileSystem.Rename(tempFile, Path.Combine(Path.GetDirectoryName(file), Path.GetFileName(file)));
                        }
                        else
                        {
                            File.Move(tempFile, file);
                        }
                        // Removing the record makes the next call for this URL start fresh.
                        DownLoadManage.GetInstance().DeleteByUrl(Url);

                        if (callback != null)
                        {
                            downArgs.State = DownLoadState.Finished;
                            callback(downArgs);
                            System.Windows.Forms.Application.DoEvents();
                        }
                    }
                    catch (Exception)
                    {
                        // A failed move reports Error but leaves the saved record unchanged.
                        success = false;
                        if (callback != null)
                        {
                            downArgs.State = DownLoadState.Error;
                            callback(downArgs);
                            System.Windows.Forms.Application.DoEvents();
                        }
                    }

                }
            }
            catch (WebException)
            {
                // HTTP failures, timeouts and the early-end case are all reported as Timeout.
                success = false;
                //超时异常
                if (callback != null)
                {
                    downArgs.State = DownLoadState.Timeout;
                    callback(downArgs);
                    System.Windows.Forms.Application.DoEvents();
                }
                // No record exists when the first response fails before one is created, so nothing
                // is saved.
                if (taskCfg != null)
                {
                    taskCfg.DownloadSize = copySize;
                    taskCfg.DownDate = DateTime.Now;
                    taskCfg.DownState = DownloadStates.Failed.ToString();
                    DownLoadManage.GetInstance().InsertDownInfo(taskCfg);
                }
            }
            catch (Exception)
            {
                if (callback != null)
                {
                    downArgs.State = DownLoadState.Error;
                    callback(downArgs);
                    System.Windows.Forms.Application.DoEvents();
                }
                if (taskCfg != null)
                {
                    taskCfg.DownloadSize = copySize;
                    taskCfg.DownDate = DateTime.Now;
                    taskCfg.DownState = DownloadStates.Failed.ToString();
                    DownLoadManage.GetInstance().InsertDownInfo(taskCfg);
                }
                success = false;
                if (tempStream != null)
                {
                    tempStream.Close();
                }
            }
            finally
            {
                // Runs on every path; the temp stream may already have been closed above.
                if (webResponse != null)
                {
                    webResponse.Close();
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                }
                if (tempStream != null)
                {
                    tempStream.Close();
                }
            }

            return success;
        }
    }
}
