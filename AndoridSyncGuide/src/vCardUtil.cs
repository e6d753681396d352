/*
 * Folds long text for vCard output into lines of about 76 characters, breaking at the last space
 * or tab where possible.
 */
using System.Text;

namespace AndoridSyncGuide
{
    /// <summary>
    /// vCard辅助类
    /// </summary>
    class vCardUtil
    {
        /// <summary>
        /// 当数据超过76个字符的时候要进行格式化
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string FoldData(string data)
        {
            // Text of 76 characters or fewer is returned unchanged.
            if (data.Length > 76)
            {
                int lineBegin = 0, lastSpace = -1;
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < data.Length; i++)
                {
                    char ch = data[i];
                    if (ch == ' ' || ch == '\t')
                    {
                        lastSpace = i;
                    }
                    // At the last character the rest is appended whole, and this is checked before
                    // the length test.
                    if (i == data.Length - 1)
                    {
                        sb.Append(data.Substring(lineBegin));
                    }
                    else if (i - lineBegin >= 76)
                    {
                        if (lastSpace == -1)
                        {
                            lastSpace = i;
                        }
                        // Each break inserts CRLF plus a tab, and the space or tab at the break
                        // starts the next segment; with no whitespace, the first segment is cut at
                        // exactly 76 characters.
                        sb.Append(data.Substring(lineBegin, lastSpace - lineBegin) + "\r\n\t");
                        i = lastSpace;
                        lastSpace = -1;
                        lineBegin = i;
                    }
                }
                return sb.ToString();
            }
            return data;
        }
    }
}
