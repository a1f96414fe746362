namespace SmallBusinessFYI.Code
{
    /// <summary>
    /// Members carry implicit values from 0 in listed order, so inserting or reordering an agency
    /// renumbers every later member, including ALL.
    /// </summary>
    public enum AGENCY_FULL
    {
        Agency_for_International_Development,
        Architect_of_the_Capitol,
        Broadcasting_Board_of_Governors,
        Defense_Contract_Management_Agency,
        Defense_Information_Systems_Agency,
        Defense_Logistics_Agency,
        Department_of_Agriculture,
        Department_of_Commerce,
        Department_of_Education,
        Department_of_Energy,
        Department_of_Health_and_Human_Services,
        Department_of_Homeland_Security,
        Department_of_Housing_and_Urban_Development,
        Department_of_Justice,
        Department_of_Labor,
        Department_of_the_Air_Force,
        Department_of_the_Army,
        Department_of_the_Interior,
        Department_of_the_Navy,
        Department_of_the_Treasury,
        Department_of_Transportation,
        Department_of_Veterans_Affairs,
        Environmental_Protection_Agency,
        Federal_Communications_Commission,
        Federal_Energy_Regulatory_Commission,
        Federal_Housing_Finance_Agency,
        Federal_Retirement_Thrift_Investment_Board,
        General_Services_Administration,
        Government_Printing_Office,
        International_Boundary_and_Water_Commission,
        Library_of_Congress,
        National_Aeronautics_and_Space_Administration,
        National_Science_Foundation,
        Nuclear_Regulatory_Commission,
        Office_of_Personnel_Management,
        Office_of_the_Director_of_National_Intelligence,
        Other_Defense_Agencies,
        Peace_Corps,
        Pension_Benefit_Guaranty_Corporation,
        Securities_and_Exchange_Commission,
        Social_Security_Administration,
        /// <summary>
        /// The name is used exactly as written; ToString returns it with all its underscores.
        /// </summary>
        U__S___Department_of_State,
        United_States_Postal_Service,
        United_States_Senate,
        United_States_Trade_and_Development_Agency,
        Washington_Metropolitan_Area_Transit_Authority,
        /// <summary>
        /// ALL is last, with value 46; any agency added above it raises that.
        /// </summary>
        ALL
    }
}
