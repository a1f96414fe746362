using GalleTo.Code;

namespace SmallBusinessFYI.Code
{
    /// <summary>
    /// One record of the loans and grants feed. agency, govtype, state and loantype are filled
    /// from the feed but are not exposed through Title, Url or Description.
    /// </summary>
    public class GrantLoan : ISBAItem
    {
        public string title { get; set; }
        public string description { get; set; }
        public string agency { get; set; }
        public string govtype { get; set; }
        public string state { get; set; }
        public string loantype { get; set; }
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
}
