/*
 * Holds an office's title, city and state as bindable strings. Each setter raises PropertyChanged
 * through NotifyPropertyChanged, and only when the value actually changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
namespace SmallBusinessFYI
{
    public class DistrictOfficeViewModel : INotifyPropertyChanged
    {


        #region properties


        string _title;
        string _field_name_value;
        string _field_street_value;
        string _field_street2_value;
        string _field_city_value;
        string _field_province_value;
        string _field_postal_code_value;
        string _field_country_value;
        string _field_latitude_value;
        string _field_longitude_value;

        public string Title
        {
            get { return _title; }
            set
            {
                // String != compares contents, so assigning equal text raises no notification; all
                // three setters follow this rule.
                if (value != _title)
                {
                    _title = value;
                    this.NotifyPropertyChanged("Title");
                }
            }
        }

        public string City
        {
            get { return _field_city_value; }
            set
            {
                if (value != _field_city_value)
                {
                    _field_city_value = value;
                    this.NotifyPropertyChanged("City");
                }
            }
        }

        /// <summary>
        /// State is backed by _field_province_value, so the province value is what bindings see as
        /// State.
        /// </summary>
        public string State
        {
            get { return _field_province_value; }
            set
            {
                if (value != _field_province_value)
                {
                    _field_province_value = value;
                    this.NotifyPropertyChanged("State");
                }
            }
        }

        #endregion

        #region notifier

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // The event is copied to a local so the null check and the call use the same delegate
            // list, even if a handler is removed in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }



}
