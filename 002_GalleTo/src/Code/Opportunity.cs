/*
 * Adapts three kinds of parsed feed records to the ISBAItem members used for display and
 * navigation. Each forwards its title and url, and they differ only in how Description is
 * produced.
 */
using System;

namespace GalleTo.Code
{
    public class Opportunity : ISBAItem
    {
        public string title { get; set; }
        public string url { get; set; }
        /// <summary>
        /// Stays null when the feed item lacks close_date; ProcessOpportunities sets it together
        /// with days_to_close.
        /// </summary>
        public DateTime? close_date { get; set; }
        public int? days_to_close { get; set; }

        public override string Title
        {
            get { return title; }
        }

        public override string Url
        {
            get { 
                return url; 
            }
        }

        public override string Description
        {
            get
            {
                // With no close date the description is empty text rather than null.
                if (close_date == null)
                {
                    return string.Empty;
                }
                // The short date format follows the current culture, so day and month order varies
                // by device.
                return close_date.Value.ToShortDateString();
            }
        }
    }

    public class Green : ISBAItem
    {
        public string title { get; set; }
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
            get
            {
                // Green records carry no descriptive field.
                return string.Empty;
            }
        }

    }

    public class Program : ISBAItem
    {
        public string cat { get; set; }
        public string state { get; set; }
        public string agency { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string url { get; set; }

        public override string Title
        {
            get { return title; }
        }

        public override string Url
        {
            get
            {
                return url;
            }
        }

        public override string Description
        {
            get
            {
                // Unlike Opportunity and Green, Program forwards its own parsed description.
                return description;
            }
        }
    }
}
