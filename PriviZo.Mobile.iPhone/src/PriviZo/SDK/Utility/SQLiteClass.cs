using System;
using System.Data;
using System.Data.SQLite;

namespace PriviZo.SDK.Utility
{
    /// <summary>
    /// SQLite 执行帮助类。出错时不抛出异常,错误信息写入 err。
    /// </summary>
    public static class SQLiteClass
    {
        /// <summary>
        /// 创建并打开一个连接
        /// </summary>
        public static SQLiteConnection GetSQLiteConnection(string connStr)
        {
            SQLiteConnection conn = new SQLiteConnection(connStr);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 单引号转义,null 返回空串
        /// </summary>
        public static string ReplaceSQL(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs every statement of sql and returns the rows of the first one that yields rows
        /// (an empty table when none does), or null with err set on error.
        /// </summary>
        public static DataTable ExecuteSQL(string sql, SQLiteConnection conn, ref string err)
        {
            try
            {
                DataSet ds = new DataSet();
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(new SQLiteCommand(sql, conn)))
                {
                    adapter.Fill(ds);
                }
                return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
            }
            catch (Exception e)
            {
                err = e.Message;
                return null;
            }
        }

        public static IDataReader ExecuteReader(string sql, SQLiteConnection conn, ref string err)
        {
            try
            {
                return new SQLiteCommand(sql, conn).ExecuteReader();
            }
            catch (Exception e)
            {
                err = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the rows affected, or -1 with err set on error.
        /// </summary>
        public static int ExecuteNoneQuery(string sql, SQLiteConnection conn, SQLiteParameter[] parameters, SQLiteTransaction tran, ref string err)
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn, tran))
                {
                    if (parameters != null)
                        cmd.Parameters.AddRange(parameters);
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                err = e.Message;
                return -1;
            }
        }

        public static int ExecuteNoneQuery(string sql, SQLiteConnection conn)
        {
            string err = string.Empty;
            return ExecuteNoneQuery(sql, conn, null, null, ref err);
        }
    }
}
