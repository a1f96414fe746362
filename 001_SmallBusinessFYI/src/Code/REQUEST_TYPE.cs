/*
 * Enumerates four request kinds; Program is zero, so unset values read as Program.
 */
namespace SmallBusinessFYI.Code
{
    public enum REQUEST_TYPE
    {
        Program,
        Opportunity,
        Award,
        Solicitation
    }
}
