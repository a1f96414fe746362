/*
 * Holds one office record filled by ProcessOffices and derives two display strings from it: a
 * one-line address and a static road-map image request.
 */
using System.Globalization;

namespace GalleTo.Code
{
    public class DistrictOffice
    {
        public string title { get; set; }
        public string field_name_value { get; set; }
        public string field_street_value { get; set; }
        public string field_street2_value { get; set; }
        public string field_city_value { get; set; }
        public string field_province_value { get; set; }
        public string field_postal_code_value { get; set; }
        public string field_country_value { get; set; }
        public double field_latitude_value { get; set; }
        public double field_longitude_value { get; set; }

        public string Address
        {
            get
            {
                // Street lines are left out, and a null part formats as empty text.
                return string.Format("{0}, {1} {2}", field_city_value, field_province_value, field_postal_code_value);
            }
        }

        public string MapUrl
        {
            get
            {
                // Invariant culture keeps a '.' decimal point. Otherwise a comma-decimal culture
                // would write a value like 42.36 as 42,36, which would corrupt the comma-separated
                // center.
                return string.Format(CultureInfo.InvariantCulture, "http://dev.virtualearth.net/REST/V1/Imagery/Map/Road/{0},{1}/14?mapSize=400,400&key=YOUR_BING_MAPS_KEY", field_latitude_value, field_longitude_value);
            }
        }
    }
}
