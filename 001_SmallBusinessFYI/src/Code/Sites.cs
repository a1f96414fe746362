using GalleTo.Code;

namespace SmallBusinessFYI.Code
{
    /// <summary>
    /// A licence or permit site of a state. Only title, url and description are exposed through
    /// the overrides.
    /// </summary>
    public class LicenseSite : ISBAItem
    {
        public string title { get; set; }
        public string description { get; set; }
        public string county { get; set; }
        public string category { get; set; }
        public string state { get; set; }
        public string section { get; set; }
        public string resource_group_description { get; set; }
        public string business_type { get; set; }
        public string url { get; set; }

        public override string Title
        {
            get { return title; }
        }

        public override string Url
        {
            get { return url; }
        }

        public override string Description
        {
            get { return description; }
        }
    }

    /// <summary>
    /// A recommended web resource, found by keywords, category or master term.
    /// </summary>
    public class RecommendedSite : ISBAItem
    {
        public string title { get; set; }
        public string description { get; set; }
        public string keywords { get; set; }
        public string category { get; set; }
        public string masterterm { get; set; }
        public string url { get; set; }

        public override string Title
        {
            get { return title; }
        }

        public override string Url
        {
            get { return url; }
        }

        public override string Description
        {
            get { return description; }
        }
    }

    /// <summary>
    /// A city or county government site. The county name is the title and the site's own name
    /// the description.
    /// </summary>
    public class GovernmentSite : ISBAItem
    {
        public string CountyName { get; set; }
        public string FullCountyName { get; set; }
        public string ItemName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string State { get; set; }
        public string url { get; set; }

        public override string Title
        {
            get { return CountyName; }
        }

        public override string Url
        {
            get { return url; }
        }

        public override string Description
        {
            get { return ItemName; }
        }
    }
}
