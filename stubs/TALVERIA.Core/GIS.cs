// Stand-in for the maker's GIS library (TALVERIA.Core), which is not to be had. It holds only the
// members that OpenMapper and the two map pages call: servers and their services and layers, map
// envelopes, and the map URLs a server answers with. No map image is fetched here; the phone's
// BitmapImage loads the URL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TALVERIA.Core.Configuration;

namespace TALVERIA.Core.GIS
{
    public enum ServiceType
    {
        ESRI_MAPSERVER,
        IMAGE_BING
    }

    /// <summary>
    /// Panel servers zoom an envelope (levels 0 to 100); tile servers step a tile zoom level. Each
    /// has two names: X_Y is BASED_ON_PANEL and STANDARD is BASED_ON_TILE_SIZE.
    /// </summary>
    public enum ZOOM_TYPE
    {
        BASED_ON_PANEL,
        BASED_ON_TILE_SIZE,
        X_Y = BASED_ON_PANEL,
        STANDARD = BASED_ON_TILE_SIZE
    }

    public class GISEnvelope
    {
        public GISEnvelope(double minX, double maxX, double minY, double maxY)
        {
            MinX = minX;
            MaxX = maxX;
            MinY = minY;
            MaxY = maxY;
        }

        public double MinX { get; set; }
        public double MaxX { get; set; }
        public double MinY { get; set; }
        public double MaxY { get; set; }
        public string CoordinateSystem { get; set; }
        public double Width { get { return MaxX - MinX; } }
        public double Height { get { return MaxY - MinY; } }
        public double CenterX { get { return (MinX + MaxX) / 2; } }
        public double CenterY { get { return (MinY + MaxY) / 2; } }

        public GISEnvelope Zoom(double factor)
        {
            return Zoom(factor, CenterX, CenterY);
        }

        /// <summary>
        /// The envelope centred on (x, y) with width and height divided by factor, so a factor
        /// above 1 zooms in.
        /// </summary>
        public GISEnvelope Zoom(double factor, double x, double y)
        {
            double halfWidth = Width / factor / 2;
            double halfHeight = Height / factor / 2;
            return new GISEnvelope(x - halfWidth, x + halfWidth, y - halfHeight, y + halfHeight) { CoordinateSystem = CoordinateSystem };
        }
    }

    public class GISPoint
    {
        public GISPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
    }

    public class GISResponse
    {
        public GISEnvelope Envelope { get; set; }
        public double ZoomLevel { get; set; }
    }

    public class GISImageResponse : GISResponse
    {
        public string MapImageUrl { get; set; }
    }

    public class GISField
    {
        public enum SPECIAL_FIELD
        {
            NONE,
            TITLE,
            URL
        }

        public GISField(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string DisplayName { get; set; }
        public SPECIAL_FIELD SpecialField { get; set; }
    }

    public class GISLayerInfo
    {
        public GISLayerInfo(string name, string id)
        {
            Name = name;
            Id = id;
            Fields = new List<GISField>();
        }

        public string Name { get; private set; }
        public string Id { get; private set; }
        public bool IsQueryable { get; set; }
        public GISEnvelope BaseExtent { get; set; }
        public List<GISField> Fields { get; private set; }
    }

    public class GISService
    {
        public GISService(string id)
        {
            Id = id;
            Name = id;
            Description = id;
            BaseLayers = new List<GISLayerInfo>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Id { get; private set; }
        public ServiceType ServiceType { get; set; }
        public GISEnvelope BaseExtent { get; set; }
        public string Map { get; set; }
        public List<GISLayerInfo> BaseLayers { get; private set; }
    }

    /// <summary>
    /// A map server and its services. Answers arrive through the callbacks given to SetMapEvents.
    /// </summary>
    public abstract class GISServer
    {
        public delegate void RequestComplete(GISResponse response);

        /// <summary>
        /// Panel width and height in pixels of the phone's map image.
        /// </summary>
        protected const int PanelWidth = 480;
        protected const int PanelHeight = 800;

        protected RequestComplete OnMapRequestComplete;
        protected RequestComplete OnRequestError;
        protected RequestComplete OnIdentifyComplete;
        List<GISLayerInfo> _layers = new List<GISLayerInfo>();

        protected GISServer()
        {
            Services = new List<GISService>();
        }

        /// <summary>
        /// A server from a SERVER element's display, type, host and location attributes.
        /// </summary>
        public static GISServer Create(XElement server)
        {
            return ServerCollection.Create(new SERVERSERVER()
            {
                display = (string)server.Attribute("display"),
                type = (string)server.Attribute("type"),
                host = (string)server.Attribute("host"),
                location = (string)server.Attribute("location")
            });
        }

        public string Display { get; set; }
        public string Type { get; set; }
        public string Host { get; set; }
        public string Location { get; set; }
        public string Map { get; set; }
        public string Version { get; set; }
        public bool UseForm { get; set; }
        public List<GISService> Services { get; private set; }
        protected GISService ActiveService { get; private set; }
        public abstract ZOOM_TYPE ZoomType { get; }
        public virtual double MaxZoom { get { return 100; } }

        protected abstract GISService CreateService(string id);

        public GISService AddService(string name, string id, ServiceType type)
        {
            GISService service = CreateService(id);
            service.Name = name;
            service.Description = name;
            service.ServiceType = type;
            Services.Add(service);
            if (ActiveService == null)
            {
                ActiveService = service;
            }
            return service;
        }

        public GISLayerInfo AddLayer(string name, string id)
        {
            GISLayerInfo layer = new GISLayerInfo(name, id);
            _layers.Add(layer);
            return layer;
        }

        public void SetMapEvents(RequestComplete map, RequestComplete error, RequestComplete identify)
        {
            OnMapRequestComplete = map;
            OnRequestError = error;
            OnIdentifyComplete = identify;
        }

        /// <summary>
        /// Makes the service with that name or id the one maps come from; an unknown one changes
        /// nothing.
        /// </summary>
        public void SetActiveService(string nameOrId)
        {
            ActiveService = Services.FirstOrDefault(s => s.Name == nameOrId || s.Id == nameOrId) ?? ActiveService;
        }

        public void GetBaseMap()
        {
            GetMap(ActiveService.BaseExtent);
        }

        public abstract void GetMap(GISEnvelope envelope);

        public abstract void GetMap(double x, double y, double zoomLevel);

        /// <summary>
        /// Asks the server for the features at a point; false when the server cannot identify.
        /// </summary>
        public abstract bool Identify(int px, int py, double lat, double lon, GISEnvelope envelope);

        /// <summary>
        /// Metres per pixel at the equator for a 256-pixel tile zoom level.
        /// </summary>
        public void GetGroundResolution(int zoom, out double metersPerPixelX, out double metersPerPixelY)
        {
            metersPerPixelX = 2 * Math.PI * 6378137 / (256 * Math.Pow(2, zoom));
            metersPerPixelY = metersPerPixelX;
        }

        protected void RaiseMap(GISResponse response)
        {
            if (OnMapRequestComplete != null)
            {
                OnMapRequestComplete(response);
            }
        }
    }
}
