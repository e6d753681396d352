/*
 * Reads the local machine hive without writing: one method tests whether a node has a named child
 * key, one lists a node's child keys and one fetches a single value. Each opens the node read-only
 * and closes it before returning a result.
 */
using System;
using Microsoft.Win32;

namespace DriverDetchor
{
    public class RegistryHelper
    {
        /// <summary>
        /// 查询注册表验证是否存在某个key
        /// </summary>
        /// <param name="nodeName">查询的节点名称</param>
        /// <param name="name">键名</param>
        /// <returns></returns>
        public static bool IsRegeditExist(string nodeName, string name)
        {
            bool _exist = false;
            string[] subkeyNames;//取得该项下所有子项的名称的序列，并传递给预定的数组
            RegistryKey hklm = Registry.LocalMachine;
            RegistryKey key = hklm.OpenSubKey(nodeName,false);
            // A missing node counts as no match; unlike the two methods below, exceptions from
            // opening the key are not caught here.
            if (key == null) return _exist;
            subkeyNames = key.GetSubKeyNames();//取得该项下所有子项的名称的序列，并传递给预定的数组
            key.Close();
            foreach (string keyName in subkeyNames)//遍历整个数组
            {
                // Matching ignores case, so "wceusbsh" and "WCEUSBSH" name the same key.
                if (keyName.ToUpper() == name.ToUpper())//判断子项的名称
                {
                    _exist = true;
                    break;
                }
            }

            return _exist;
        }

        /// <summary>
        /// 查询注册表指定节点下的子节点
        /// </summary>
        /// <param name="nodeName">指定节点</param>
        /// <returns></returns>
        public static string[] GetSubNodes(string nodeName)
        {
            // Returns null both when the node is missing and when any exception occurs, so callers
            // cannot tell the two apart.
            try
            {
                RegistryKey hklm = Registry.LocalMachine;
                RegistryKey key = hklm.OpenSubKey(nodeName, false);
                if (key == null)
                    return null;

                string[] subNodes = key.GetSubKeyNames();
                key.Close();
                return subNodes;
            }
            catch
            {
                return null; 
            }
        }

        /// <summary>
        /// 查询注册表，根据节点名字和键名
        /// </summary>
        /// <param name="nodeName">节点名字</param>
        /// <param name="keyName">指定的节点名称</param>
        /// <returns></returns>
        public static object GetKeyValue(string nodeName, string keyName)
        {
            try
            {
                RegistryKey hklm = Registry.LocalMachine;
                RegistryKey key = hklm.OpenSubKey(nodeName, false);
                if (key == null)
                    return null;

                // GetValue returns null for an absent value name, so null from this method means a
                // missing node, a missing value or an exception.
                object keyValueObj = key.GetValue(keyName);
                key.Close();
                return keyValueObj;
            }
            catch
            {
                return null;
            }
        }
    }
}
