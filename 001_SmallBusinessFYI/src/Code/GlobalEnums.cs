/*
 * Option enums for the search requests. ProgramFinder writes several of these member names
 * straight into request URLs through ToString, so renaming a member changes what is sent to the
 * server.
 */
namespace SmallBusinessFYI.Code
{
    public enum OFFICE_TYPE
    {
        eBusiness,
        huba,
        regionaloffices,
        resourcepartners,
        sbdc

    }

    public enum PROGRAM_TYPE
    {
        ALL,
        cat,
        discount,
        grant,
        insurance,
        tax
    }

    public enum GREEN_TYPE
    {
        ALL,
        BUSINESS_TOOLS,
        CONTRACTS_PROCUREMENT,
        EMERGENCY_ASSISTANCE,
        FINANCING,
        GOVERNMENT_CONTRACTING_GUIDES,
        GOVERNMENT_CONTRACTING_PROGRAMS,
        GOVERNMENT_RFPS,
        GSA_SCHEDULE,
        HOW_TO_FIND_GOVERNMENT_CONTRACTS,
        IDEAS_INSPIRATION,
        INTERNATIONAL_TRADE,
        MEET_SMALL_BUSINESS_NEEDS,
        OTHER_MARKETS,
        PROPOSALS_QUOTES,
        SYIR,
    }

    public enum AGENCY_FULL
    {
        DOC,
        DOD,
        DOE,
        HHS,
        NASA,
        NSF,
        ALL,
    }

    /// <summary>
    /// Any value other than general_purpose goes into the loans path by its name. general_purpose
    /// instead selects the federal list.
    /// </summary>
    public enum SPECIALTY_TYPE
    {
        general_purpose,
        capital_financing,
        equipment_financing,
        equity_financing,
        loans,
        other_specialty_financing,
        venture_capital_financing,
        working_capital_financing
    }
    /// <summary>
    /// Underscores become spaces when this is written into the URL. Other selects the state's
    /// licence and permit list instead of a category.
    /// </summary>
    public enum BUSINESS_TYPE 
    {
        General,
        Office_Workspace,
        Other,
        Sales_purchases,
        Taxes
    }

    /// <summary>
    /// ALL leaves the agency parameter out of the query. Any other member is sent by its name as
    /// written.
    /// </summary>
    public enum AGENCY
    {
        DOD,
        HHS,
        NASA,
        NSF,
        DOE,
        USDA,
        EPA,
        DOC,
        ED,
        DOT,
        DHS,
        ALL,
    }

    public enum INDUSTRY_TYPE
    {
        ALL,
        AGR,
        NPP,
        MBT,
        GRM,
        INF,
    }
}
