using System;
using System.Collections.Generic;
using System.Linq;

namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 通讯录联系人
    /// </summary>
    public class ContactPerson
    {
        public ContactPerson()
        {
            PropertyList = new List<PropertyDTO>();
        }

        public int ID { get; set; }
        /// <summary>
        /// 所属分组名称(多个分组以逗号分隔)
        /// </summary>
        public string GroupName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string FirstPhonetic { get; set; }
        public string MiddlePhonetic { get; set; }
        public string LastPhonetic { get; set; }
        public string Organization { get; set; }
        public string Department { get; set; }
        public string Note { get; set; }
        public string JobTitle { get; set; }
        public string NickName { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public int Kind { get; set; }
        /// <summary>
        /// 没有姓名时显示的名称
        /// </summary>
        public string CompositeNameFallback { get; set; }
        public DateTime? Birthday { get; set; }
        public DateTime? CreationTime { get; set; }
        public DateTime? LastModificationTime { get; set; }
        /// <summary>
        /// 中图
        /// </summary>
        public PhotoDTO Photo { get; set; }
        /// <summary>
        /// 原图
        /// </summary>
        public PhotoDTO Photo_Src { get; set; }
        /// <summary>
        /// 缩略图
        /// </summary>
        public PhotoDTO Photo_Thumbnail { get; set; }
        /// <summary>
        /// 电话、邮件、地址等多值属性
        /// </summary>
        public List<PropertyDTO> PropertyList { get; set; }

        /// <summary>
        /// 没有名、中间名和姓
        /// </summary>
        public bool IsNoname()
        {
            return string.IsNullOrEmpty(FirstName) && string.IsNullOrEmpty(MiddleName) && string.IsNullOrEmpty(LastName);
        }

        /// <summary>
        /// 没有姓名时以公司名或第一个文本属性(电话、邮件)作为显示名称
        /// </summary>
        public void MakeCompositeNameFallback()
        {
            if (!IsNoname())
                return;
            CompositeNameFallback = Organization;
            foreach (PropertyDTO p in PropertyList)
            {
                if (!string.IsNullOrEmpty(CompositeNameFallback))
                    break;
                if (p.Value is string)
                    CompositeNameFallback = (string)p.Value;
            }
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public override string ToString()
        {
            if (IsNoname())
                return CompositeNameFallback ?? string.Empty;
            return string.Join(" ", new[] { FirstName, MiddleName, LastName }.Where(part => !string.IsNullOrEmpty(part)));
        }
    }
}
