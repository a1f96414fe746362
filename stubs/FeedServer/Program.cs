// Stand-in for the government feed servers (green.evlevia.gov, api.evlevia.gov, www.sbir.gov) and
// the map server-list service (OpenAtlas/omviews.ashx), which no machine here reaches. The apps keep
// their own URLs and reach this server through an HTTP proxy setting, so requests arrive in
// absolute form and are routed by path alone. Each feed's records are in data/*.xml; a request is
// answered with the records that match it, under the file's root element. Unknown paths get 404.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace FeedServer
{
    public static class FeedServerApp
    {
        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        /// <summary>
        /// Builds the server; the caller starts it (with --urls http://127.0.0.1:0 for a free port).
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            app.Run(context => Answer(context));
            return app;
        }

        static Task Answer(HttpContext context)
        {
            string path = context.Request.Path.Value ?? string.Empty;
            Func<string, string> query = name => context.Request.Query[name].ToString();
            Match m;
            XElement answer = null;
            if ((m = Regex.Match(path, "^/ek/api/([^/]*)/xml$")).Success)
                answer = Records("ek", r => AnyChild(r, m.Groups[1].Value));
            else if (path == "/api/sb_search.xml")
                answer = Records("sb_search", r => AnyChild(r, query("keyword")));
            else if (path == "/api/green_search.xml")
                answer = Records("green_search", r => AnyChild(r, query("keyword")));
            else if (path == "/api/office_search.xml")
                answer = Records("office_search", r => EqualsChild(r, "type", query("type")) && EqualsChild(r, "field_postal_code_value", query("zip")));
            else if (path == "/api/awards.xml" || path == "/api/solicitations.xml")
                answer = Records(path == "/api/awards.xml" ? "awards" : "solicitations", r => AnyChild(r, query("keyword")) && EqualsChild(r, "agency", query("agency")));
            else if ((m = Regex.Match(path, "^/geodata/city_county_links_for_state_of/([^/]+)\\.xml$")).Success)
                answer = Records("geodata", r => InChild(r, "state-name", m.Groups[1].Value));
            else if ((m = Regex.Match(path, "^/geodata/all_links_for_county_of/([^/]+)/([^/]+)\\.xml$")).Success)
                answer = Records("geodata", r => InChild(r, "county-name", m.Groups[1].Value) && InChild(r, "state-name", m.Groups[2].Value));
            else if ((m = Regex.Match(path, "^/rec_sites/(category|master_term|keywords)/([^/]+)\\.xml$")).Success)
                answer = Records("rec_sites", r => InChild(r, m.Groups[1].Value, m.Groups[2].Value));
            else if ((m = Regex.Match(path, "^/license_permit/all_by_state/([^/]+)\\.xml$")).Success)
                answer = Records("license_permit", r => InChild(r, "state", m.Groups[1].Value));
            else if (path == "/loans_grants/federal.xml")
                answer = Records("loans_grants", r => EqualsChild(r, "gov-type", "Federal"));
            else if ((m = Regex.Match(path, "^/loans_grants/state_financing_for/([^/]+)\\.xml$")).Success)
                answer = Records("loans_grants", r => EqualsChild(r, "gov-type", "State") && InChild(r, "state-name", m.Groups[1].Value));
            else if ((m = Regex.Match(path, "^/loans_grants/nil/for_profit/nil/([^/]+)\\.xml$")).Success)
                answer = Records("loans_grants", r => AnyChild(r, m.Groups[1].Value));
            else if (path == "/OpenAtlas/omviews.ashx")
                answer = Records("omviews", r => KeywordsAttribute(r, query("keywords")));

            if (answer == null)
            {
                context.Response.StatusCode = 404;
                return Task.CompletedTask;
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            return context.Response.WriteAsync(answer.ToString());
        }

        /// <summary>
        /// The records of data/{feed}.xml (the root's child elements) that pass the filter, under a
        /// copy of the root element.
        /// </summary>
        static XElement Records(string feed, Func<XElement, bool> filter)
        {
            XElement root = XElement.Load(Path.Combine(AppContext.BaseDirectory, "data", feed + ".xml"));
            return new XElement(root.Name, root.Attributes(), root.Elements().Where(filter).ToList());
        }

        /// <summary>
        /// True when the term stands as a whole word, ignoring case, in the text; an empty term
        /// matches every text.
        /// </summary>
        static bool HasWord(string text, string term)
        {
            return string.IsNullOrEmpty(term) ||
                Regex.IsMatch(text ?? string.Empty, "(?<!\\w)" + Regex.Escape(term) + "(?!\\w)", RegexOptions.IgnoreCase);
        }

        static bool AnyChild(XElement record, string term)
        {
            return string.IsNullOrEmpty(term) || record.Elements().Any(e => HasWord(e.Value, term));
        }

        static bool InChild(XElement record, string name, string term)
        {
            return HasWord((string)record.Element(name), term);
        }

        static bool EqualsChild(XElement record, string name, string value)
        {
            return string.IsNullOrEmpty(value) || string.Equals((string)record.Element(name), value, StringComparison.Ordinal);
        }

        static bool KeywordsAttribute(XElement server, string keywords)
        {
            string[] words = (keywords ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return words.Length == 0 || words.Any(w => HasWord((string)server.Attribute("keywords"), w));
        }
    }
}
