namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 联系人头像的一种尺寸
    /// </summary>
    public class PhotoDTO
    {
        public PhotoFormats Format { get; set; }
        /// <summary>
        /// 图片文件的字节
        /// </summary>
        public byte[] Data { get; set; }
    }
}
