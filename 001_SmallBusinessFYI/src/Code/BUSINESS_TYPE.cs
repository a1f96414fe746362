namespace SmallBusinessFYI.Code
{
    /// <summary>
    /// Values run 0 to 11, and the first member is the default.
    /// </summary>
    public enum BUSINESS_TYPE
    {
        General_Business_Licenses,
        Auto_Dealership,
        Barber_Shop,
        Beauty_Salon,
        Child_Care_Services,
        Construction_Contractor,
        Debt_Collection_Agency,
        Electrician,
        Massage_Therapist,
        Plumber,
        Restaurant,
        Other
    }
}
