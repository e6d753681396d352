using System;
using System.Collections.Generic;
using System.Data;
using AndoridSyncGuide;

namespace PriviZo.SDK.Utility
{
    /// <summary>
    /// 一条参数化的插入语句:只插入数据表中存在的字段。
    /// </summary>
    public class InsertParameter
    {
        private readonly List<string> fields = new List<string>();
        private readonly DateTime? baseTime;

        /// <param name="commaFields">要插入的字段,逗号分隔;数据表中没有的字段被跳过</param>
        /// <param name="table">目标表</param>
        /// <param name="columns">数据表的列</param>
        public InsertParameter(string commaFields, string table, DataColumnCollection columns)
        {
            this.Table = table;
            foreach (string field in commaFields.Split(','))
            {
                if (columns.Contains(field.Trim()))
                    fields.Add(field.Trim());
            }
        }

        /// <param name="baseTime">DateTime 值按相对此时间的秒数写入</param>
        public InsertParameter(string commaFields, string table, DataColumnCollection columns, DateTime baseTime)
            : this(commaFields, table, columns)
        {
            this.baseTime = baseTime;
        }

        public string Table { get; private set; }

        public List<string> Fields
        {
            get { return fields; }
        }

        /// <summary>
        /// The value written for a field of the row.
        /// </summary>
        public object GetValue(DataRow row, string field)
        {
            object value = row[field];
            if (value is DBNull)
                return null;
            if (baseTime.HasValue && value is DateTime)
                return Common.GetPhoneTime((DateTime)value, baseTime.Value);
            return value;
        }
    }
}
