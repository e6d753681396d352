/*
 * Gathers static helpers used across the program: native iconv calls that let CheckEncoding
 * confirm UTF-8 content when a file has no recognised byte-order mark, conversions between phone
 * timestamps and DateTime, phone-number cleanup, binary (de)serialisation, thumbnail drawing,
 * folder creation and small value converters. StringToHeap builds the native strings that
 * CheckUTF8 passes to libiconv_open and then frees. CheckEncoding calls CheckUTF8 only after its
 * own mark test falls through. The GetThumbnail overloads all end in the (Image, Size, bool) form;
 * the file-path versions load through GetImageFromFile first. Several helpers swallow exceptions
 * and return null, false or a default instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;

namespace AndoridSyncGuide
{
	public static class Common
	{
		/// <summary>
		/// 文件路径
		/// </summary>
		public static string MobileFolder = Environment.GetFolderPath (Environment.SpecialFolder.Personal) +
										  "\\Handset Desk";

		/// <summary>
		/// libiconv_open
		/// </summary>
		/// <param name="tocode"></param>
		/// <param name="fromcode"></param>
		/// <returns></returns>
		[System.Runtime.InteropServices.DllImport("iconv.dll", EntryPoint = "libiconv_open", 
			CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		private extern static IntPtr libiconv_open(IntPtr tocode, IntPtr fromcode);

		/// <summary>
		/// libiconv
		/// </summary>
		/// <param name="cd"></param>
		/// <param name="inbuf"></param>
		/// <param name="inbytesleft"></param>
		/// <param name="outbuf"></param>
		/// <param name="outbytesleft"></param>
		/// <returns></returns>
		[System.Runtime.InteropServices.DllImport("iconv.dll", EntryPoint = "libiconv", 
			CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		private extern static int libiconv(IntPtr cd, ref IntPtr inbuf, ref int inbytesleft, ref IntPtr 
			outbuf, ref int outbytesleft);

		/// <summary>
		/// libiconv_close
		/// </summary>
		/// <param name="cd"></param>
		/// <returns></returns>
		[System.Runtime.InteropServices.DllImport("iconv.dll", EntryPoint = "libiconv_close", 
			CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		private extern static int libiconv_close(IntPtr cd);



		/// <summary>
		/// 相应的字符串对象
		/// </summary>
		/// <param name="p"></param>
		/// <param name="encoding"></param>
		/// <returns></returns>
		public static unsafe string HeapToString(IntPtr p, 
											System.Text.Encoding encoding)
		{
			// With no encoding the pointer is read as a NUL-terminated ANSI string, so the
			// zero-pointer test below is reached only when an encoding is given.
			if (encoding == null)
			{
				return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(p);
			}
			else if (p == IntPtr.Zero)
			{
				return null;
			}
			else
			{
				int count = 0;
				// Counts bytes up to the first zero byte; the checked increment throws
				// OverflowException rather than wrapping if no zero byte is found within int
				// range. For a buffer holding 68 69 00 the count is 2.
				while (System.Runtime.InteropServices.Marshal.ReadByte(p, count) != 0)
					checked { ++count; };
				string s = new string((sbyte*)p, 0, count, encoding);
				// Strips any trailing U+0000 characters the decoder produced; a Substring copy is
				// made only when something was removed.
				count = s.Length;
				while (count > 0 && s[count - 1] == (char)0)
					--count;
				return (count == s.Length) ? s : s.Substring(0, count);
			}
		}

		/// <summary>
		/// 字符串转IntPtr
		/// </summary>
		/// <param name="s"></param>
		/// <param name="encoding"></param>
		/// <returns></returns>
		public static IntPtr StringToHeap(string s, System.Text.Encoding encoding)
		{
			// A null encoding falls back to ANSI marshalling. On either path the caller owns the
			// returned CoTaskMem block and must release it with Marshal.FreeCoTaskMem, as
			// CheckUTF8 does.
			if (encoding == null)
				return System.Runtime.InteropServices.Marshal.StringToCoTaskMemAnsi(s);
			// One maximal character's worth of extra bytes is reserved; new arrays are
			// zero-filled, so that tail acts as the terminator for any encoding, including
			// multi-byte ones.
			int terminatorSize = encoding.GetMaxByteCount(1);
			char[] chars = s.ToCharArray();
			byte[] bytes = new byte[encoding.GetByteCount(chars) + terminatorSize];

			int bytesNum = encoding.GetBytes(chars, 0, chars.Length, bytes, 0);
			// Guards the terminator: if GetBytes wrote a different count than GetByteCount
			// predicted, the zero tail would not sit right after the text.
			if (bytesNum != bytes.Length - terminatorSize)
				throw new System.NotSupportedException("encoding.GetBytes() doesn't equal encoding.GetByteCount()!");
			IntPtr heap = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(bytes.Length);
			if (heap == IntPtr.Zero)
				throw new System.OutOfMemoryException();
			// copied records whether ownership passed to the caller; if Copy throws, the finally
			// block frees the block so it does not leak.
			bool copied = false;
			try
			{
				System.Runtime.InteropServices.Marshal.Copy(bytes, 0, heap, bytes.Length);
				copied = true;
				return heap;
			}
			finally
			{
				if (!copied)
					System.Runtime.InteropServices.Marshal.FreeCoTaskMem(heap);
			}
		}

		/// <summary>
		/// 文件检测
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		public static bool CheckUTF8(string file)
		{

			//加载转换字符库
			IntPtr toCode = Common.StringToHeap("UCS-2-INTERNAL", Encoding.Default);
			// iconv expects NUL-terminated code-set names. The target is its internal two-byte
			// form, so the conversion only serves to check that the source is UTF-8. Both name
			// buffers are freed right after the open call.
			IntPtr fromCode = Common.StringToHeap("UTF-8", Encoding.Default);
			IntPtr ptr = libiconv_open(toCode, fromCode);
			Marshal.FreeCoTaskMem(toCode);
			Marshal.FreeCoTaskMem(fromCode);
			FileStream fs = new System.IO.FileStream(
					file
					, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			int fs_len = (int)fs.Length;
			// Output room is twice the input length: each UTF-8 sequence is at least one byte and
			// becomes one two-byte unit. For example, 3 ASCII bytes need 6 output bytes, while a
			// 3-byte CJK character needs only 2.
			int a_len = fs_len * 2;
			byte[] old_utf8_value = new byte[fs_len];
			fs.Read(old_utf8_value, 0, fs_len);
			fs.Close();
			IntPtr old = Marshal.AllocCoTaskMem(fs_len);
			//给指针申请空间，以便存放字符转换的二进制
			IntPtr newArray = Marshal.AllocCoTaskMem(a_len);
			if (old.Equals(IntPtr.Zero))
			{
				throw new OutOfMemoryException();
			}
			Marshal.Copy(old_utf8_value, 0, old, fs_len);
			// libiconv advances old and newArray and decrements fs_len and a_len in place, so the
			// start addresses are kept here for freeing.
			IntPtr oldStart = old;
			IntPtr newStart = newArray;

			//执行转换
			int ret = libiconv(ptr, ref old, ref fs_len, ref newArray, ref a_len);

			//清楚字符转换库
			libiconv_close(ptr);

			//释放申请的空间
			Marshal.FreeCoTaskMem(oldStart);
			Marshal.FreeCoTaskMem(newStart);
			// A return of -1 means iconv stopped on an invalid or incomplete sequence, so the
			// bytes are not treated as UTF-8.
			if (ret == -1)
			{
				return false;
			}

			//如果为0，则文件内容 均为UTF-8，则可以进行转换
			if (fs_len == 0)
			{
				return true;
			}
			// Input left unconverted without an error return also counts as not UTF-8.
			return false;
		}

		/// <summary>
		/// 文件编码格式检测
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		public static Encoding CheckEncoding(string file)
		{
			// Encoding.Default is the result whenever no mark matches and UTF-8 validation fails,
			// and also whenever any exception is raised.
			Encoding txt_encod = Encoding.Default;
			try
			{
				using (System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read))
				{
					byte[] bom = new byte[2];
					// A file shorter than two bytes leaves the unread slots zero, which falls to
					// the default case.
					fs.Read(bom, 0, 2);
					// txt文件的前两个字节默认是 255 254，
					//转换为 16进制  为 FF FE 。Unicode
					//而 UTF-8 则是为 239  187。
					// 另外：UCS-2BE对应Unicode大尾序编码。
					//UCS-2LE对应Unicode小尾序。
					//UCS-2  是Unicode小尾序编码。
					string bufferHex = bom[0].ToString("X") + bom[1].ToString("X");
					// Each byte is formatted without zero padding, so only marks whose two bytes
					// both print as two hex digits can match: EF BB gives "EFBB", but 0D 0A would
					// give "DA". Only the first two bytes of the UTF-8 mark EF BB BF are checked.
					switch (bufferHex)
					{
						case "EFBB": //UTF8
							txt_encod = Encoding.UTF8;
							break;

						// FE FF is the UTF-16 big-endian mark.
						case "FEFF":
							txt_encod = Encoding.BigEndianUnicode;
							break;

						// FF FE is the UTF-16 little-endian mark, which Encoding.Unicode denotes;
						// a file starting FF FE 00 00 also lands here.
						case "FFFE":
							txt_encod = Encoding.Unicode;
							break;
						default:
							txt_encod = Encoding.Default;
							break;
					}
				}

				// Without a mark the whole file is read again by CheckUTF8, so UTF-8 text without
				// a mark is still recognised. An exception thrown there also ends in the catch
				// below.
				if (txt_encod == Encoding.Default)
				{
					// 如果判断为Default 依然可能是UTF-8
					if (CheckUTF8(file))
					{
						txt_encod = Encoding.UTF8;
					}
				}
			}
			catch
			{
				txt_encod = Encoding.Default;
			}
			return txt_encod;
		}


		#region  相对 2001 年 1 月 1 日 08:00 经过的秒数
		/// <summary>
		/// 相对 2001 年 1 月 1 日 08:00 经过的秒数 (手机)
		/// </summary>
		/// <param name="date_time"></param>
		/// <returns></returns>
		public static long GetPhoneTime(DateTime date_time)
		{
			// The base is parsed on every call; 2001-01-01 09:00 yields 3600.
			return GetPhoneTime(date_time, DateTime.Parse("2001-01-01 08:00"));
		}

		/// <summary>
		/// 相对基准时间经过的秒数 (手机)
		/// </summary>
		/// <param name="date_time"></param>
		/// <param name="standard_time"></param>
		/// <returns></returns>
		public static long GetPhoneTime(DateTime date_time, DateTime standard_time)
		{
			// Subtraction ignores DateTime.Kind, and the cast truncates toward zero, so 1.9 s
			// gives 1 and -1.9 s gives -1. Dates before the base give negative values.
			return (long)((date_time - standard_time).TotalSeconds);
		}

		/// <summary>
		/// 由相对 2001 年 1 月 1 日 08:00 经过的秒数还原时间 (手机)
		/// </summary>
		/// <param name="date_integer"></param>
		/// <returns></returns>
		public static DateTime GetPcTime(long date_integer)
		{
			// Inverse of GetPhoneTime against the same base: 3600 gives 2001-01-01 09:00.
			return GetPcTime(date_integer, DateTime.Parse("2001-01-01 08:00"));
		}

		/// <summary>
		/// 由相对基准时间经过的秒数还原时间 (手机)
		/// </summary>
		/// <param name="date_integer"></param>
		/// <param name="standard_time"></param>
		/// <returns></returns>
		public static DateTime GetPcTime(long date_integer, DateTime standard_time)
		{
			// AddSeconds throws ArgumentOutOfRangeException if the result falls outside DateTime's
			// range.
			return standard_time.AddSeconds(date_integer);
		}
        #endregion
        #region Extensions


        /// <summary>
        /// 字符串转日期
        /// </summary>
        /// <param name="dateTimeString"></param>
        /// <returns></returns>
		public static DateTime? GetDateTimeFromString(string dateTimeString)
        {
            DateTime? result = null;
            DateTime dt;
            // TryParse uses the current culture and returns false for null or unparseable text,
            // which leaves the result null.
            if (DateTime.TryParse(dateTimeString, out dt))
            {
                result = dt;
            }
            return result;
        }

        /// <summary>
        /// 类型转换
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int? CInteger(string value)
        {
            int result = 0;
            if (!string.IsNullOrEmpty(value))
            {
				// Everything from the first dot onward is dropped, so the value is truncated, not
				// rounded: "12.7" gives 12 and "-3.9" gives -3, while ".5" becomes empty and
				// yields null.
				int dotIndex = value.IndexOf(".");
				if (dotIndex != -1)
				{
					value = value.Substring(0, dotIndex);
				}
            }
            // int.TryParse with its default style rejects group separators and trailing text.
            // "1,000" and "12px" therefore give null, as do null, empty and out-of-range input.
            return int.TryParse(value, out result) ? (int?)result : null;
        }

        /// <summary>
        /// 格式化手机号码
        /// </summary>
        /// <param name="tel"></param>
        /// <param name="TrimPrefixion"></param>
        /// <returns></returns>
        public static string PhoneNumberFormat(string tel, bool TrimPrefixion)
        {
            // Null or empty input returns an empty string rather than null.
            if (string.IsNullOrEmpty(tel))
            {
                return "";
            }
            //国际区号
            tel = ndTrimStart(tel, "+86", "+852", "+886", "+853", "+1", "+7", "+44", "+61");
            // Country codes are matched before filtering, so a code preceded by a space, or
            // written as 0086, is not removed. "+86 138-0013-8000" loses "+86" and filtering then
            // leaves "13800138000".
            string result = "";
            char item;
            for (int i = 0; i < tel.Length; i++)
            {
                item = tel[i];
                if ((item >= '0' && item <= '9') || item == ',')
                {
                    result += item;
                }
            }
            // Dialling prefixes are compared against the digits-only text, each at most once in
            // list order: "1259313800138000" loses "12593" and becomes "13800138000".
            if (TrimPrefixion)
            {
                result = ndTrimStart(result, "12593", "17909", "79458", "11618", "197202", "12591", "17911", "17951", "17996", "11808", "10131", "10193", "12520");
            }

            return result.Trim();
        }

        /// <summary>
        /// 移除所有以param开头的文本部分
        /// </summary>
        /// <param name="text"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string ndTrimStart(string text, params string[] args)
        {
            // Prefixes are tried in the given order against the text already trimmed so far. Each
            // is removed at most once and matched case-insensitively, so removals can stack:
            // "+86+1555" loses "+86" and then "+1", giving "555".
            foreach (string arg in args)
            {
                if (text.ToLower().StartsWith(arg.ToLower()))
                {
                    text = text.Substring(arg.Length);
                }
            }
            return text;
        }

        /// <summary>
        /// 反序列化对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="file"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string file)
        {
            // Returns default(T), which is null for reference types, when the file is missing,
            // unreadable, not a BinaryFormatter stream, or holds an object not castable to T. The
            // cause is not reported.
            T obj = default(T);
            try
            {
                IFormatter formatter = new BinaryFormatter();
				// FileShare.Read lets other readers open the same file while it is being read.
				using (Stream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					obj = (T)formatter.Deserialize(stream);
				}
            }
            catch
            {

            }
            return obj;
        }

        /// <summary>
        /// 序列化对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="file"></param>
        /// <param name="tObj"></param>
        /// <returns></returns>
        public static bool Serialize<T>(string file, T tObj)
        {
            try
            {
                IFormatter formatter = new BinaryFormatter();
                // FileMode.Create truncates an existing file before writing, so a failure partway
                // through returns false and leaves whatever was written.
                using (Stream stream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    formatter.Serialize(stream, tObj);
                }

                return true;
            }
            catch
            {
				return false;
            }

        }

        #endregion

        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="fill"></param>
        /// <returns></returns>
        public static Image MakeThumbnail(Image originalImage, int width, int height, bool fill)
        {
            // Any exception is swallowed and the caller gets the bitmap built so far or null; a
            // null original also returns null.
            Image image = null;
            try
            {
                // The fill argument is reset here, so every call takes the transparent branch
                // below and the bitmap is exactly outWidth by outHeight.
                fill = false;
                if (originalImage == null)
                {
                    return image;
                }
                int outWidth;
                int outHeight;
                int x = originalImage.Width;
                int y = originalImage.Height;
                // An image larger than the box is scaled by the tighter of the two ratios: 800x600
                // into 200x200 compares 4 with 3, takes the else branch and gives 200x150.
                if ((x > width) || (y > height))
                {
                    //原图缩放
                    if (((double)originalImage.Width / (double)width) < ((double)originalImage.Height / (double)height))
                    {
                        outHeight = height;
                        outWidth = originalImage.Width * height / originalImage.Height;
                    }
                    else
                    {
                        outWidth = width;
                        outHeight = originalImage.Height * width / originalImage.Width;
                    }
                }
                else
                {
                    //原图不缩放
                    outWidth = width;
                    // An image that already fits is stretched to the box along its longer side:
                    // 100x50 into 200x200 becomes 200x100, and a square image takes the whole box.
                    outHeight = height;
                    if (x > y)
                    {
                        outHeight = (int)(height * (((double)y) / ((double)x)));
                    }
                    else if (x < y)
                    {
                        outWidth = (int)(width * (((double)x) / ((double)y)));
                    }
                }



                Graphics graphics = null;

                if (fill)
                {
                    //在黑色背景上画图
                    image = new Bitmap(width, height);
                    graphics = Graphics.FromImage(image);
                    graphics.Clear(Color.Black);
                }
                else
                {
                    //透明画图
                    image = new Bitmap(outWidth, outHeight);
                    graphics = Graphics.FromImage(image);
                    graphics.Clear(Color.Transparent);
                }

                //设置梳略编码
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;

                //平滑图形
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                if (fill)
                {
                    int left = (width - outWidth) / 2;
                    int top = (height - outHeight) / 2;
                    graphics.DrawImage(originalImage, new Rectangle(left, top, outWidth, outHeight), new Rectangle(0, 0, x, y), GraphicsUnit.Pixel);
                }
                else
                {
                    graphics.DrawImage(originalImage, new Rectangle(0, 0, outWidth, outHeight), new Rectangle(0, 0, x, y), GraphicsUnit.Pixel);
                }
                graphics.Dispose();
            }
            catch
            {
            }

            return image;
        }

        /// <summary>
        /// 从本地文件加载图片
        /// </summary>
        public static System.Drawing.Image GetImageFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                byte[] buff;

                // The file is copied into memory so its handle is closed before decoding.
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    buff = new byte[fs.Length];
                    fs.Read(buff, 0, (int)fs.Length);
                    fs.Flush();

                }
                // The MemoryStream stays undisposed because GDI+ may read from it for the whole
                // life of the Image. A decode failure lands in the catch and yields null.
                return System.Drawing.Image.FromStream(new MemoryStream(buff));
            }
            catch
            {
                return null;
            }
        }


        public static Image GetThumbnail(string sourceImageFile, System.Drawing.Size MaxSize)
        {
            return GetThumbnail(sourceImageFile, MaxSize, false);
        }

        public static Image GetThumbnail(string sourceImageFile, System.Drawing.Size MaxSize, bool doNotZoomOut)
        {
            // A load failure passes null on, and the core overload turns that into a null result.
            System.Drawing.Image sourceImage = GetImageFromFile(sourceImageFile);
            return GetThumbnail(sourceImage, MaxSize, doNotZoomOut);
        }

        public static Image GetThumbnail(string sourceImageFile, System.Drawing.Size MaxSize, string outputFile)
        {
            return GetThumbnail(sourceImageFile, MaxSize, outputFile, false);
        }

        public static Image GetThumbnail(string sourceImageFile, System.Drawing.Size MaxSize, string outputFile, bool doNotZoomOut)
        {
            System.Drawing.Image sourceImage = GetImageFromFile(sourceImageFile);
            return GetThumbnail(sourceImage, MaxSize, outputFile, doNotZoomOut);
        }

        public static Image GetThumbnail(Image sourceImage, System.Drawing.Size MaxSize, string outputFile)
        {
            return GetThumbnail(sourceImage, MaxSize, outputFile, false);
        }

        public static Image GetThumbnail(Image sourceImage, System.Drawing.Size MaxSize, string outputFile, bool doNotZoomOut)
        {
            Image image = null;
            try
            {
                // If no thumbnail could be made, Save is called on null, so the catch returns
                // null. A failure while saving still returns the thumbnail.
                image = GetThumbnail(sourceImage, MaxSize, doNotZoomOut);
                image.Save(outputFile);
            }
            catch
            {

            }
            return image;
        }


        /// <summary>
        /// 获取指定目标图像的指定大小的缩略图
        /// </summary>
        /// <param name="sourceImage">需要获取缩略图的目标图像</param>
        /// <param name="MaxSize">返回缩略图的最大太小</param>
        /// <returns></returns>
        public static Image GetThumbnail(Image sourceImage, System.Drawing.Size MaxSize)
        {
            return GetThumbnail(sourceImage, MaxSize, false);
        }

        /// <summary>
        /// 获取指定目标图像的指定大小的缩略图
        /// </summary>
        /// <param name="sourceImage">需要获取缩略图的目标图像</param>
        /// <param name="MaxSize">返回缩略图的最大太小</param>
        /// <returns></returns>
        public static Image GetThumbnail(Image sourceImage, System.Drawing.Size MaxSize, bool doNotZoomOut)
        {
            if (sourceImage == null)
            {
                return null;
            }

            // x and y hold the working source size. They stay equal to MaxSize when no rescale
            // happens, which puts the source rectangle's origin at (0, 0) below.
            int x = MaxSize.Width;
            int y = MaxSize.Height;
            // Rescaling happens only when the image exceeds the box in either dimension. The
            // shorter side is matched to the box, so the longer side overflows and is cropped
            // later: 800x600 into 200x200 becomes 266x200.
            if ((sourceImage.Size != MaxSize) && ((sourceImage.Height > MaxSize.Height) | (sourceImage.Width > MaxSize.Width)))
            {
                if (sourceImage.Height < sourceImage.Width)
                {
                    x = sourceImage.Width * MaxSize.Height / sourceImage.Height;
                    y = MaxSize.Height;
                }
                else
                {
                    x = MaxSize.Width;
                    y = sourceImage.Height * MaxSize.Width / sourceImage.Width;
                }

                // GetThumbnailImage returns a new image; the caller's original is not changed.
                sourceImage = sourceImage.GetThumbnailImage(x, y, null, new IntPtr());
            }

            System.Drawing.Image image = new System.Drawing.Bitmap(MaxSize.Width, MaxSize.Height);
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(image);
            try
            {
                // With doNotZoomOut, an image that now fits is returned as it is and the blank
                // canvas is disposed. The result may then be the caller's own Image instance, so
                // it must be disposed only once.
                if (doNotZoomOut && sourceImage.Width <= MaxSize.Width && sourceImage.Height <= MaxSize.Height)
                {
                    image.Dispose();
                    image = sourceImage;
                }
                else
                {
                    // Negative margins, from an overflowing side, clamp to 0, and the source
                    // rectangle starts at (x - MaxSize.Width) / 2. For 266x200 into 200x200 it
                    // starts at (33, 0) and keeps the middle 200x200. For a 100x50 image the
                    // margins are (50, 75) and the source origin is (0, 0), so the image is drawn
                    // centred at its own size.
                    int xMargin = (MaxSize.Width - sourceImage.Width) / 2;
                    int yMargin = (MaxSize.Height - sourceImage.Height) / 2;
                    if (xMargin < 0)
                    {
                        xMargin = 0;
                    }
                    if (yMargin < 0)
                    {
                        yMargin = 0;
                    }

                    graphics.DrawImage(
                        sourceImage, new System.Drawing.Rectangle(xMargin, yMargin, MaxSize.Width, MaxSize.Height)
                        , new System.Drawing.Rectangle((x - MaxSize.Width) / 2, (y - MaxSize.Height) / 2, MaxSize.Width, MaxSize.Height),
                                GraphicsUnit.Pixel); // 截取图像中间部分绘制
                    graphics.Dispose();
                }
            }
            finally
            {
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
            return image;
        }

        /// <summary>
        /// 文件夹是否存在，不存在则创建该文件夹
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool CheckFolder(string path)
        {
            try
            {
                // Both separators are normalised to backslash, and each leading prefix is then
                // created in turn: "C:/a/b" checks "C:", "C:\a" and "C:\a\b". Empty prefixes from
                // a leading separator are skipped by the length test.
                string[] paths = path.Replace("/", @"\").Split(new char[] { '\\' });
                for (int i = 1; i <= paths.Length; i++)
                {
                    string p = string.Join(Path.DirectorySeparatorChar.ToString(), paths, 0, i);
                    if (p.Length > 0 && !Directory.Exists(p))
                    {
                        Directory.CreateDirectory(p);
                    }
                }
                // The result is the final directory's existence. Any exception, such as an invalid
                // path or denied access, gives false.
                return Directory.Exists(path);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 获取Pc Suite Temp路径
        /// 手机软件安装包存储路径
        /// </summary>
        /// <returns></returns>
        public static string GetPcSuiteTemp()
        {
            // Gives a "Pc Suite\temp" folder under Path.GetTempPath() without creating it.
            return Path.Combine(Path.Combine(Path.GetTempPath(), "Pc Suite"), "temp");
        }

        public static string SearchXmlByKey(string xmlText, string xmlKey)
        {
            string result = "";
            int keyIndex = 0;
            int valueIndex = 0;
            // This is a plain text search, not XML parsing. The first occurrence of xmlKey
            // anywhere is used, and the value is the trimmed text of the next <string> element
            // after it: with key "Name", "<key>Name</key><string> Bob </string>" yields "Bob". Any
            // missing piece gives an empty string.
            keyIndex = xmlText.IndexOf(xmlKey);
            if (keyIndex > 0)
            {
                valueIndex = xmlText.IndexOf("<string>", keyIndex);
                if (valueIndex > keyIndex)
                {
                    valueIndex += "<string>".Length;
                    keyIndex = xmlText.IndexOf("</string>", valueIndex);
                    if (keyIndex > valueIndex)
                    {
                        result = xmlText.Substring(valueIndex, keyIndex - valueIndex);
                    }
                }
            }
            return result.Trim();
        }

        /// <summary>
        /// 时间等待器[堵塞式实时响应等待]
        /// </summary>
        /// <param name="timer">等待时长（Ticks）</param>
        public static void WaitSeconds(double timer)
        {
            // timer is in DateTime ticks of 100 ns, so 10,000,000 waits about one second. The
            // queue is pumped every 50 ms so the window keeps responding, which lets UI events,
            // including re-entrant calls, run during the wait. At least one 50 ms step always
            // passes, even for 0.
            long startTicks;
            startTicks = DateTime.Now.Ticks;
            DateTime dt;
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
                dt = DateTime.Now;
            }
            while (dt.Ticks - startTicks <= timer);
        }

        /// <summary>
        /// 获取带单位的文件大小[字符串]
        /// </summary>
        /// <param name="filesize"></param>
        /// <returns></returns>
        public static string FormatFileSize(long filesize)
        {
            string filesizeText = "";
            // Thresholds are strict, so exactly 1024 prints "1024 Bytes", exactly 1048576 prints
            // "1024.00 KB" and 1536 prints "1.50 KB". The decimal separator follows the current
            // culture.
            if (filesize > 1024 * 1024)
            {
                filesizeText = string.Format("{0:f2}", filesize / 1048576.0) + " MB";
            }
            else if (filesize > 1024)
            {
                filesizeText = string.Format("{0:f2}", filesize / 1024.0) + " KB";
            }
            else
            {
                filesizeText = filesize + " Bytes";
            }
            return filesizeText;
        }

        /// <summary>
        /// 实现 Convert.ChangeType 错误预屏蔽,避免当源类型数值过大
        /// 时会报OverFlow的错误
        /// </summary>
        public static T GetValue<T>(object dbData, T defaultValue)
        {
            T result = defaultValue;
            try
            {
                if (dbData == null || dbData.Equals(DBNull.Value))
                {
                    result = defaultValue;
                }
                else
                {
                    // Any conversion failure, including overflow such as 5000000000L into int or
                    // unparseable text, is swallowed and the default is returned.
                    result = (T)Convert.ChangeType(dbData, typeof(T));
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// 生成一个临时文件名(只有文件名,不含路径)
        /// </summary>
        public static string GetTempFileName()
        {
            // Gives 32 hex digits with no hyphens plus ".tmp". No file is created and no directory
            // is attached.
            return Guid.NewGuid().ToString("N") + ".tmp";
        }

        /// <summary>
        /// 数据库值转换,DBNull 或转换失败时返回默认值
        /// </summary>
        public static T DBConvertTo<T>(object dbData, T defaultValue)
        {
            return GetValue(dbData, defaultValue);
        }

        public static int DBConvertToInt32(object dbData, int defaultValue = 0)
        {
            return GetValue(dbData, defaultValue);
        }

        public static long DBConvertToInt64(object dbData, long defaultValue = 0)
        {
            return GetValue(dbData, defaultValue);
        }

        public static string DBConvertToString(object dbData, string defaultValue)
        {
            return GetValue(dbData, defaultValue);
        }

        /// <summary>
        /// 格式化手机号码(去掉国际区号和拨号前缀)
        /// </summary>
        public static string PhoneNumberFormat(string tel)
        {
            return PhoneNumberFormat(tel, true);
        }
    }
}
