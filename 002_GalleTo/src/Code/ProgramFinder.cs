/*
 * Searches several web XML feeds by keyword or office type and turns the replies into result
 * objects delivered through events. Each Get method builds a request address and hands GetResults
 * the matching parser. GetResults starts an asynchronous WebClient download, and on completion the
 * parser maps each matching element to an object and raises the item, office or error event.
 * Handlers are read only when a download finishes, so they must be attached by then; with none
 * attached, results and errors are dropped. All keyword searches share one item event, and nothing
 * in a raised list marks which search produced it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Xml.Linq;

namespace GalleTo.Code
{
    public class ProgramFinder
    {
        /// <summary>
        /// Callback shapes for the office list, the shared item list and an error message.
        /// </summary>
        public delegate void OfficeRequestComplete(List<DistrictOffice> response);
        public delegate void RequestComplete(List<ISBAItem> response);
        public delegate void ErrorComplete(string response);

        /// <summary>
        /// Performs search on 
        /// Programs - http://green.evlevia.gov/ek/api/{0}/xml
        /// Opportunities - http://green.evlevia.gov/api/sb_search.xml?keyword={0}
        /// Solicitations - http://www.sbir.gov/api/solicitations.xml?keyword={0}
        /// Greens - http://green.evlevia.gov/api/green_search.xml?keyword={0}
        /// Awards - http://www.sbir.gov/api/awards.xml?keyword={0}
        /// </summary>
        public void GetPrograms(string keyword)
        {
            // A null keyword becomes empty because Uri.EscapeDataString throws on null. Escaping
            // stops spaces or slashes from breaking the path, so "solar panels" is sent as
            // solar%20panels. The keyword also rides along as download state, though no parser
            // reads it.
            GetResults(string.Format("http://green.evlevia.gov/ek/api/{0}/xml", Uri.EscapeDataString(keyword ?? string.Empty)), keyword, ProcessPrograms);
        }

        public void GetOpportunities(string keyword)
        {
            // Same pattern as GetPrograms, except the escaped keyword goes in the query string
            // instead of the path.
            GetResults(string.Format("http://green.evlevia.gov/api/sb_search.xml?keyword={0}", Uri.EscapeDataString(keyword ?? string.Empty)), keyword, ProcessOpportunities);
        }

        public void GetSolicitations(string keyword)
        {
            GetResults(string.Format("http://www.sbir.gov/api/solicitations.xml?keyword={0}", Uri.EscapeDataString(keyword ?? string.Empty)), keyword, ProcessSolicitations);
        }

        public void GetGreen(string keyword)
        {
            GetResults(string.Format("http://green.evlevia.gov/api/green_search.xml?keyword={0}", Uri.EscapeDataString(keyword ?? string.Empty)), keyword, ProcessGreen);
        }

        public void GetAwards(string keyword)
        {
            GetResults(string.Format("http://www.sbir.gov/api/awards.xml?keyword={0}", Uri.EscapeDataString(keyword ?? string.Empty)), keyword, ProcessAwards);
        }

        /// <summary>
        /// The enum member name becomes the type value verbatim, e.g. districtoffices. The zip is
        /// appended unescaped and only when non-empty, and the enum value is passed as state.
        /// </summary>
        public void GetOffices(OFFICE_TYPE type, string zip = null)
        {
            if (string.IsNullOrEmpty(zip))
            {
                GetResults(String.Format("http://green.evlevia.gov/api/office_search.xml?type={0}", type.ToString()), type, ProcessOffices);
            }            
            else
            {
                GetResults(String.Format("http://green.evlevia.gov/api/office_search.xml?type={0}&zip={1}", type.ToString(), zip), type, ProcessOffices);               
            }            
        }

        /// <summary>
        /// Creates a new WebClient per request and attaches the handler before starting, so
        /// completion cannot fire unobserved; state comes back to the handler as e.UserState. Only
        /// failures during setup, such as a UriFormatException from a malformed address, are caught
        /// here and reported synchronously. Network failures appear later, when the parser reads
        /// e.Result.
        /// </summary>
        public void GetResults(string requestUrl, object state, DownloadStringCompletedEventHandler handler)
        {
            try
            {
                Uri uri = new Uri(requestUrl);
                var wc = new WebClient();
                wc.DownloadStringCompleted += handler;
                wc.DownloadStringAsync(uri, state);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Parses the office feed into DistrictOffice objects. Every listed child element is
        /// required: Element returns null for a missing one, so .Value throws and the whole reply
        /// becomes a single error, not a partial list.
        /// </summary>
        private void ProcessOffices(object sender, DownloadStringCompletedEventArgs e)
        {
            List<DistrictOffice> offices = new List<DistrictOffice>();
            try
            {
                // Reading e.Result rethrows a failed download's error, which the catch below turns
                // into an error event.
                XDocument xDoc = XDocument.Parse(e.Result);

                foreach (XElement xel in xDoc.Descendants("item"))
                {
                    // Coordinates are parsed with invariant culture, so '.' decimals read
                    // correctly under any device locale. Text that is not a number throws and
                    // fails the whole reply.
                    DistrictOffice office = new DistrictOffice()
                    {
                        field_city_value = xel.Element("field_city_value").Value,
                        field_country_value = xel.Element("field_country_value").Value,
                        field_latitude_value = Double.Parse(xel.Element("field_latitude_value").Value, CultureInfo.InvariantCulture),
                        field_longitude_value = Double.Parse(xel.Element("field_longitude_value").Value, CultureInfo.InvariantCulture),
                        field_name_value = xel.Element("field_name_value").Value,
                        field_postal_code_value = xel.Element("field_postal_code_value").Value,
                        field_province_value = xel.Element("field_province_value").Value,
                        field_street_value = xel.Element("field_street_value").Value,
                        field_street2_value = xel.Element("field_street2_value").Value,
                        title = xel.Element("title").Value
                    };

                    offices.Add(office);

                    // The limit is checked after adding, so at most 21 offices are returned:
                    // adding the 21st makes Count 21, which exceeds 20 and breaks.
                    if (offices.Count > 20)
                    {
                        break;
                    }
                }
                // An empty list is still raised when the reply has no item elements.
                RaiseOfficeResponse(offices);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Maps each item element to an Award, reading the abstract element into _abstract. As in
        /// ProcessOffices, a missing child element fails the whole reply.
        /// </summary>
        private void ProcessAwards(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> response = new List<ISBAItem>();
            try
            {
                XDocument xDoc = XDocument.Parse(e.Result);
                foreach (XElement x in xDoc.Descendants("item"))
                {
                    Award result = new Award()
                {
                    _abstract = x.Element("abstract").Value,
                    agency = x.Element("agency").Value,
                    company = x.Element("company").Value,
                    link = x.Element("link").Value,
                    phase = x.Element("phase").Value,
                    program = x.Element("program").Value,
                    ri = x.Element("ri").Value,
                    title = x.Element("title").Value,
                    year = x.Element("year").Value
                };
                    response.Add(result);
                }
                // Raised through the item event shared by all keyword searches.
                RaiseItemResponse(response);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Maps item elements to Solicitation objects. close_date is not read from the feed, so it
        /// stays null on every result.
        /// </summary>
        private void ProcessSolicitations(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> response = new List<ISBAItem>();
            try
            {
                XDocument xDoc = XDocument.Parse(e.Result);
                foreach (XElement x in xDoc.Descendants("item"))
                {
                    Solicitation result = new Solicitation()
                    {
                        agency = x.Element("agency").Value,
                        link = x.Element("link").Value,
                        title = x.Element("title").Value,
                        description = x.Element("description").Value,
                        status = x.Element("status").Value
                    };
                    response.Add(result);
                }
                RaiseItemResponse(response);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Maps item elements to Opportunity objects; title and url are required, but the closing
        /// data is optional.
        /// </summary>
        private void ProcessOpportunities(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> response = new List<ISBAItem>();
            try
            {
                XDocument xDoc = XDocument.Parse(e.Result);
                foreach (XElement x in xDoc.Descendants("item"))
                {
                    Opportunity result = new Opportunity
                    {
                        title = x.Element("title").Value,
                        url = x.Element("url").Value
                    };

                    // Presence of close_date is the only check. When it exists, days_to_close must
                    // also exist and hold an integer, or .Value or int.Parse throws and the whole
                    // reply fails. DateTime.Parse reads the date in the current culture.
                    if (x.Element("close_date") != null)
                    {
                        result.close_date = DateTime.Parse(x.Element("close_date").Value);
                        result.days_to_close = int.Parse(x.Element("days_to_close").Value);
                    }

                    response.Add(result);
                }
                RaiseItemResponse(response);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Maps program records to Program objects, with all six fields required; this feed wraps
        /// each record in ek elements rather than item.
        /// </summary>
        private void ProcessPrograms(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> response = new List<ISBAItem>();
            try
            {
                XDocument xDoc = XDocument.Parse(e.Result);
                foreach (XElement x in xDoc.Descendants("ek"))
                {
                    Program result = new Program
                    {
                        title = x.Element("title").Value,
                        url = x.Element("url").Value,
                        agency = x.Element("agency").Value,
                        cat = x.Element("cat").Value,
                        description = x.Element("description").Value,
                        state = x.Element("state").Value
                    };
                    response.Add(result);
                }
                RaiseItemResponse(response);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Maps item elements to Green objects using only title and url.
        /// </summary>
        private void ProcessGreen(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> response = new List<ISBAItem>();
            try
            {
                XDocument xDoc = XDocument.Parse(e.Result);
                foreach (XElement x in xDoc.Descendants("item"))
                {
                    Green result = new Green
                    {
                        title = x.Element("title").Value,
                        url = x.Element("url").Value
                    };
                    response.Add(result);                    
                }
                RaiseItemResponse(response);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Shared by every request on this instance, so whichever handler is attached when a
        /// download completes receives its outcome.
        /// </summary>
        public event ErrorComplete OnRequestError;
        public event RequestComplete OnItemRequestComplete;
        public event OfficeRequestComplete OnOfficeRequestComplete;
        
        /// <summary>
        /// Clears all three events before attaching, so each call replaces earlier handlers instead
        /// of adding to them. Passing null for one leaves that event empty, and its outcomes are
        /// dropped.
        /// </summary>
        public void SetCallbacks(RequestComplete onRequestComplete, OfficeRequestComplete onOfficeRequestComplete, ErrorComplete onRequestError)
        {
            OnItemRequestComplete = null;
            OnRequestError = null;
            OnOfficeRequestComplete = null;

            OnItemRequestComplete += onRequestComplete;
            OnOfficeRequestComplete += onOfficeRequestComplete;
            OnRequestError += onRequestError;
        }

        internal void RaiseErrorResponse(string errorResponse)
        {
            // The null check is needed because invoking an event with no subscribers throws
            // NullReferenceException; without a handler the message is discarded.
            if (OnRequestError != null)
            {
                OnRequestError(errorResponse);
            }
        }

        internal void RaiseOfficeResponse(List<DistrictOffice> offices)
        {
            // Same null guard as RaiseErrorResponse.
            if (OnOfficeRequestComplete != null)
            {
                OnOfficeRequestComplete(offices);
            }
        }

        internal void RaiseItemResponse(List<ISBAItem> response)
        {
            if (OnItemRequestComplete != null)
            {
                OnItemRequestComplete(response);
            }
        }
    }

    /// <summary>
    /// GetOffices sends member names as text, so renaming a member changes the request.
    /// </summary>
    public enum OFFICE_TYPE : int
    {
        evlevia_resource_partner_offices,
        regionaloffices,
        disasterfieldoffices,
        districtoffices
    }

 
    public enum REQUEST_TYPE : int
    {
        Program,
        Opportunity,
        Award,
        Solicitation
    }

    public enum AGENCY : int
    {
        DOD, HHS, NASA, NSF, DOE,
        USDA, EPA, DOC, ED, DOT, 
        DHS
    }

    public enum AGENCY_FULL : int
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
        U__S___Department_of_State,
        United_States_Postal_Service,
        United_States_Senate,
        United_States_Trade_and_Development_Agency,
        Washington_Metropolitan_Area_Transit_Authority
    }

}
