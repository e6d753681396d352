using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace PriviZo.SDK.Utility
{
    /// <summary>
    /// 在内存数据表与 SQLite 表之间搬运数据的帮助类。
    /// </summary>
    public static class SQLiteOperator
    {
        /// <summary>
        /// 字段不存在时加上该字段,所有行填默认值
        /// </summary>
        public static void CheckField(object defaultValue, DataTable table, string column, Type type)
        {
            if (!table.Columns.Contains(column))
            {
                table.Columns.Add(column, type);
                foreach (DataRow row in table.Rows)
                    row[column] = Convert.ChangeType(defaultValue, type);
            }
        }

        /// <summary>
        /// 字段不存在时加上该字段,各行依次填 seed, seed+1, ...
        /// </summary>
        public static void CheckField(DataTable table, string column, Type type, object seed)
        {
            if (!table.Columns.Contains(column))
            {
                table.Columns.Add(column, type);
                long value = Convert.ToInt64(seed);
                foreach (DataRow row in table.Rows)
                    row[column] = Convert.ChangeType(value++, type);
            }
        }

        /// <summary>
        /// 字段不存在时加上该字段,值取自 sourceColumn
        /// </summary>
        public static void CheckField(DataTable table, string column, string sourceColumn, Type type)
        {
            if (!table.Columns.Contains(column))
            {
                table.Columns.Add(column, type);
                foreach (DataRow row in table.Rows)
                {
                    if (!(row[sourceColumn] is DBNull))
                        row[column] = Convert.ChangeType(row[sourceColumn], type);
                }
            }
        }

        /// <summary>
        /// 把 byte[] 字段改为文本字段(encoding 为 null 时用 UTF-8)
        /// </summary>
        public static void ChangeFieldTypeBytesToString(Encoding encoding, DataTable table, string column)
        {
            Encoding enc = encoding ?? Encoding.UTF8;
            ChangeFieldType(table, column, typeof(byte[]), typeof(string), value => enc.GetString((byte[])value));
        }

        /// <summary>
        /// 把文本字段改为 byte[] 字段(encoding 为 null 时用 UTF-8)
        /// </summary>
        public static void ChangeFieldTypeStringToBytes(Encoding encoding, DataTable table, string column)
        {
            Encoding enc = encoding ?? Encoding.UTF8;
            ChangeFieldType(table, column, typeof(string), typeof(byte[]), value => enc.GetBytes((string)value));
        }

        private static void ChangeFieldType(DataTable table, string column, Type from, Type to, Func<object, object> convert)
        {
            if (!table.Columns.Contains(column) || table.Columns[column].DataType != from)
                return;
            DataColumn old = table.Columns[column];
            DataColumn changed = table.Columns.Add(column + "_changed", to);
            foreach (DataRow row in table.Rows)
            {
                if (!(row[old] is DBNull))
                    row[changed] = convert(row[old]);
            }
            int ordinal = old.Ordinal;
            table.Columns.Remove(old);
            changed.ColumnName = column;
            changed.SetOrdinal(ordinal);
        }

        /// <summary>
        /// 按插入参数插入一行,返回影响的行数,出错(如主键冲突)时返回 0
        /// </summary>
        public static int InsertExecuteNonQuery(InsertParameter param, DataColumnCollection columns, DataRow row, SQLiteConnection conn)
        {
            if (param.Fields.Count == 0)
                return 0;
            List<string> names = new List<string>();
            List<SQLiteParameter> values = new List<SQLiteParameter>();
            foreach (string field in param.Fields)
            {
                names.Add("@p" + names.Count);
                values.Add(new SQLiteParameter(names[names.Count - 1], param.GetValue(row, field)));
            }
            string sql = string.Format("Insert Into {0}({1}) Values({2})", param.Table, string.Join(",", param.Fields.ToArray()), string.Join(",", names.ToArray()));
            string err = string.Empty;
            return Math.Max(0, SQLiteClass.ExecuteNoneQuery(sql, conn, values.ToArray(), null, ref err));
        }

        /// <summary>
        /// 同一行依次插入到每个插入参数的表中,返回影响的总行数
        /// </summary>
        public static int InsertExecuteNonQuery(List<InsertParameter> paramList, DataColumnCollection columns, DataRow row, SQLiteConnection conn)
        {
            int count = 0;
            foreach (InsertParameter param in paramList)
                count += InsertExecuteNonQuery(param, columns, row, conn);
            return count;
        }
    }
}
