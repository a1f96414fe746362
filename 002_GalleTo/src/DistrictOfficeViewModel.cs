/*
 * Holds one district office's display values for data binding. Title, City and State each store a
 * string and raise PropertyChanged under their own name, but only when the new value differs from
 * the stored one.
 */
using System.ComponentModel;

namespace GalleTo
{
    public class DistrictOfficeViewModel : INotifyPropertyChanged
    {
        private string _title; private string _field_name_value;
        private string _field_street_value;
        private string _field_street2_value;
        private string _field_city_value;
        /// <summary>
        /// Backs the State property, so a province value is read and written by bindings under the
        /// name State.
        /// </summary>
        private string _field_province_value;
        private string _field_postal_code_value;
        private string _field_country_value;
        private string _field_latitude_value;
        private string _field_longitude_value;

        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                // Uses string value equality, so assigning the same text again, or null over null,
                // raises no event.
                if (value != _title)
                {
                    _title = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        public string City
        {
            get
            {
                return _field_city_value;
            }

            set
            {
                if (value != _field_city_value)
                {
                    _field_city_value = value;
                    NotifyPropertyChanged("City");
                }
            }
        }

        public string State
        {
            get
            {
                return _field_province_value;
            }

            set
            {
                if (value != _field_province_value)
                {
                    _field_province_value = value;
                    NotifyPropertyChanged("State");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber detaching between the null
            // check and the call cannot cause a null invocation. With no subscribers nothing is
            // raised.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
