/*
 * Holds one solicitation record from ProcessSolicitations and exposes title, link and description
 * through the ISBAItem members. close_date is declared but that parser never fills it, and status
 * is not exposed.
 */
using System;

namespace GalleTo.Code
{
    public class Solicitation : ISBAItem
    {
        public string title { get; set; }
        public string link { get; set; }
        public string agency { get; set; }
        public string description { get; set; }
        public DateTime? close_date{ get; set; }
        public string status { get; set; }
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
            get { return description; }
        }
    }
}
