using System.Data.SQLite;
using System.Drawing.Imaging;
using System.IO;

namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 通讯录头像库(地址簿的图片数据库):每个联系人每种尺寸一张图片。
    /// 传入的连接为 null 时使用本对象自己的连接。
    /// </summary>
    public sealed class AddressBookImageDB
    {
        private readonly SQLiteConnection imageConn;

        public AddressBookImageDB(SQLiteConnection imageConn)
        {
            this.imageConn = imageConn;
            if (imageConn != null)
                Execute("CREATE TABLE IF NOT EXISTS ABImage (record_id INTEGER, format INTEGER, data BLOB, UNIQUE(record_id, format))", null, 0, 0, null);
        }

        /// <summary>
        /// 取出联系人某一尺寸的头像,没有时返回 null
        /// </summary>
        public PhotoDTO GetPhoto(int personId, PhotoFormats format, SQLiteConnection imgConn)
        {
            using (SQLiteCommand cmd = Command("SELECT data FROM ABImage WHERE record_id = @id AND format = @format", imgConn, personId, (int)format, null))
            {
                byte[] data = cmd.ExecuteScalar() as byte[];
                return data == null ? null : new PhotoDTO { Format = format, Data = data };
            }
        }

        /// <summary>
        /// 删除联系人的全部头像
        /// </summary>
        public void DeletePhoto(int personId, SQLiteConnection imgConn)
        {
            Execute("DELETE FROM ABImage WHERE record_id = @id", imgConn, personId, 0, null);
        }

        /// <summary>
        /// 写入(或替换)联系人 photo.Format 尺寸的头像
        /// </summary>
        public void UpdatePhoto(int personId, PhotoDTO photo, SQLiteConnection imgConn)
        {
            Execute("INSERT OR REPLACE INTO ABImage (record_id, format, data) VALUES (@id, @format, @data)", imgConn, personId, (int)photo.Format, photo.Data);
        }

        /// <summary>
        /// 把图片转换为 imageFormat 格式后写入
        /// </summary>
        public void UpdatePhoto(int personId, PhotoDTO photo, SQLiteConnection imgConn, ImageFormat imageFormat)
        {
            using (MemoryStream source = new MemoryStream(photo.Data))
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(source))
            using (MemoryStream converted = new MemoryStream())
            {
                image.Save(converted, imageFormat);
                UpdatePhoto(personId, new PhotoDTO { Format = photo.Format, Data = converted.ToArray() }, imgConn);
            }
        }

        private void Execute(string sql, SQLiteConnection conn, int personId, int format, byte[] data)
        {
            using (SQLiteCommand cmd = Command(sql, conn, personId, format, data))
            {
                cmd.ExecuteNonQuery();
            }
        }

        private SQLiteCommand Command(string sql, SQLiteConnection conn, int personId, int format, byte[] data)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, conn ?? imageConn);
            cmd.Parameters.AddWithValue("@id", personId);
            cmd.Parameters.AddWithValue("@format", format);
            cmd.Parameters.AddWithValue("@data", data);
            return cmd;
        }
    }
}
