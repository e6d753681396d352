/*
 * Declares the get-and-set contract for one address record: integer UID, NdProperty and Label
 * values plus text fields for label, street, region, postcode, city, country and detail.
 */
namespace SymbianDevice
{
    #region AddressDTO
    public interface AddressDTO
    {
        int UID { get; set; }
        int NdProperty { get; set; }
        int Label { get; set; }
        string LabelText { get; set; }
        string Street { get; set; }
        string State { get; set; }
        string Zip { get; set; }
        string City { get; set; }
        string CountryCode { get; set; }
        string Country { get; set; }
        string Detail { get; set; }
    }
    #endregion
}
