/*
 * Holds the search results a page binds to: one observable collection per result kind, plus the
 * last keywords and error text. The Load and Search methods clear the collections they target and
 * pass requests to a ProgramFinder. Results come back through the three callbacks registered in
 * the constructor, which refill the matching collection and raise PropertyChanged.
 * onRequestComplete picks its target collection from the first item's type, while offices arrive
 * on a callback of their own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SmallBusinessFYI.Code;
using GalleTo.Code;

namespace SmallBusinessFYI
{
    public class MainViewModel : INotifyPropertyChanged
    {
        #region properties
        /// <summary>
        /// Only CurrentItem reads or writes this field, and it raises no PropertyChanged, so
        /// bindings notice a new value only when they re-evaluate.
        /// </summary>
        ISBAItem _currentItem;
        string _keywords = string.Empty;
        string _errorMessage = string.Empty;
        /// <summary>
        /// Created in the constructor and the only route to data; every Load and Search method
        /// issues its requests through it.
        /// </summary>
        ProgramFinder _finder = null;

        /// <summary>
        /// The constructor creates each collection, and the callbacks refill them in place, so a
        /// bound list keeps its instance and sees each Add through CollectionChanged.
        /// </summary>
        private ObservableCollection<Program> _programs = null;
        private ObservableCollection<Green> _greens = null;
        private ObservableCollection<Award> _awards = null;
        private ObservableCollection<Opportunity> _opportunities = null;
        private ObservableCollection<Solicitation> _solicitations = null;
        private ObservableCollection<GrantLoan> _grantloans = null;
        private ObservableCollection<DistrictOffice> _offices = null;

        private ObservableCollection<GovernmentSite> _sites = null;
        private ObservableCollection<RecommendedSite> _recsites = null;
        private ObservableCollection<LicenseSite> _licensesites = null;


        public ISBAItem CurrentItem { get { return _currentItem; } set { _currentItem = value; } }

        public ObservableCollection<Opportunity> Opportunities
        {
            get { return _opportunities; }
            set
            {
                // This is a reference comparison: assigning the same collection raises nothing,
                // while a new instance notifies so bindings switch to it. The other collection
                // properties follow the same pattern.
                if (_opportunities != value)
                {
                    _opportunities = value;
                    this.NotifyPropertyChanged("Opportunities");
                }
            }
        }


        public ObservableCollection<Award> Awards
        {
            get { return _awards; }
            set
            {
                if (_awards != value)
                {
                    _awards = value;
                    this.NotifyPropertyChanged("Awards");
                }
            }
        }

        public ObservableCollection<GrantLoan> GrantLoans
        {
            get { return _grantloans; }
            set
            {
                if (_grantloans != value)
                {
                    _grantloans = value;
                    this.NotifyPropertyChanged("GrantLoans");
                }
            }
        }

        public ObservableCollection<Green> Greens
        {
            get { return _greens; }
            set
            {
                if (_greens != value)
                {
                    _greens = value;
                    this.NotifyPropertyChanged("Greens");
                }
            }
        }


        public ObservableCollection<Program> Programs
        {
            get { return _programs; }
            set
            {
                if (_programs != value)
                {
                    _programs = value;
                    this.NotifyPropertyChanged("Programs");
                }
            }
        }

        public ObservableCollection<Solicitation> Solicitations
        {
            get { return _solicitations; }
            set
            {
                if (_solicitations != value)
                {
                    _solicitations = value;
                    this.NotifyPropertyChanged("Solicitations");
                }
            }
        }


        public ObservableCollection<GovernmentSite> GovernmentSites
        {
            get { return _sites; }
            set
            {
                if (_sites != value)
                {
                    _sites = value;
                    this.NotifyPropertyChanged("GovernmentSites");
                }
            }
        }

        public ObservableCollection<RecommendedSite> RecommendedSites
        {
            get { return _recsites; }
            set
            {
                if (_recsites != value)
                {
                    _recsites = value;
                    this.NotifyPropertyChanged("RecommendedSites");
                }
            }
        }
        public ObservableCollection<LicenseSite> LicenseSites
        {
            get { return _licensesites; }
            set
            {
                if (_licensesites != value)
                {
                    _licensesites = value;
                    this.NotifyPropertyChanged("LicenseSites");
                }
            }
        }
        public ObservableCollection<DistrictOffice> Offices
        {
            get { return _offices; }
            set
            {
                if (_offices != value)
                {
                    _offices = value;
                    this.NotifyPropertyChanged("Offices");
                }
            }
        }

        /// <summary>
        /// LoadFederalData and SearchWebResources store their keywords here, and LoadStateData
        /// reuses whatever is left. Before either has run, that is an empty string.
        /// </summary>
        public string Keywords
        {
            get { return _keywords; }
            set
            {
                if (value != _keywords)
                {
                    _keywords = value;
                    this.NotifyPropertyChanged("Keywords");
                }
            }
        }


        /// <summary>
        /// The setter compares values, so assigning the same message twice in a row raises no
        /// second notification. onRequestError notifies for every error.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (value != _errorMessage)
                {
                    _errorMessage = value;
                    this.NotifyPropertyChanged("ErrorMessage");
                }
            }
        }


        /// <summary>
        /// Three of these flags are set as soon as requests are issued, not when data arrives or
        /// succeeds. IsOfficeDataLoaded is also set when offices arrive.
        /// </summary>
        public bool IsSitesLoaded { get; private set; }
        public bool IsFederalDataLoaded { get; private set; }
        public bool IsStateDataLoaded { get; private set; }
        public bool IsOfficeDataLoaded { get; private set; }

        #endregion

        public MainViewModel()
        {
            // The collections are created before the callbacks are registered, so a callback can
            // never find a null collection to Clear or Add to.
            this._programs = new ObservableCollection<Program>();
            this._greens = new ObservableCollection<Green>();
            this._awards = new ObservableCollection<Award>();
            this._solicitations = new ObservableCollection<Solicitation>();
            this._opportunities = new ObservableCollection<Opportunity>();
            this._grantloans = new ObservableCollection<GrantLoan>();
            this._offices = new ObservableCollection<DistrictOffice>();

            this._sites = new ObservableCollection<GovernmentSite>();
            this._recsites = new ObservableCollection<RecommendedSite>();
            this._licensesites = new ObservableCollection<LicenseSite>();
            _finder = new ProgramFinder();
            // Responses reach this object only through these three callbacks, so this must happen
            // before any Load or Search call.
            _finder.SetCallbacks(onRequestComplete, onOfficeRequestComplete, onRequestError);

        }


        #region responses
        public void onRequestError(string response)
        {
            // Set through the field, so a message that repeats the last one still notifies.
            _errorMessage = response;
            this.NotifyPropertyChanged("ErrorMessage");
        }

        /// <summary>
        /// The list is routed by the runtime type of its first item. The first matching test wins,
        /// and every item must be castable to that type, or the foreach cast throws
        /// InvalidCastException. An empty response changes nothing; each search clears the lists it
        /// fills before it sends its requests.
        /// </summary>
        public void onRequestComplete(List<ISBAItem> response)
        {
            // An empty list leaves every collection as it was, while a non-empty one replaces the
            // whole target list. When two requests fill the same list, the later response wins:
            // LoadFederalData and LoadStateData both call GetGrantLoans, and GrantLoans shows
            // whichever response arrives last.
            if (response.Count > 0)
            {
                if (response[0] is Opportunity)
                {
                    Opportunities.Clear();
                    foreach (Opportunity item in response)
                    {
                        Opportunities.Add(item);
                    }
                    // The property is notified even though the instance is unchanged, so bindings
                    // to the property itself re-read after the individual Adds.
                    NotifyPropertyChanged("Opportunities");
                }
                else if (response[0] is Program)
                {
                    Programs.Clear();
                    foreach (Program item in response)
                    {
                        Programs.Add(item);
                    }
                    NotifyPropertyChanged("Programs");
                }

                else if (response[0] is Solicitation)
                {
                    Solicitations.Clear();
                    foreach (Solicitation item in response)
                    {
                        Solicitations.Add(item);
                    }
                    NotifyPropertyChanged("Solicitations");
                }
                else if (response[0] is Green)
                {
                    Greens.Clear();
                    foreach (Green item in response)
                    {
                        Greens.Add(item);
                    }
                    NotifyPropertyChanged("Greens");
                }
                else if (response[0] is RecommendedSite)
                {
                    RecommendedSites.Clear();
                    foreach (RecommendedSite item in response)
                    {
                        RecommendedSites.Add(item);
                    }
                    NotifyPropertyChanged("RecommendedSites");
                }
                else if (response[0] is GovernmentSite)
                {
                    GovernmentSites.Clear();
                    foreach (GovernmentSite item in response)
                    {
                        GovernmentSites.Add(item);
                    }
                    NotifyPropertyChanged("GovernmentSites");
                }
                else if (response[0] is LicenseSite)
                {
                    LicenseSites.Clear();
                    foreach (LicenseSite item in response)
                    {
                        LicenseSites.Add(item);
                    }
                    NotifyPropertyChanged("LicenseSites");
                }
                else if (response[0] is GrantLoan)
                {
                    GrantLoans.Clear();
                    foreach (GrantLoan item in response)
                    {
                        GrantLoans.Add(item);
                    }
                    NotifyPropertyChanged("GrantLoans");
                }
                else if (response[0] is Award)
                {
                    Awards.Clear();
                    foreach (Award item in response)
                    {
                        Awards.Add(item);
                    }
                    NotifyPropertyChanged("Awards");
                }


            }
        }

        public void onOfficeRequestComplete(List<DistrictOffice> response)
        {
            // Unlike onRequestComplete, an empty office list still clears Offices here.
            Offices.Clear();
            foreach (DistrictOffice item in response)
            {
                Offices.Add(item);
            }
             // This runs on arrival as well as in LoadOffices, so the flag is true once offices
             // have actually been received.
             IsOfficeDataLoaded = true;
            NotifyPropertyChanged("Offices");
        }



        #endregion


        /// <summary>
        /// Grant and loan results depend on keywords and state, a null state being passed through
        /// as is, while awards use keywords only.
        /// </summary>
        public void LoadFederalData(string keywords, string state = null)
        {
            Keywords = keywords;
            // Both lists are cleared before the requests go out, so results from an earlier search
            // vanish at once instead of lingering until the responses arrive.
            GrantLoans.Clear();
            Awards.Clear();
            _finder.GetGrantLoans(Keywords, state, SPECIALTY_TYPE.general_purpose);
            _finder.GetAwards(Keywords, AGENCY.ALL);
            IsFederalDataLoaded = true;
        }

        /// <summary>
        /// This uses the stored Keywords rather than a parameter, so the grant and loan query
        /// follows the last federal or web search. The license, government-site and program queries
        /// depend on state only.
        /// </summary>
        public void LoadStateData(string state)
        {
            GrantLoans.Clear();
            LicenseSites.Clear();
            GovernmentSites.Clear();
            Programs.Clear();
            _finder.GetGrantLoans(Keywords, state, SPECIALTY_TYPE.general_purpose);
            _finder.GetLicenseSites(state, BUSINESS_TYPE.Other);
            _finder.GetGovernmentSites(state, null);
            _finder.GetPrograms(state, INDUSTRY_TYPE.ALL, PROGRAM_TYPE.ALL);
            IsStateDataLoaded = true;
        }

        /// <summary>
        /// The four target lists are cleared, then four requests are sent, each with the same
        /// keywords and the widest type and agency filters.
        /// </summary>
        public void SearchWebResources(string keywords)
        {
            Keywords = keywords;
            RecommendedSites.Clear();
            Greens.Clear();
            Opportunities.Clear();
            Solicitations.Clear();
            _finder.GetRecommendedSites(Keywords, null, null);
            _finder.GetGreen(Keywords, GREEN_TYPE.ALL, AGENCY_FULL.ALL);
            _finder.GetOpportunities(Keywords, GREEN_TYPE.ALL, AGENCY_FULL.ALL);
            _finder.GetSolicitations(Keywords, AGENCY.ALL);
            IsSitesLoaded = true;
        }
        /// <summary>
        /// Offices is not cleared here, so the previous list stays visible until
        /// onOfficeRequestComplete replaces it. zip defaults to null and is passed through
        /// unchanged.
        /// </summary>
        public void LoadOffices(OFFICE_TYPE officeType, string keyword, string zip = null)
        {
            _finder.GetOffices(officeType, keyword, zip);
            IsOfficeDataLoaded = true;

        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is copied to a local so the null check and the invocation see the same
        /// delegate list, even if a handler unsubscribes in between.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }




    }
}
