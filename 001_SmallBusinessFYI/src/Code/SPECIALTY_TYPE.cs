namespace SmallBusinessFYI.Code
{
    /// <summary>
    /// general_purpose is 0, the default value; disaster is 10.
    /// </summary>
    public enum SPECIALTY_TYPE
    {
        general_purpose,
        development,
        exporting,
        contractor,
        green,
        military,
        minority,
        woman,
        disabled,
        rural,
        disaster
    }
}
