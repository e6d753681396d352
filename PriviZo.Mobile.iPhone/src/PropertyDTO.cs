namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 联系人的一个多值属性(ABMultiValue 的一行)
    /// </summary>
    public class PropertyDTO
    {
        public int UID { get; set; }
        public PropertyTypes Property { get; set; }
        /// <summary>
        /// ABMultiValueLabel 的 ROWID
        /// </summary>
        public int Label { get; set; }
        /// <summary>
        /// 标签文本,如 _$!&lt;Mobile&gt;!$_
        /// </summary>
        public string LabelKey { get; set; }
        public int Identifier { get; set; }
        /// <summary>
        /// 文本、日期(DateTime)或地址(AddressDTO)
        /// </summary>
        public object Value { get; set; }
    }
}
