/*
 * Enumerates three qualification categories; woman_owned is zero, so unset values read as
 * woman_owned.
 */
namespace SmallBusinessFYI.Code
{
    public enum QUALIFICATION_TYPE
    {
        woman_owned,
        minority,
        veteran
    }
}
