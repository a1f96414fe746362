using System.Collections.Generic;
using TALVERIA.Core.GIS;

namespace OpenMapper
{
    /// <summary>
    /// One map server in the lists, with a view for each of its services.
    /// </summary>
    public class ServerViewModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public GISServer Server { get; set; }
        public List<ServerViewViewModel> Views { get; set; }
        public string[] Keywords { get; set; }
    }

    /// <summary>
    /// One service of a server, as the server list shows it.
    /// </summary>
    public class ServerViewViewModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public GISService Service { get; set; }
    }

    /// <summary>
    /// How many servers carry a keyword.
    /// </summary>
    public class KeywordCount
    {
        public string Word { get; set; }
        public int Count { get; set; }
    }
}
