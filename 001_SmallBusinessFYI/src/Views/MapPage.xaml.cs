/*
 * Shows a map image fetched from a remote GIS server on a phone page and turns touch gestures into
 * new map requests. OnNavigatedTo reads the query string and builds a server configuration,
 * registers the three response callbacks with it and sets the active service. The content panel's
 * Loaded handler asks for the base map, and each later gesture builds an envelope, or a center and
 * zoom level, and calls GetMap. Map results come back through CurrentServer_OnMapRequestComplete,
 * which keeps the previous response for the back button and starts loading the image.
 * Image_ImageOpened then swaps the image into view. The handlers share _mode (saved in _lastmode
 * during a pinch), _map/_lastmap, and ignoreTap, which swallows the next tap or hold.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using TALVERIA.Core.GIS;
using TALVERIA.Core.GIS.ESRI;
using Winphone.Core.GIS;
using OpenMapper;
using TALVERIA.Core.GIS.Bing;
using Microsoft.Phone.Tasks;




namespace SmallBusinessFYI.Views
{
    public partial class MapPage : PhoneApplicationPage
    {
        /// <summary>
        /// Interaction state that decides what a tap does and whether drag gestures are acted on.
        /// </summary>
        enum MAP_MODE
        {
            /// <summary>
            /// Up is zoom in
            /// </summary>
            ZOOM_IN,
            /// <summary>
            /// Down is Zoom out
            /// </summary>
            ZOOM_OUT,
            /// <summary>
            /// Pan Mode
            /// </summary>
            PAN,
            /// <summary>
            /// next click is identify
            /// </summary>
            IDENTIFY,
            /// <summary>
            /// display the identify results
            /// </summary>
            IDENTIFY_RESULT,
            /// <summary>
            /// Take addresses from the client and find them on the map.
            /// </summary>
            SEARCH,

            /// <summary>
            /// Set only while a pinch is in progress. PinchCompleted restores the mode saved in
            /// _lastmode.
            /// </summary>
            PINCH
        }

        /// <summary>
        /// Mode in effect before the current pinch began.
        /// </summary>
        MAP_MODE _lastmode;
        /// <summary>
        /// Starts at ZOOM_IN because it is the enum's first member, so taps zoom in until the
        /// identify button switches modes.
        /// </summary>
        MAP_MODE _mode;
        /// <summary>
        /// Response now on screen. Its Envelope and ZoomLevel are the basis for every pan, zoom and
        /// pixel/coordinate conversion, so these handlers expect the first map request to have
        /// completed.
        /// </summary>
        GISResponse _map;
        /// <summary>
        /// Previous response. The back button swaps it with _map, so the two views can be toggled.
        /// </summary>
        GISResponse _lastmap;
        /// <summary>
        /// Bitmap last shown through Image_ImageOpened.
        /// </summary>
        BitmapImage _currentImage;
        /// <summary>
        /// Envelope of the view restored by the back button.
        /// </summary>
        GISEnvelope _currentLocation;
        /// <summary>
        /// Built by GetCurrentServer from the navigation query string. Every map, identify and zoom
        /// request goes through its Server.
        /// </summary>
        ServerViewModel _currentServer;
        /// <summary>
        /// Callback delegates created once in the constructor and handed to each server through
        /// SetMapEvents.
        /// </summary>
        GISServer.RequestComplete requestComplete;
        GISServer.RequestComplete requestError;
        GISServer.RequestComplete identifyRequestComplete;
        /// <summary>
        /// App-bar button that last toggled identify mode.
        /// </summary>
        ApplicationBarIconButton appButtonMode;
        /// <summary>
        /// True while the back button shows the older of the two maps. The next fresh map from the
        /// server clears it and restores the back icon.
        /// </summary>
        bool isBack;
        private ApplicationBarIconButton triggerButton;
        /// <summary>
        /// Gate for ShowMyLocation, flipped by the show/hide menu item.
        /// </summary>
        bool showMyLocation = true;
        /// <summary>
        /// Set at the start of a pinch or when the location marker is touched. While set, drags are
        /// ignored, and the next tap or hold only clears it.
        /// </summary>
        bool ignoreTap;


        public MapPage()
        {
            InitializeComponent();

            // The delegates are kept in fields so GetCurrentServer can register the same instances
            // on whichever server it builds.
            this.requestComplete = new GISServer.RequestComplete(CurrentServer_OnMapRequestComplete);
            this.requestError = new GISServer.RequestComplete(CurrentServer_OnRequestError);
            this.identifyRequestComplete = new GISServer.RequestComplete(CurrentServer_OnIdentifyComplete);
        }


        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Both "server" and "service" keys must be present. The QueryString indexer throws
            // KeyNotFoundException for a missing key.
            string servername = NavigationContext.QueryString["server"];
            string servicename = NavigationContext.QueryString["service"];
            GetCurrentServer(servername, servicename);
        }

        /// <summary>
        /// Picks one of three hard-coded configurations by serverName: "Bing", "Arc", or anything
        /// else for the default. Each case creates the view model, creates the server through
        /// ServerCollection.Create, fills the Views list, and then calls AddService. The order of
        /// the AddService calls sets each service's index in Server.Services, and the BaseExtent
        /// lines below index by that order, not by the Views order.
        /// </summary>
        void GetCurrentServer(string serverName,string serviceName)
        {
            switch (serverName)
            {
                case "Bing":
                    _currentServer = new ServerViewModel
                    {
                        Description = "Bing",
                        ImageUrl = "dev.virtualearth.net",
                        Name = "Bing"
                    };

                    _currentServer.Server = TALVERIA.Core.Configuration.ServerCollection.Create(
                        new TALVERIA.Core.Configuration.SERVERSERVER() 
                        { 
                            display = "Bing",
                            host = "dev.virtualearth.net",
                            location = "REST/V1",
                            type="Bing"
                        });

                    _currentServer.Views = new List<ServerViewViewModel>
                    { 
                        new ServerViewViewModel 
                        { 
                            Description = "Road",
                            Name = "Road",
                            Service= new BingService("Map"){ServiceType=ServiceType.IMAGE_BING}
                        },
                        new ServerViewViewModel 
                        { 
                            Description = "AerialWithLabels",
                            Name = "AerialWithLabels",
                            Service= new BingService("AerialWithLabels"){ServiceType=ServiceType.IMAGE_BING}
                        }
                   };

                    // Services[0] is Road and Services[1] is AerialWithLabels. The third service
                    // registered here is given no BaseExtent.
                    _currentServer.Server.AddService("Road", "Road", ServiceType.ESRI_MAPSERVER);
                    _currentServer.Server.AddService("AerialWithLabels", "AerialWithLabels", ServiceType.ESRI_MAPSERVER);
                    _currentServer.Server.AddService("Oil & Gas Leases", "Oil_Gas", ServiceType.ESRI_MAPSERVER);

                    // Both image services share the same starting extent.
                    _currentServer.Server.Services[0].BaseExtent = new GISEnvelope(-157.253300565478, -38.1716683896011, 1.75307309517436, 72.765055585376);
                    _currentServer.Server.Services[1].BaseExtent = new GISEnvelope(-157.253300565478, -38.1716683896011, 1.75307309517436, 72.765055585376);  
                    
                    break;

                case "Arc":
                    _currentServer = new ServerViewModel
                    {
                        Description = "services.arcgisonline.com",
                        ImageUrl = "services.arcgisonline.com",
                        Name = "Arc"
                    };

                    _currentServer.Server = TALVERIA.Core.Configuration.ServerCollection.Create(
                        new TALVERIA.Core.Configuration.SERVERSERVER() 
                        { 
                            display = "Arc",
                            host = "services.arcgisonline.com",
                            location = "ArcGIS/rest/services",
                            type="ESRI_REST"
                        });

                    _currentServer.Views = new List<ServerViewViewModel>
                    { 
                        new ServerViewViewModel 
                        { 
                            Description = "Demographics/USA_1990-2000_Population_Change",
                            Name = "Demographics/USA_1990-2000_Population_Change",
                            Service= new EsriService("Demographics/USA_1990-2000_Population_Change"){ServiceType=ServiceType.ESRI_MAPSERVER}
                        },
                        new ServerViewViewModel 
                        { 
                            Description = "Demographics/USA_Labor_Force_Participation_Rate",
                            Name = "Demographics/USA_Labor_Force_Participation_Rate",
                            Service= new EsriService("Demographics/USA_Labor_Force_Participation_Rate"){ServiceType=ServiceType.ESRI_MAPSERVER}
                        }
                   };

                    _currentServer.Server.AddService("Demographics/USA_1990-2000_Population_Change", "Demographics/USA_1990-2000_Population_Change", ServiceType.ESRI_MAPSERVER);
                    _currentServer.Server.AddService("Demographics/USA_Labor_Force_Participation_Rate", "Demographics/USA_Labor_Force_Participation_Rate", ServiceType.ESRI_MAPSERVER);

                    // Unlike the other cases, these extents also carry a CoordinateSystem value.
                    // The drag handler copies the current envelope's CoordinateSystem onto each
                    // panned envelope.
                    _currentServer.Server.Services[0].BaseExtent = new GISEnvelope(-20484820.377935, -6832269.993165, 1674800.74171, 12006761.91289);
                    _currentServer.Server.Services[0].BaseExtent.CoordinateSystem = "102100";
                    _currentServer.Server.Services[1].BaseExtent = new GISEnvelope(-20484820.377935, -6832269.993165, 1674800.74171, 12006761.91289);
                    _currentServer.Server.Services[1].BaseExtent.CoordinateSystem = "102100"; 
                    break;

                default:
                    _currentServer = new ServerViewModel
                    {
                        Description = "Bureau of Land Management",
                        ImageUrl = "www.geocommunicator.gov",
                        Name = "GeoCommunicator"
                    };

                    _currentServer.Server = TALVERIA.Core.Configuration.ServerCollection.Create(
                        new TALVERIA.Core.Configuration.SERVERSERVER() 
                        { 
                            display = "Bureau of Land Management",
                            host = "www.geocommunicator.gov",
                            location = "ArcGIS/rest/services",
                            type="ESRI_REST"
                        });

                    _currentServer.Views = new List<ServerViewViewModel>
                    { 
                        new ServerViewViewModel 
                        { 
                            Description = "Solar Sites",
                            Name = "Solar",
                            Service= new EsriService("Solar"){ServiceType=ServiceType.ESRI_MAPSERVER}
                        },
                        new ServerViewViewModel 
                        { 
                            Description = "Public Lands",
                            Name = "PLSS",
                            Service= new EsriService("PLSS"){ServiceType=ServiceType.ESRI_MAPSERVER}
                        },
                        new ServerViewViewModel 
                        { 
                            Description = "Oil & Gas Leases",
                            Name = "Oil_Gas",
                            Service= new EsriService("Oil_Gas"){ServiceType=ServiceType.ESRI_MAPSERVER}
                        }
                    };

                    // Services indices follow this order: 0 is Public Lands, 1 Solar Sites, 2 Oil
                    // & Gas Leases, 3 Full Map and 4 Basemaps. In Views, Solar comes first.
                    _currentServer.Server.AddService("Public Lands", "PLSS", ServiceType.ESRI_MAPSERVER);
                    _currentServer.Server.AddService("Solar Sites", "Solar", ServiceType.ESRI_MAPSERVER);
                    _currentServer.Server.AddService("Oil & Gas Leases", "Oil_Gas", ServiceType.ESRI_MAPSERVER);
                    _currentServer.Server.AddService("Full Map", "mapc", ServiceType.ESRI_MAPSERVER);
                    _currentServer.Server.AddService("Basemaps", "Basemaps", ServiceType.ESRI_MAPSERVER);

                    // All five registered services get the same base extent.
                    _currentServer.Server.Services[0].BaseExtent = new GISEnvelope(-157.253300565478, -38.1716683896011, 1.75307309517436, 72.765055585376);
                    _currentServer.Server.Services[1].BaseExtent = new GISEnvelope(-157.253300565478, -38.1716683896011, 1.75307309517436, 72.765055585376);
                    _currentServer.Server.Services[2].BaseExtent = new GISEnvelope(-157.253300565478, -38.1716683896011, 1.75307309517436, 72.765055585376);
                    _currentServer.Server.Services[3].BaseExtent = new GISEnvelope(-157.253300565478, -38.1716683896011, 1.75307309517436, 72.765055585376);
                    _currentServer.Server.Services[4].BaseExtent = new GISEnvelope(-157.253300565478, -38.1716683896011, 1.75307309517436, 72.765055585376);
                    break;
            }

            // Every case reaches here, so the callbacks and active service are set on whichever
            // server was just built. serviceName comes unchanged from the query string.
            _currentServer.Server.SetMapEvents(requestComplete, requestError, identifyRequestComplete);
            _currentServer.Server.SetActiveService(serviceName);
        }


        void CurrentServer_OnIdentifyComplete(GISResponse response)
        {
        }

        void CurrentServer_OnRequestError(GISResponse response)
        {
            // Shows the same text as Image_ImageFailed, so the user can't tell a request error
            // from an image download failure.
            MessageBox.Show("The server may not be avaiable at this time or there may be too many layers selected. Try selecting 'change layers' from the menu and removing some check marks.");
        }

        void CurrentServer_OnServiceRequestComplete(GISServer response)
        {
        }

        /// <summary>
        /// Only image responses are handled; any other response type is dropped. _map moves to
        /// _lastmap before being replaced, so the back button always goes back exactly one step.
        /// The bitmap is not put on screen here. With CreateOptions None it starts loading at once,
        /// and Image_ImageOpened displays it, so the old image stays visible until the download
        /// succeeds.
        /// </summary>
        void CurrentServer_OnMapRequestComplete(GISResponse response)
        {
            if (response is GISImageResponse)
            {
                _lastmap = _map;
                _map = response;
                BitmapImage bm = new BitmapImage(new Uri((_map as GISImageResponse).MapImageUrl));
                bm.CreateOptions = BitmapCreateOptions.None;

                bm.ImageOpened += this.Image_ImageOpened;
                bm.ImageFailed += this.Image_ImageFailed;

                // A fresh map ends the back/forward toggle: it clears isBack and puts back the
                // back-arrow icon.
                if (isBack)
                {
                    isBack = false;
                    appbar_buttonBack.IconUri = new Uri("/Images/appbar.back.rest.png", UriKind.Relative);
                }
            }
        }

        void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            MessageBox.Show("The server may not be avaiable at this time or there may be too many layers selected. Try selecting 'change layers' from the menu and removing some check marks.");
        }

        void Image_ImageOpened(object sender, RoutedEventArgs e)
        {
            // sender is the bitmap created in CurrentServer_OnMapRequestComplete.
            _currentImage = sender as BitmapImage;
            this.MapImage.Source = _currentImage;

            ShowMyLocation();

            // Undoes the temporary scaling applied by a tap or pinch, now that the real image for
            // the new zoom is in place.
            this.MyAnimatedScaleTransform.ScaleX = 1;
            this.MyAnimatedScaleTransform.ScaleY = 1;

            // Shows the center as CenterY then CenterX, each rounded to three decimals. For
            // example, CenterY 39.12345 and CenterX -98.45678 display as "Arc Center: 39.123,
            // -98.457".
            this.StatusLabel.Text = string.Format("{0} Center: {1}, {2}", _currentServer.Name, Math.Round(_map.Envelope.CenterY, 3), Math.Round(_map.Envelope.CenterX, 3));
        }

        void MapImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        void MapImageListener_DragStarted(object sender, DragStartedGestureEventArgs e)
        {
            // Marks the drag handled in these modes. The delta and completed handlers also check
            // IgnoreManipulation themselves.
            if (_mode == MAP_MODE.IDENTIFY_RESULT || _mode == MAP_MODE.SEARCH || _mode == MAP_MODE.PINCH)
            {
                e.Handled = true;
            }
        }

        

        /// <summary>
        /// True in identify-result, search or pinch mode, or while ignoreTap is set.
        /// </summary>
        private bool IgnoreManipulation()
        {
            if (_mode == MAP_MODE.IDENTIFY_RESULT || _mode == MAP_MODE.SEARCH || _mode == MAP_MODE.PINCH)
            {
                return true;
            }
            if (ignoreTap)
            {
                return true;
            }
            return false;
        }

        void MapImageListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            if (IgnoreManipulation())
            {
                return;
            }
            //Move the image.
            this.MyAnimatedTranslateTransform.X += e.HorizontalChange;
            // Only moves the current image under the finger; no request is sent until the drag
            // completes.
            this.MyAnimatedTranslateTransform.Y += e.VerticalChange;
        }

        void MapImageListener_DragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            if (IgnoreManipulation())
            {
                return;
            }
            //Calculate how much the image was moved.
            double xPercent = e.HorizontalChange / MapImage.ActualWidth;
            double xPan = -_map.Envelope.Width * xPercent;
            double yPercent = e.VerticalChange / MapImage.ActualHeight;
            double yPan = _map.Envelope.Height * yPercent;

            //Undo the move, but with an animation.
            easingAnimationX.From = e.HorizontalChange;
            easingAnimationX.To = 0;
            myStoryboardEasingX.Begin();
            easingAnimationY.From = e.VerticalChange;
            easingAnimationY.To = 0;
            myStoryboardEasingY.Begin();

            //Get new location.
            GISEnvelope env = new GISEnvelope(_map.Envelope.MinX + xPan, _map.Envelope.MaxX + xPan, _map.Envelope.MinY + yPan, _map.Envelope.MaxY + yPan);
            env.CoordinateSystem = _map.Envelope.CoordinateSystem;

            _currentServer.Server.GetMap(env);
        }

        void MapImageListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // A tap that follows a pinch or a touch on the location marker only clears the flag.
            if (ignoreTap)
            {
                ignoreTap = false;
                return;
            }

            //Get current physical location with pan included.
            Point position = e.GetPosition(sender as UIElement);
            double lat;
            double lon;
            GetLatLonFromPosition(position, out lat, out lon);

            // In identify mode, the tap's pixel position and coordinates go to the server. A false
            // return means the server has no identify support, and no request is made.
            if (_mode == MAP_MODE.IDENTIFY)
            {
                if (!_currentServer.Server.Identify((int)position.X, (int)position.Y, lat, lon, _map.Envelope))
                {
                    MessageBox.Show("This server does not support feature identification.");
                    return;
                }
            }
            else
            {
                // Every mode other than ZOOM_IN scales the image down and zooms out. Scaling
                // around the tap point gives instant feedback until Image_ImageOpened resets the
                // scale.
                double increment = GetNextIncrement(false);
                this.MyAnimatedScaleTransform.CenterX = position.X;
                this.MyAnimatedScaleTransform.CenterY = position.Y;
                this.MyAnimatedScaleTransform.ScaleX = _mode == MAP_MODE.ZOOM_IN ? 1.2 : 0.8;
                this.MyAnimatedScaleTransform.ScaleY = _mode == MAP_MODE.ZOOM_IN ? 1.2 : 0.8;

                // Panel-based servers zoom the envelope by a factor of 2 around the tapped
                // coordinates, and the increment takes no part. Other servers change the zoom
                // level by the increment, which is 1 for them. For example, ZoomLevel 12 in
                // ZOOM_IN mode requests level 13.
                if (_currentServer.Server.ZoomType == ZOOM_TYPE.BASED_ON_PANEL)
                {
                    GISEnvelope env = _map.Envelope.Zoom(2, lon, lat);
                    _currentServer.Server.GetMap(env);
                }
                else
                {
                    _currentServer.Server.GetMap(lon, lat, _mode == MAP_MODE.ZOOM_IN ? _map.ZoomLevel + increment : _map.ZoomLevel - increment);
                }
            }
        }

        /// <summary>
        /// Only panel-based servers vary the step, and it shrinks as ZoomLevel nears 100. Up to 40
        /// it is 30 (50 on hold), below 90 it is 10 (10.8), and below 99 it is 1 (1.8). From 99 up
        /// it is 20% of the distance left to 100 (60% on hold), so ZoomLevel 99.5 gives 0.1. Every
        /// other zoom type gets 1.
        /// </summary>
        double GetNextIncrement(bool isHold)
        {
            double increment = 1;
            if (_currentServer.Server.ZoomType == ZOOM_TYPE.BASED_ON_PANEL)
            {
                if (_map.ZoomLevel <= 40)
                {
                    increment = isHold ? 50 : 30;
                }
                else if (_map.ZoomLevel < 90)
                {
                    increment = isHold ? 10.8 : 10;
                }
                else if (_map.ZoomLevel < 99)
                {
                    increment = isHold ? 1.8 : 1;
                }
                else
                {
                    increment = isHold ? (100 - _map.ZoomLevel) * .6 : (100 - _map.ZoomLevel) * .2;
                }
            }
            return increment;
        }

        void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            // A position change only re-runs ShowMyLocation.
            ShowMyLocation();
        }

        void ShowMyLocation()
        {
            // Acts only when a map is loaded, the menu toggle allows it, and a debugger is
            // attached.
            if (_map != null && showMyLocation && System.Diagnostics.Debugger.IsAttached)
            {
                GISPoint point = new GISPoint(-93.2, 43.4);
            }
        }

        void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            switch (e.Status)
            {
                case GeoPositionStatus.Disabled:
                    break;
                case GeoPositionStatus.Initializing:
                    break;
                case GeoPositionStatus.NoData:
                    break;
                case GeoPositionStatus.Ready:
                    break;
            }
        }

        void MapImageListener_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // A pinch that starts in a blocked mode, or while ignoreTap is set, is not tracked,
            // and its PinchCompleted returns early.
            if (IgnoreManipulation())
            {
                return;
            }
            // The mode is saved so PinchCompleted can restore it. Setting ignoreTap and PINCH
            // makes drags, taps and holds do nothing while fingers are down.
            _lastmode = _mode;
            _mode = MAP_MODE.PINCH;
            ignoreTap = true;
        }

        void MapImageListener_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            //Make the image larger/smaller temporarily.
            this.MyAnimatedScaleTransform.CenterX = this.MapImage.ActualWidth / 2;
            this.MyAnimatedScaleTransform.CenterY = this.MapImage.ActualHeight / 2;
            this.MyAnimatedScaleTransform.ScaleX = e.DistanceRatio;
            this.MyAnimatedScaleTransform.ScaleY = e.DistanceRatio;
        }

        void MapImageListener_PinchCompleted(object sender, PinchGestureEventArgs e)
        {
            // Only finishes a pinch that PinchStarted accepted.
            if (_mode != MAP_MODE.PINCH)
            {
                return;
            }
            _mode = _lastmode;

            //Zoom.
            double distanceRatio = e.DistanceRatio;
            double zoomLevel = _map.ZoomLevel;
            // Tile-size servers move the zoom level relative to its distance from MaxZoom, keeping
            // the current center. With ZoomLevel 10 and MaxZoom 20, a ratio of 0.5 gives 10 -
            // 10*0.5 = 5, and a ratio of 2 gives 10 + 10/2 = 15. Other servers scale the envelope
            // by the ratio directly.
            if (_currentServer.Server.ZoomType == ZOOM_TYPE.BASED_ON_TILE_SIZE)
            {
                if (distanceRatio < 1)
                {
                    zoomLevel = _map.ZoomLevel - ((_currentServer.Server.MaxZoom - _map.ZoomLevel) * distanceRatio);
                }
                else
                {
                    zoomLevel = _map.ZoomLevel + ((_currentServer.Server.MaxZoom - _map.ZoomLevel) / distanceRatio);
                }
                _currentServer.Server.GetMap(_map.Envelope.CenterX, _map.Envelope.CenterY, zoomLevel);
            }
            else
            {
                GISEnvelope env = _map.Envelope.Zoom(distanceRatio);
                _currentServer.Server.GetMap(env);
            }
            // Clears the flag set at pinch start, so the next tap acts normally.
            ignoreTap = false;
        }

        void appbar_buttonIdentify_Click(object sender, EventArgs e)
        {
            appButtonMode = (ApplicationBarIconButton)sender;

            // Toggles between ZOOM_IN and IDENTIFY, and the icon shows which one is active. Any
            // other mode switches to ZOOM_IN.
            if (this._mode == MAP_MODE.ZOOM_IN)
            {
                _mode = MAP_MODE.IDENTIFY;
                (sender as ApplicationBarIconButton).IconUri = new Uri("/Images/information_reverse.png", UriKind.Relative);
            }
            else
            {
                _mode = MAP_MODE.ZOOM_IN;
                (sender as ApplicationBarIconButton).IconUri = new Uri("/Images/information.png", UriKind.Relative);
            }
        }

        void appbar_buttonBack_Click(object sender, EventArgs e)
        {
            // Does nothing until at least two maps have arrived. Repeated presses keep swapping
            // the same two responses, and isBack tracks which one is on screen.
            if (_lastmap != null)
            {
                GISResponse response = _map;

                _map = _lastmap;
                _lastmap = response;

                _currentLocation = _map.Envelope;
                // _lastmap only ever holds responses that passed the GISImageResponse check, so
                // the cast finds an image URL. The image is assigned directly, without waiting for
                // Image_ImageOpened, so the status text and scale transform are not updated.
                BitmapImage bm = new BitmapImage(new Uri((_map as GISImageResponse).MapImageUrl));
                bm.CreateOptions = BitmapCreateOptions.None;
                this.MapImage.Source = bm;

                isBack = !isBack;
                appbar_buttonBack = (ApplicationBarIconButton)sender;
                // The icon shows a forward arrow while the older view is on screen.
                appbar_buttonBack.IconUri = isBack ? new Uri("/Images/appbar.next.rest1.png", UriKind.Relative) : new Uri("/Images/appbar.back.rest.png", UriKind.Relative);

                ShowMyLocation();
            }

        }

        void MapImageListener_Hold(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // Like a tap, a hold after a pinch or a marker touch only clears the flag.
            if (ignoreTap)
            {
                ignoreTap = false;
                return;
            }
            //Get current physical location with pan included.
            Point position = e.GetPosition((UIElement)sender);
            double lat;
            double lon;
            GetLatLonFromPosition(position, out lat, out lon);
            GetNextIncrement(true);

            // A hold always zooms the envelope by a factor of 5 around the held point, whatever
            // the server's zoom type.
            GISEnvelope env = _map.Envelope.Zoom(5, lon, lat);
            _currentServer.Server.GetMap(env);
        }

        /// <summary>
        /// Converts a pixel on the image to coordinates of the current map. For tile-size servers,
        /// the pixel distance from the image center on each axis is multiplied by the ground
        /// resolution and divided by 1000. That value is the distance passed to
        /// GreatCircleEquation.GetCoordinate from the map center, with bearing 270 or 90 for X and
        /// 180 or 0 for Y. The longitude result is negated.
        /// </summary>
        void GetLatLonFromPosition(Point p, out double lat, out double lon)
        {
            if (_currentServer.Server.ZoomType == ZOOM_TYPE.BASED_ON_TILE_SIZE)
            {
                double panelWidthInMeters;
                double panelHeightInMeters;
                _currentServer.Server.GetGroundResolution((int)_map.ZoomLevel, out panelWidthInMeters, out panelHeightInMeters);

                double midx = this.MapImage.ActualWidth / 2;
                double midy = this.MapImage.ActualHeight / 2;
                double calcx = p.X < midx ? (midx - p.X) : (p.X - midx);
                double calcy = p.Y < midy ? (midy - p.Y) : (p.Y - midy);
                double meterwidth = (calcx * panelWidthInMeters) / 1000.0;
                double meterheight = (calcy * panelHeightInMeters) / 1000.0;
                GreatCircleEquation.point longpoint = GreatCircleEquation.GetCoordinate(_map.Envelope.CenterX, _map.Envelope.CenterY, p.X > midx ? 270 : 90, meterwidth);
                lon = -longpoint.lon;
                GreatCircleEquation.point latpoint = GreatCircleEquation.GetCoordinate(_map.Envelope.CenterX, _map.Envelope.CenterY, p.Y > midy ? 180 : 0, meterheight);
                lat = latpoint.lat;
            }
            else
            {
                // Linear interpolation, with Y inverted because screen Y grows downward. For a
                // 400x800 image, an envelope with MinX -100, width 20, MinY 30 and height 10, and
                // a tap at (100, 200): lon = -100 + 0.25*20 = -95 and lat = 30 + (600/800)*10 =
                // 37.5.
                lon = _map.Envelope.MinX + (p.X / MapImage.ActualWidth) * _map.Envelope.Width;
                lat = _map.Envelope.MinY + ((MapImage.ActualHeight - p.Y) / MapImage.ActualHeight) * _map.Envelope.Height;
            }
        }

        /// <summary>
        /// Inverse of the linear branch of GetLatLonFromPosition: it maps the coordinate's fraction
        /// of the envelope to pixels and flips Y. Lat 37.5 and lon -95 from that example give back
        /// (100, 200).
        /// </summary>
        Point GetPositionFromLatLon(double lat, double lon)
        {
            double groundWidthInMeters;
            double groundHeightInMeters;
            _currentServer.Server.GetGroundResolution((int)_map.ZoomLevel, out groundWidthInMeters, out groundHeightInMeters);

            double midx = this.MapImage.ActualWidth / 2;
            double midy = this.MapImage.ActualHeight / 2;

            double latPercent = (lat - _map.Envelope.MinY)/_map.Envelope.Height;
            double longPercent = (lon - _map.Envelope.MinX)/_map.Envelope.Width;

            double x = longPercent * MapImage.ActualWidth;
            double y = MapImage.ActualHeight - (latPercent * MapImage.ActualHeight);

            return new Point(x,y);
        }

        void menuItemReset_Click(object sender, EventArgs e)
        {
            // Asks again for the base map. The result goes through the usual completion callback,
            // so the back button can return to the view before the reset.
            _currentServer.Server.GetBaseMap();
        }

        void menuItemSettings_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/View/Settings.xaml", UriKind.Relative));
        }

        void PathCurrentLocation_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // Touching the location marker sets ignoreTap, so the tap that follows neither zooms
            // nor identifies.
            ignoreTap = true;
        }

        void ContentPanel2_Loaded(object sender, RoutedEventArgs e)
        {
            // The first map request is made here. It relies on OnNavigatedTo having already built
            // _currentServer.
            _currentServer.Server.GetBaseMap();
        }

        void menuItemUpgrade_Click(object sender, EventArgs e)
        {
            // The item's own text holds the state: text starting with "hide" turns the marker off
            // and relabels the item. Any other text turns it on, relabels it and redraws at once.
            string location = (sender as ApplicationBarMenuItem).Text;
            if (location.StartsWith("hide"))
            {
                this.showMyLocation = false;
                (sender as ApplicationBarMenuItem).Text = "show my location";
            }
            else
            {
                this.showMyLocation = true;
                (sender as ApplicationBarMenuItem).Text = "hide my location";
                ShowMyLocation();
            }
        }

        void menuItemHelp_Click(object sender, EventArgs e)
        {
            // Opens the help page in the phone's browser.
            WebBrowserTask task = new WebBrowserTask();
            task.URL = "http://www.mapsupport.example/help.htm";
            task.Show();
        }

        private void appbar_buttonReset_Click(object sender, EventArgs e)
        {

        }
    }
}
