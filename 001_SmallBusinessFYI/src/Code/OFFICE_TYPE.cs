namespace SmallBusinessFYI.Code
{
    /// <summary>
    /// There is no ALL member; values run 0 to 3.
    /// </summary>
    public enum OFFICE_TYPE
    {
        evlevia_resource_partner_offices,
        regionaloffices,
        disasterfieldoffices,
        districtoffices,

    }
}
