/*
 * Drives a search screen by wiring a ProgramFinder to five ObservableCollections of items and one
 * of district offices. LoadData empties the five item lists and issues five keyword requests. Each
 * result comes back through onRequestComplete, which picks the target list from the runtime type
 * of the first element. Office lookups go through LoadOffices and onOfficeRequestComplete, and
 * errors are routed into Keywords.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using GalleTo.Code;

namespace GalleTo
{
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each collection is created once in the constructor, and results are normally copied into
        /// the same instance. Bound views therefore see Clear and Add notifications rather than a
        /// new object.
        /// </summary>
        private ObservableCollection<ISBAItem> _programs;
        private ObservableCollection<ISBAItem> _greens;
        private ObservableCollection<ISBAItem> _opportunities;
        private ObservableCollection<ISBAItem> _solicitations;
        private ObservableCollection<ISBAItem> _awards;
        private ObservableCollection<DistrictOffice> _offices;
        
        /// <summary>
        /// Starts empty rather than null, so the first LoadData passes an empty string to every
        /// request.
        /// </summary>
        private string _keywords = String.Empty;
        /// <summary>
        /// Set to true only by onOfficeRequestComplete; item searches never change it.
        /// </summary>
        public bool IsDataLoaded { private set; get; }

        private ProgramFinder _finder = new ProgramFinder();

        public MainViewModel()
        {
            _programs = new ObservableCollection<ISBAItem>();
            _greens = new ObservableCollection<ISBAItem>();
            _solicitations = new ObservableCollection<ISBAItem>();
            _opportunities = new ObservableCollection<ISBAItem>();
            _awards = new ObservableCollection<ISBAItem>();
            _offices = new ObservableCollection<DistrictOffice>();
            // The callbacks must be registered before any Get call on the finder, which is why
            // this is done in the constructor.
            _finder.SetCallbacks(onRequestComplete, onOfficeRequestComplete, onRequestError);
        }

        public void onRequestError(String response)
        {
            // The error text replaces the search keywords, so it shows wherever Keywords is bound
            // and becomes the keyword string for the next LoadData.
            Keywords = response;
        }

        public void onRequestComplete(List<ISBAItem> response)
        {
            // An empty result is ignored, since the kind is only known from the first element.
            // LoadData has already cleared the lists.
            if (response.Count > 0)
            {
                // Every element is cast to the type of the first one by the foreach below. A list
                // mixing, say, an Opportunity with an Award would throw InvalidCastException
                // partway, after some items were already added. A first element matching none of
                // the five types leaves all lists unchanged.
                if (response[0] is Opportunity)
                {
                    // Clearing again discards anything added for this kind since LoadData ran.
                    Opportunities.Clear();
                    foreach (Opportunity opp in response)
                    {
                        Opportunities.Add(opp);
                    }
                    // Raised in addition to the collection's own notifications, so bindings to the
                    // property itself also refresh.
                    NotifyPropertyChanged("Opportunities");
                }
                else if (response[0] is Award)
                {
                    Awards.Clear();
                    foreach (Award award in response)
                    {
                        Awards.Add(award);
                    }
                    NotifyPropertyChanged("Awards");
                }
                else if (response[0] is Program)
                {
                    Programs.Clear();
                    foreach (Program prog in response)
                    {
                        Programs.Add(prog);
                    }
                    NotifyPropertyChanged("Programs");
                }
                else if (response[0] is Solicitation)
                {
                    Solicitations.Clear();
                    foreach (Solicitation sol in response)
                    {
                        Solicitations.Add(sol);
                    }
                    NotifyPropertyChanged("Solicitations");
                }
                else if (response[0] is Green)
                {
                    Greens.Clear();
                    foreach (Green gre in response)
                    {
                        Greens.Add(gre);
                    }
                    NotifyPropertyChanged("Greens");
                }
            }
        }

        public void onOfficeRequestComplete(List<DistrictOffice> response)
        {
            // Unlike the item lists, an empty office result still clears the list and sets
            // IsDataLoaded.
            Offices.Clear();
            foreach (DistrictOffice office in response)
            {
                Offices.Add(office);
            }
            IsDataLoaded = true;
            NotifyPropertyChanged("Offices");
        }

        public ObservableCollection<ISBAItem> Opportunities
        {
            get
            {
                return _opportunities;
            }

            set
            {
                // Compares references, so assigning the collection already held raises nothing. A
                // new instance raises Opportunities even if its contents are equal.
                if (_opportunities != value)
                {
                    _opportunities = value;
                    NotifyPropertyChanged("Opportunities");
                }
            }
        }

        public ObservableCollection<ISBAItem> Greens
        {
            get
            {
                return _greens;
            }

            set
            {
                if (_greens != value)
                {
                    _greens = value;
                    NotifyPropertyChanged("Greens");
                }
            }
        }

        public ObservableCollection<ISBAItem> Awards
        {
            get
            {
                return _awards;
            }

            set
            {
                if (_awards != value)
                {
                    _awards = value;
                    NotifyPropertyChanged("Awards");
                }
            }
        }

        public ObservableCollection<ISBAItem> Programs
        {
            get
            {
                return _programs;
            }

            set
            {
                if (_programs != value)
                {
                    _programs = value;
                    NotifyPropertyChanged("Programs");
                }
            }
        }

        public ObservableCollection<ISBAItem> Solicitations
        {
            get
            {
                return _solicitations;
            }

            set
            {
                if (_solicitations != value)
                {
                    _solicitations = value;
                    NotifyPropertyChanged("Solicitations");
                }
            }
        }

        public ObservableCollection<DistrictOffice> Offices
        {
            get
            {
                return _offices;
            }

            set
            {
                if (_offices != value)
                {
                    _offices = value;
                    NotifyPropertyChanged("Offices");
                }
            }
        }

        public string Keywords
        {
            get
            {
                return _keywords;
            }

            set
            {
                if (value != _keywords)
                {
                    _keywords = value;
                    NotifyPropertyChanged("Keywords");
                }
            }
        }

        public void LoadData()
        {
            // All five requests below use this one snapshot of the keywords taken at the start.
            String keywords = Keywords;
            // Clearing before requesting means a kind whose search returns no items stays empty,
            // because onRequestComplete ignores empty results.
            Programs.Clear();
            Greens.Clear();
            Opportunities.Clear();
            Solicitations.Clear();
            Awards.Clear();
            // The five requests are issued in this order. Their results may arrive in any order,
            // since each is routed by element type rather than by request.
            _finder.GetGreen(keywords);
            _finder.GetOpportunities(keywords);
            _finder.GetPrograms(keywords);
            _finder.GetAwards(keywords);
            _finder.GetSolicitations(keywords);
        }

        public void LoadOffices(OFFICE_TYPE officeType, String zip = null)
        {
            // The zip is forwarded unchanged, including null when the caller omits it. Results
            // arrive through onOfficeRequestComplete.
            _finder.GetOffices(officeType, zip);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            // The same local copy of the handler guards against a subscriber detaching between the
            // check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
