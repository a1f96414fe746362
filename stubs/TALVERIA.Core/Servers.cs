// Stand-in for the maker's GIS library (TALVERIA.Core), which is not to be had: the ESRI REST and
// Bing map servers, the server configuration, and the great-circle helper the map pages call.
using System;
using System.Globalization;
using System.Net;
using TALVERIA.Core.GIS;
using TALVERIA.Core.GIS.Bing;
using TALVERIA.Core.GIS.ESRI;

namespace TALVERIA.Core.GIS.ESRI
{
    public class EsriService : GISService
    {
        public EsriService(string id) : base(id)
        {
        }
    }

    /// <summary>
    /// An ArcGIS REST server: maps are the active service's MapServer/export image for an
    /// envelope. Zoom levels run from 0 at the service's base extent towards 100.
    /// </summary>
    public class EsriServer : GISServer
    {
        public override ZOOM_TYPE ZoomType { get { return ZOOM_TYPE.BASED_ON_PANEL; } }

        protected override GISService CreateService(string id)
        {
            return new EsriService(id);
        }

        string ServiceUrl(string operation)
        {
            return string.Format("http://{0}/{1}/{2}/MapServer/{3}", Host, Location, ActiveService.Id, operation);
        }

        static string Box(GISEnvelope envelope)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", envelope.MinX, envelope.MinY, envelope.MaxX, envelope.MaxY);
        }

        public override void GetMap(GISEnvelope envelope)
        {
            GISEnvelope baseExtent = ActiveService.BaseExtent ?? envelope;
            RaiseMap(new GISImageResponse()
            {
                Envelope = envelope,
                ZoomLevel = Math.Max(0, 100 * (1 - envelope.Width / baseExtent.Width)),
                MapImageUrl = ServiceUrl("export") + string.Format(CultureInfo.InvariantCulture,
                    "?bbox={0}&bboxSR={1}&imageSR={1}&size={2},{3}&format=png&f=image", Box(envelope), envelope.CoordinateSystem, PanelWidth, PanelHeight)
            });
        }

        /// <summary>
        /// The base extent shrunk to the zoom level's share (level 50 gives half its width),
        /// centred on (x, y).
        /// </summary>
        public override void GetMap(double x, double y, double zoomLevel)
        {
            GISEnvelope baseExtent = ActiveService.BaseExtent;
            double factor = 1 / (1 - Math.Min(zoomLevel, 99.9) / 100);
            GetMap(baseExtent.Zoom(factor, x, y));
        }

        /// <summary>
        /// Sends the MapServer/identify request for the point; the answer comes through the
        /// identify callback, a failure through the error callback.
        /// </summary>
        public override bool Identify(int px, int py, double lat, double lon, GISEnvelope envelope)
        {
            string url = ServiceUrl("identify") + string.Format(CultureInfo.InvariantCulture,
                "?geometry={0},{1}&geometryType=esriGeometryPoint&sr={2}&layers=all&tolerance=3&mapExtent={3}&imageDisplay={4},{5},96&f=json",
                lon, lat, envelope.CoordinateSystem, Box(envelope), PanelWidth, PanelHeight);
            WebClient client = new WebClient();
            client.DownloadStringCompleted += (sender, e) =>
            {
                RequestComplete callback = e.Error == null ? OnIdentifyComplete : OnRequestError;
                if (callback != null)
                {
                    callback(new GISResponse() { Envelope = envelope });
                }
            };
            client.DownloadStringAsync(new Uri(url));
            return true;
        }
    }
}

namespace TALVERIA.Core.GIS.Bing
{
    public class BingService : GISService
    {
        public BingService(string id) : base(id)
        {
        }
    }

    /// <summary>
    /// Bing Maps REST imagery: a map is the active service's imagery set around a centre at a
    /// whole tile zoom level from 1 to 19.
    /// </summary>
    public class BingServer : GISServer
    {
        public override ZOOM_TYPE ZoomType { get { return ZOOM_TYPE.BASED_ON_TILE_SIZE; } }
        public override double MaxZoom { get { return 19; } }

        protected override GISService CreateService(string id)
        {
            return new BingService(id);
        }

        /// <summary>
        /// The zoom level at which the panel spans the envelope's width.
        /// </summary>
        public override void GetMap(GISEnvelope envelope)
        {
            GetMap(envelope.CenterX, envelope.CenterY, Math.Log(PanelWidth * 360.0 / (256 * envelope.Width), 2));
        }

        public override void GetMap(double x, double y, double zoomLevel)
        {
            int zoom = (int)Math.Round(Math.Max(1, Math.Min(MaxZoom, zoomLevel)));
            double degreesPerPixel = 360.0 / (256 * Math.Pow(2, zoom));
            RaiseMap(new GISImageResponse()
            {
                Envelope = new GISEnvelope(x - degreesPerPixel * PanelWidth / 2, x + degreesPerPixel * PanelWidth / 2,
                    y - degreesPerPixel * PanelHeight / 2, y + degreesPerPixel * PanelHeight / 2),
                ZoomLevel = zoom,
                MapImageUrl = string.Format(CultureInfo.InvariantCulture, "http://{0}/{1}/Imagery/Map/{2}/{3},{4}/{5}?mapSize={6},{7}",
                    Host, Location, ActiveService.Id, y, x, zoom, PanelWidth, PanelHeight)
            });
        }

        public override bool Identify(int px, int py, double lat, double lon, GISEnvelope envelope)
        {
            return false;
        }
    }
}

namespace TALVERIA.Core.Configuration
{
    /// <summary>
    /// One server's settings as the configuration names them.
    /// </summary>
    public class SERVERSERVER
    {
        public string display { get; set; }
        public string host { get; set; }
        public string location { get; set; }
        public string type { get; set; }
    }

    public static class ServerCollection
    {
        /// <summary>
        /// The ESRI REST server for type "ESRI_REST", the Bing server for "Bing".
        /// </summary>
        public static GISServer Create(SERVERSERVER settings)
        {
            GISServer server;
            switch (settings.type)
            {
                case "ESRI_REST":
                    server = new EsriServer();
                    break;
                case "Bing":
                    server = new BingServer();
                    break;
                default:
                    throw new NotSupportedException("Unknown server type " + settings.type);
            }
            server.Display = settings.display;
            server.Type = settings.type;
            server.Host = settings.host;
            server.Location = settings.location;
            return server;
        }
    }
}

namespace Winphone.Core.GIS
{
    public static class GreatCircleEquation
    {
        public struct point
        {
            public double lat;
            public double lon;
        }

        /// <summary>
        /// The point reached from longitude x, latitude y (degrees) along a great circle at the
        /// bearing (degrees clockwise from north) after the distance in kilometres.
        /// </summary>
        public static point GetCoordinate(double x, double y, double bearingDegrees, double distanceKm)
        {
            double d = distanceKm / 6371.0;
            double bearing = bearingDegrees * Math.PI / 180;
            double lat1 = y * Math.PI / 180;
            double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(bearing));
            double lon2 = x * Math.PI / 180 + Math.Atan2(Math.Sin(bearing) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));
            return new point() { lat = lat2 * 180 / Math.PI, lon = lon2 * 180 / Math.PI };
        }
    }
}
