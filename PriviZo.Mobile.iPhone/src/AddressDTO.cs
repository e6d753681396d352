namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 联系人地址
    /// </summary>
    public class AddressDTO
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string CountryCode { get; set; }
        public string Country { get; set; }
    }
}
