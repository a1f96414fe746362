/*
 * Holds one award record that ProcessAwards fills from feed XML and maps it onto the ISBAItem
 * members: Title from title, Url from link, Description from company.
 */
namespace GalleTo.Code
{
    public class Award : ISBAItem
    {
        public string title { get; set; }
        public string link { get; set; }
        public string _abstract { get; set; }
        public string agency { get; set; }
        public string program { get; set; }
        public string phase { get; set; }
        public string year { get; set; }
        public string company { get; set; }
        public string ri { get; set; }

        public override string Title
        {
            get { return title; }
        }

        public override string Url
        {
            get { return link; }
        }

        public override string Description
        {
            // The company name is shown here, not the abstract.
            get { return company; }
        }
    }

}
