namespace SmallBusinessFYI.Code
{
    /// <summary>
    /// Ten industries take values 0 to 9, and ALL is 10.
    /// </summary>
    public enum INDUSTRY_TYPE
    {
        agriculture,

        child_care,

        disabled,

        disaster_recovery,

        export,

        environment,

        health_care,

        technology,

        tourism,

        miscellaneous,

        ALL
    }
}
