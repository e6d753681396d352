namespace SymbianDevice
{
    /// <summary>
    /// 本地临时文件. The request keeps its local name on the phone, so it must be Request.nd.
    /// </summary>
    static class CommonPath
    {
        public static readonly string STR_LOCAL_REQUEST_PATH = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Request.nd");
        public static readonly string STR_LOCAL_RESPONSE_TEMPLATE = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Response.nd");
    }
}
