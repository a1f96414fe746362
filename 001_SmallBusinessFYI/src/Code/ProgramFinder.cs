/*
 * Wraps a set of XML web search endpoints. Each public Get method picks a URL from its arguments
 * and hands it to GetResults, which starts one asynchronous WebClient download and attaches the
 * matching Process handler to its completion. Each handler parses the XML with LINQ to XML into a
 * list of result objects. It then reports that list through the item or office event, or reports
 * an exception message through the error event. The three events are shared by every request, so
 * callers register through SetCallbacks before starting one, and results of overlapping requests
 * all reach the same subscribers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Xml.Linq;
using System.Net.NetworkInformation;
using GalleTo.Code;


namespace SmallBusinessFYI.Code
{
    public class ProgramFinder
    {

        /// <summary>
        /// Item lists go to RequestComplete, while office searches use OfficeRequestComplete with
        /// their own element type. Failures pass only a message string.
        /// </summary>
        public delegate void RequestComplete(List<ISBAItem> response);
        public delegate void OfficeRequestComplete(List<DistrictOffice> response);
        public delegate void ErrorComplete(string response);

        /// <summary>
        /// The state becomes a path segment of the URL, and a null or empty state falls back to the
        /// segment "grant". That value also travels as the download's user state, which
        /// ProcessPrograms does not read.
        /// </summary>
        public void GetPrograms(string state, INDUSTRY_TYPE type = INDUSTRY_TYPE.ALL, PROGRAM_TYPE ptype = PROGRAM_TYPE.ALL)
        {
            if (!string.IsNullOrEmpty(state))
            {
                GetResults(string.Format("http://green.evlevia.gov/ek/api/{0}/xml", state), 
                    state,
                    new DownloadStringCompletedEventHandler(ProcessPrograms));
            }
            else
            {
                GetResults(string.Format("http://green.evlevia.gov/ek/api/{0}/xml", "grant"), 
                    "grant",
                    new DownloadStringCompletedEventHandler(ProcessPrograms));
            }
        }

        /// <summary>
        /// A non-empty keyword is percent-escaped before it goes into the query, so "solar panels"
        /// becomes keyword=solar%20panels. An empty or null keyword requests the search URL with no
        /// query string at all.
        /// </summary>
        public void GetOpportunities(string keyword, GREEN_TYPE greentype = GREEN_TYPE.ALL, AGENCY_FULL agency = AGENCY_FULL.ALL)
        {
            if (!string.IsNullOrEmpty(keyword))
            {
                GetResults(string.Format("http://green.evlevia.gov/api/sb_search.xml?keyword={0}", Uri.EscapeDataString(keyword)), 
                    keyword,
                    new DownloadStringCompletedEventHandler(ProcessOpportunities));
            }
            else
            {
                GetResults("http://green.evlevia.gov/api/sb_search.xml", keyword,
                    new DownloadStringCompletedEventHandler(ProcessOpportunities));
            }
        }

        /// <summary>
        /// Chooses the URL the same way as GetOpportunities, but against the green search endpoint.
        /// ProcessGreen reduces the results to title and url pairs.
        /// </summary>
        public void GetGreen(string keyword, GREEN_TYPE greentype = GREEN_TYPE.ALL, AGENCY_FULL agency = AGENCY_FULL.ALL)
        {
            if (!string.IsNullOrEmpty(keyword))
            {
                GetResults(string.Format("http://green.evlevia.gov/api/green_search.xml?keyword={0}", Uri.EscapeDataString(keyword)), 
                    keyword,
                    new DownloadStringCompletedEventHandler(ProcessGreen));
            }
            else
            {
                GetResults("http://green.evlevia.gov/api/green_search.xml", 
                    keyword,
                    new DownloadStringCompletedEventHandler(ProcessGreen));
            }
        }

        /// <summary>
        /// A null keyword is sent as an empty keyword= parameter. Any agency other than ALL appends
        /// its enum name, so AGENCY.NASA adds &amp;agency=NASA.
        /// </summary>
        public void GetAwards(string keyword, AGENCY agency = AGENCY.ALL)
        {
            if (agency != AGENCY.ALL)
            {
                GetResults(string.Format("http://www.sbir.gov/api/awards.xml?keyword={0}&agency={1}", Uri.EscapeDataString(keyword ?? string.Empty), agency), 
                    keyword,
                    new DownloadStringCompletedEventHandler(ProcessAwards));
            }
            else
            {
                GetResults(string.Format("http://www.sbir.gov/api/awards.xml?keyword={0}", Uri.EscapeDataString(keyword ?? string.Empty)), 
                    keyword,
                    new DownloadStringCompletedEventHandler(ProcessAwards));
            }
        }

        /// <summary>
        /// The zip filter is added only when a zip is given and the type is not regionaloffices.
        /// The type's enum name becomes the type parameter. The keyword is never sent to the
        /// server: it rides along as the user state, and ProcessOffices uses it to filter the
        /// returned offices locally.
        /// </summary>
        public void GetOffices(OFFICE_TYPE type, string keyword, string zip = null)
        {
            if (type != OFFICE_TYPE.regionaloffices && !string.IsNullOrEmpty(zip))
            {
                GetResults(string.Format("http://green.evlevia.gov/api/office_search.xml?type={0}&zip={1}", type.ToString(), zip), 
                    keyword,
                    new DownloadStringCompletedEventHandler(ProcessOffices));
            }
            else
            {
                GetResults(string.Format("http://green.evlevia.gov/api/office_search.xml?type={0}", type.ToString()), 
                    keyword,
                    new DownloadStringCompletedEventHandler(ProcessOffices));
            }
        }


        /// <summary>
        /// Builds its URL the same way as GetAwards, against the solicitations endpoint. A null
        /// keyword becomes empty, and ALL omits the agency parameter.
        /// </summary>
        public void GetSolicitations(string keyword, AGENCY agency = AGENCY.ALL)
        {
            if (agency != AGENCY.ALL)
            {
                GetResults(string.Format("http://www.sbir.gov/api/solicitations.xml?keyword={0}&agency={1}", Uri.EscapeDataString(keyword ?? string.Empty), agency), 
                    keyword,
                    new DownloadStringCompletedEventHandler(ProcessSolicitations));
            }
            else
            {
                GetResults(string.Format("http://www.sbir.gov/api/solicitations.xml?keyword={0}", Uri.EscapeDataString(keyword ?? string.Empty)), 
                    keyword,
                    new DownloadStringCompletedEventHandler(ProcessSolicitations));

            }
        }
        /// <summary>
        /// Without a county, the request asks for the state's city and county links. With a county,
        /// the county comes first in the path: state "ohio" and county "franklin" give
        /// .../all_links_for_county_of/franklin/ohio.xml.
        /// </summary>
        public void GetGovernmentSites(string state, string county = null)
        {
            if (string.IsNullOrEmpty(county))
            {
                GetResults(string.Format("http://api.evlevia.gov/geodata/city_county_links_for_state_of/{0}.xml", state), 
                    state,
                    new DownloadStringCompletedEventHandler(ProcessGovernmentSites));
            }
            else
            {
                GetResults(string.Format("http://api.evlevia.gov/geodata/all_links_for_county_of/{1}/{0}.xml", state, county), 
                    state,
                    new DownloadStringCompletedEventHandler(ProcessGovernmentSites));
            }
        }

        /// <summary>
        /// Any category other than Other requests that category's list, with underscores turned
        /// into spaces (Sales_purchases becomes "Sales purchases"), and the state is not used. Only
        /// Other requests the licence and permit list for the given state.
        /// </summary>
        public void GetLicenseSites(string state, BUSINESS_TYPE category = BUSINESS_TYPE.Other)
        {
            if (category != BUSINESS_TYPE.Other)
            {
                GetResults(string.Format("http://api.evlevia.gov/rec_sites/category/{0}.xml", category.ToString().Replace('_',' ')), 
                    category,
                    new DownloadStringCompletedEventHandler(ProcessLicenses));
            }
            else
            {
                GetResults(string.Format("http://api.evlevia.gov/license_permit/all_by_state/{0}.xml", state), 
                    state,
                    new DownloadStringCompletedEventHandler(ProcessLicenses));
            }
        }
        /// <summary>
        /// A non-empty state takes precedence and selects that state's financing, whatever the
        /// type. With no state, general_purpose asks for the federal list. Any other type puts its
        /// enum name in the path, so loans gives .../nil/for_profit/nil/loans.xml.
        /// </summary>
        public void GetGrantLoans(string keywords, string state = null, SPECIALTY_TYPE type = SPECIALTY_TYPE.general_purpose)
        {
            if (string.IsNullOrEmpty(state))
            {
                if (type != SPECIALTY_TYPE.general_purpose)
                {
                    GetResults(string.Format("http://api.evlevia.gov/loans_grants/nil/for_profit/nil/{0}.xml", type), 
                        keywords,
                        new DownloadStringCompletedEventHandler(ProcessGrantLoan));
                }
                else
                {
                    GetResults("http://api.evlevia.gov/loans_grants/federal.xml", 
                        keywords,
                        new DownloadStringCompletedEventHandler(ProcessGrantLoan));
                }
            }
            else
            {
                GetResults(string.Format("http://api.evlevia.gov/loans_grants/state_financing_for/{0}.xml", state), 
                    keywords,
                    new DownloadStringCompletedEventHandler(ProcessGrantLoan));
            }
        }

        /// <summary>
        /// Only the first non-empty value among master_term, category and keywords is used, checked
        /// in that order. When all three are null or empty, no request starts and none of the
        /// events is raised.
        /// </summary>
        public void GetRecommendedSites(string keywords, string category = null, string master_term = null)
        {
            if (!string.IsNullOrEmpty(master_term))
            {
                GetResults(string.Format("http://api.evlevia.gov/rec_sites/master_term/{0}.xml", master_term), 
                    master_term,
                    new DownloadStringCompletedEventHandler(ProcessRecommendedSites));
            }
            else if (!string.IsNullOrEmpty(category))
            {
                GetResults(string.Format("http://api.evlevia.gov/rec_sites/category/{0}.xml", category), 
                    category,
                    new DownloadStringCompletedEventHandler(ProcessRecommendedSites));
            }
            else if (!string.IsNullOrEmpty(keywords))
            {
                
                GetResults(string.Format("http://api.evlevia.gov/rec_sites/keywords/{0}.xml", Uri.EscapeDataString(keywords)), 
                    keywords,
                    new DownloadStringCompletedEventHandler(ProcessRecommendedSites));
            }
        }
        
        /// <summary>
        /// A new WebClient is created for each call, and the handler is attached before the
        /// download starts. The state object comes back to the handler as e.UserState. Only
        /// synchronous failures land in this catch, such as a URL the Uri constructor rejects.
        /// Failures during the download surface later, inside the handler.
        /// </summary>
        public void GetResults(string requestUrl, object state, DownloadStringCompletedEventHandler handler)
        {
            try
            {
                WebClient w = new WebClient();
                w.DownloadStringCompleted += handler;
                w.DownloadStringAsync(new Uri(requestUrl), state);

            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        #region ProcessingResponses


        /// <summary>
        /// Maps each grant-loan element to a GrantLoan. Reading e.Result rethrows a failed or
        /// cancelled download. A missing child makes Element return null, so .Value throws. Either
        /// way the catch reports only the message and no partial list is delivered. Every Process
        /// handler below follows this same pattern.
        /// </summary>
        void ProcessGrantLoan(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> loantypes = new List<ISBAItem>();
            try
            {
                XDocument xdoc = XDocument.Parse(e.Result);
                foreach (XElement gx in xdoc.Descendants("grant-loan"))
                {
                    GrantLoan g = new GrantLoan()
                    {
                        title = gx.Element("title").Value,
                        description = gx.Element("description").Value,
                        agency = gx.Element("agency").Value,
                        govtype = gx.Element("gov-type").Value,
                        state = gx.Element("state-name").Value,
                        loantype = gx.Element("loan-type").Value,
                        url = gx.Element("url").Value,
                    };
                    loantypes.Add(g);
                }
                RaiseItemResponse(loantypes);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Each site element becomes a LicenseSite. The title is read from link_title, not from a
        /// title element.
        /// </summary>
        void ProcessLicenses(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> licenses = new List<ISBAItem>();
            try
            {
                XDocument xdoc = XDocument.Parse(e.Result);
                foreach (XElement lx in xdoc.Descendants("site"))
                {
                    LicenseSite s = new LicenseSite()
                    {
                        title = lx.Element("link_title").Value,
                        description = lx.Element("description").Value,
                        county = lx.Element("county").Value,
                        category = lx.Element("category").Value,
                        state = lx.Element("state").Value,
                        section = lx.Element("section").Value,
                        resource_group_description = lx.Element("resource_group_description").Value,
                        business_type = lx.Element("business_type").Value,
                        url = lx.Element("url").Value,
                    };
                    licenses.Add(s);
                }
                RaiseItemResponse(licenses);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Reads the same site elements as ProcessLicenses, but keeps keywords, category and
        /// master_term instead of the location fields.
        /// </summary>
        void ProcessRecommendedSites(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> sites = new List<ISBAItem>();
            try
            {
                XDocument xdoc = XDocument.Parse(e.Result);
                foreach (XElement sx in xdoc.Descendants("site"))
                {
                    RecommendedSite s = new RecommendedSite()
                    {
                        title = sx.Element("link_title").Value,
                        description = sx.Element("description").Value,
                        keywords = sx.Element("keywords").Value,
                        category = sx.Element("category").Value,
                        masterterm = sx.Element("master_term").Value,
                        url = sx.Element("url").Value,
                    };
                    sites.Add(s);
                }
                RaiseItemResponse(sites);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Coordinates are parsed with the invariant culture, so "39.96" reads the same on a phone
        /// set to a comma-decimal locale. A non-numeric coordinate throws and fails the whole
        /// response.
        /// </summary>
        void ProcessGovernmentSites(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> sites = new List<ISBAItem>();
            try
            {
                XDocument xdoc = XDocument.Parse(e.Result);
                foreach (XElement sx in xdoc.Descendants("site"))
                {
                    GovernmentSite s = new GovernmentSite()
                    {
                        CountyName = sx.Element("county-name").Value,
                        FullCountyName = sx.Element("full-county-name").Value,
                        ItemName = sx.Element("name").Value,
                        Latitude = double.Parse(sx.Element("primary-latitude").Value, CultureInfo.InvariantCulture),
                        Longitude = double.Parse(sx.Element("primary-longitude").Value, CultureInfo.InvariantCulture),
                        State = sx.Element("state-name").Value,
                        url = sx.Element("url").Value,
                    };
                    // A site with no county name takes its own name instead, so CountyName is
                    // filled whenever the site has a name.
                    if (string.IsNullOrEmpty(s.CountyName))
                    {
                        s.CountyName = s.ItemName;
                    }
                    sites.Add(s);
                }
                RaiseItemResponse(sites);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Office results use their own list type and event, and are filtered locally by the
        /// keyword GetOffices passed as user state.
        /// </summary>
        void ProcessOffices(object sender, DownloadStringCompletedEventArgs e)
        {
            List<DistrictOffice> d = new List<DistrictOffice>();

            try
            {
                // A null UserState becomes empty, which turns the keyword filter off and keeps
                // every office.
                string keyword = e.UserState != null ? e.UserState.ToString() : string.Empty;

                XDocument xdoc = XDocument.Parse(e.Result);

                foreach (XElement ox in xdoc.Descendants("item"))
                {
                    DistrictOffice off = new DistrictOffice()
                    {
                        field_city_value = ox.Element("field_city_value").Value,
                        field_country_value = ox.Element("field_country_value").Value,
                        field_latitude_value = double.Parse(ox.Element("field_latitude_value").Value, CultureInfo.InvariantCulture),
                        field_longitude_value = double.Parse(ox.Element("field_longitude_value").Value, CultureInfo.InvariantCulture),
                        field_name_value = ox.Element("field_name_value").Value,
                        field_postal_code_value = ox.Element("field_postal_code_value").Value,
                        field_province_value = ox.Element("field_province_value").Value,
                        field_street_value = ox.Element("field_street_value").Value,
                        field_street2_value = ox.Element("field_street2_value").Value,
                        title = ox.Element("title").Value,
                    };
                    if (!string.IsNullOrEmpty(keyword))
                    {
                        // Keeps an office when the keyword appears, ignoring case, anywhere in its
                        // title, Address, city, name or province. For example, keyword "spring"
                        // keeps an office in city "Springfield".
                        if ((off.title.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) > -1) || 
                            off.Address.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) > -1 ||
                            off.field_city_value.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) > -1 ||
                            off.field_name_value.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) > -1 ||
                            off.field_province_value.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) > -1)
                        {
                            d.Add(off);
                        }
                    } 
                    else
                    {
                        d.Add(off);
                    }
                    // The check runs after the add, so the loop stops once 21 offices are kept,
                    // and later items are not examined.
                    if ( d.Count > 20) 
                    {
                        break;
                    }
                }
                RaiseOfficeResponse(d);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Each item becomes an Award with every field kept as text, the year included.
        /// </summary>
        void ProcessAwards(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> awards = new List<ISBAItem>();
            try
            {

                XDocument xdoc = XDocument.Parse(e.Result);
                foreach (XElement sx in xdoc.Descendants("item"))
                {
                    Award s = new Award()
                    {
                        _abstract = sx.Element("abstract").Value,
                        agency = sx.Element("agency").Value,
                        company = sx.Element("company").Value,
                        link = sx.Element("link").Value,
                        phase = sx.Element("phase").Value,
                        program = sx.Element("program").Value,
                        ri = sx.Element("ri").Value,
                        title = sx.Element("title").Value,
                        year = sx.Element("year").Value,
                    };
                    awards.Add(s);
                }
                RaiseItemResponse(awards);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Each item becomes a Solicitation, with status kept as the server's text.
        /// </summary>
        void ProcessSolicitations(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> solicitations = new List<ISBAItem>();
            try
            {
                XDocument xdoc = XDocument.Parse(e.Result);
                foreach (XElement sx in xdoc.Descendants("item"))
                {
                    Solicitation s = new Solicitation()
                    {
                        agency = sx.Element("agency").Value,
                        link = sx.Element("link").Value,
                        title = sx.Element("title").Value,
                        description = sx.Element("description").Value,
                        status = sx.Element("status").Value,
                 
                    };
                    solicitations.Add(s);
                }
                RaiseItemResponse(solicitations);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        void ProcessOpportunities(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> opportunities = new List<ISBAItem>();
            try
            {
                XDocument xdoc = XDocument.Parse(e.Result);
                foreach (XElement sx in xdoc.Descendants("item"))
                {
                    Opportunity s = new Opportunity()
                    {
                        title = sx.Element("title").Value,
                        url = sx.Element("url").Value,
                  
                    };
                    // close_date is optional. When it is present, days_to_close must also be
                    // present and be an integer, or the whole response fails. DateTime.Parse here
                    // uses the phone's current culture.
                    if (sx.Element("close_date") != null)
                    {
                        s.close_date = DateTime.Parse(sx.Element("close_date").Value);
                        s.days_to_close = int.Parse(sx.Element("days_to_close").Value);
                    }
                    opportunities.Add(s);
                }
                RaiseItemResponse(opportunities);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Program entries are ek elements rather than the item elements the other searches read.
        /// </summary>
        void ProcessPrograms(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> res = new List<ISBAItem>();

            try
            {

                XDocument xdoc = XDocument.Parse(e.Result);

                foreach (XElement pg in xdoc.Descendants("ek"))
                {
                    Program p = new Program()
                    {
                        title = pg.Element("title").Value,
                        url = pg.Element("url").Value,
                        agency = pg.Element("agency").Value,
                        cat = pg.Element("cat").Value,
                        description = pg.Element("description").Value,
                        state = pg.Element("state").Value,
                    };
                    res.Add(p);
                }
                RaiseItemResponse(res);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// Only title and url are taken from each item.
        /// </summary>
        void ProcessGreen(object sender, DownloadStringCompletedEventArgs e)
        {
            List<ISBAItem> greens = new List<ISBAItem>();

            try
            {

                XDocument xdoc = XDocument.Parse(e.Result);

                foreach (XElement gd in xdoc.Descendants("item"))
                {
                    Green g = new Green()
                    {
                        title = gd.Element("title").Value,
                        url = gd.Element("url").Value,
                    };
                    greens.Add(g);
                }
                RaiseItemResponse(greens);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(ex.Message);
            }
        }
        #endregion
        #region Events

        /// <summary>
        /// Shared by every request made through this instance.
        /// </summary>
        public event ErrorComplete OnRequestError;

        public event RequestComplete OnItemRequestComplete;

        public event OfficeRequestComplete OnOfficeRequestComplete;

        #endregion
        /// <summary>
        /// Clears all three events first, so calling this again replaces the handlers instead of
        /// stacking them, which would deliver each result twice. Passing null for an argument
        /// leaves that event empty, so results of that kind are then dropped silently.
        /// </summary>
        public void SetCallbacks(RequestComplete onRequestComplete, OfficeRequestComplete onOfficeRequestComplete, ErrorComplete onRequestError)
        {
            OnItemRequestComplete = null;
            OnOfficeRequestComplete = null;
            OnRequestError = null;
            OnItemRequestComplete += onRequestComplete;
            OnOfficeRequestComplete += onOfficeRequestComplete;
            OnRequestError += onRequestError;
        }
        #region Callbacks
        /// <summary>
        /// Each Raise method checks for null, so an event with no subscriber is simply skipped.
        /// </summary>
        internal void RaiseErrorResponse(string errorResponse)
        {
            if (OnRequestError != null)
            {
                OnRequestError(errorResponse);
            }
        }

        internal void RaiseOfficeResponse(List<DistrictOffice> offices)
        {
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
        #endregion
    }
}
