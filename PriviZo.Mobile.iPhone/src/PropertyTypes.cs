namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// ABMultiValue.property 的取值
    /// </summary>
    public enum PropertyTypes
    {
        PhoneNumber = 3,
        Address = 5,
        Date = 12,
        RingTone = 16
    }
}
