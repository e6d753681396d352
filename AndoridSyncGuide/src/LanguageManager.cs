/*
 * Holds one shared dictionary of translated UI strings loaded from a key=value text file, and
 * answers lookups with a fallback text. GetInstance(langFile) builds a new shared instance
 * whenever the file exists, replacing any earlier one. Otherwise it behaves like GetInstance(),
 * which returns the current instance or creates an empty one whose GetString always returns the
 * supplied default. Keys are stored and looked up in lower case, so lookups ignore case.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace AndoridSyncGuide
{
    public class LanguageManager
    {
        /// <summary>
        /// Shared by both GetInstance overloads; it is null until the first call.
        /// </summary>
        private static LanguageManager langManager;
        public static LanguageManager GetInstance(string langFile)
        {
            if (File.Exists(langFile))
            {
                langManager = new LanguageManager(langFile);
            }
            else
            {
                // Falls back to the existing instance, so a missing file keeps the strings loaded
                // earlier.
                GetInstance();
            }
            return langManager;
        }

        public static LanguageManager GetInstance()
        {
            if (langManager == null)
            {
                langManager = new LanguageManager();
            }
            return langManager;
        }

        private Dictionary<string, string> langDic = new Dictionary<string, string>();

        private LanguageManager(string langFile)
        {
            InitLangDic(langFile);
        }

        private LanguageManager() { }

        #region "Private Methods"
        /// <summary>
        /// 初始化语言字典
        /// </summary>
        /// <param name="langFile"></param>
        private void InitLangDic(string langFile)
        {
            langDic.Clear();

            string line = null;
            string key = "";
            string value = "";
            int equalsIndex = 0;
            // Any read error is swallowed, leaving whatever entries were parsed before it.
            try
            {
                if (File.Exists(langFile))
                {
                    // Common.CheckEncoding picks the reader's encoding for this file.
                    using (StreamReader reader = new StreamReader(langFile, Common.CheckEncoding(langFile)))
                    {
                        do
                        {
                            line = reader.ReadLine();
                            if (line != null)
                            {
                                // Tabs are removed everywhere in the line, including inside
                                // values, and the two-character text \r\n becomes a real line
                                // break.
                                line = line.Trim().Replace("\t", "").Replace(@"\r\n", "\r\n");
                                // Ignore comment lines
                                if (line.Length != 0 && line.Substring(0, 1) != "'" && line.Substring(0, 1) != ";" && line.Substring(0, 1) != "/")
                                {
                                    // Work out if it contains a valid definition
                                    equalsIndex = line.IndexOf("=");
                                    // Requires nonempty text before the first '=', so "=x" and
                                    // lines without '=' are skipped, while later '=' signs stay in
                                    // the value; "Main.Title = A=B" gives key "main.title" and
                                    // value "A=B".
                                    if (equalsIndex > 0)
                                    {
                                        key = line.Substring(0, equalsIndex).ToLower().Trim();
                                        value = line.Substring(equalsIndex + 1).Trim();
                                        // The first definition of a key wins; later duplicates are
                                        // dropped.
                                        if (!langDic.ContainsKey(key))
                                        {
                                            langDic.Add(key, value);
                                        }
                                    }
                                }
                            }
                        }
                        while (line != null);
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        public bool ContainsKey(string sKey)
        {
            bool ret = false;
            // Null or empty keys report false instead of throwing.
            if (!string.IsNullOrEmpty(sKey))
            {
                ret = langDic.ContainsKey(sKey.ToLower());
            }
            return ret;
        }

        /// <summary>
        /// 获取指定Key的字符串
        /// </summary>
        /// <param name="sKey"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string GetString(string sKey, string defaultValue)
        {
            // Null, empty and unknown keys all fall through to defaultValue.
            if (ContainsKey(sKey))
            {
                return langDic[sKey.ToLower()];
            }
            return defaultValue;
        }
    }
}
