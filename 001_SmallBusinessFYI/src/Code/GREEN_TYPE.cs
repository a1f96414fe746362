namespace SmallBusinessFYI.Code
{
    public enum GREEN_TYPE
    {
        /// <summary>
        /// Lowercase names are returned unchanged by ToString; ALL is 7.
        /// </summary>
        presolicitation,
        grants,
        patent,
        randd,
        challenges,
        fedregdata,
        green_sbir_topics,
        ALL
    }
}
