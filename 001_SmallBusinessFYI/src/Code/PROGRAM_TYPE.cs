namespace SmallBusinessFYI.Code
{
    public enum PROGRAM_TYPE
    {
        loans,

        grants,

        /// <summary>
        /// An identifier cannot start with a digit, so ToString gives "_8a".
        /// </summary>
        _8a,

        ALL
    }
}
