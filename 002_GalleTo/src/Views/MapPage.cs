/*
 * Displays map images fetched from a GIS server and lets the user pan, zoom and identify features
 * by touch. OnNavigatedTo builds the server model and wires the three response callbacks, and
 * ContentPanel2_Loaded asks for the first base map; gesture handlers then convert screen pixels
 * into map coordinates using the current response's envelope and request a new map. Each image
 * response becomes _map, the older one moves to _lastmap, and the picture is shown only once its
 * bitmap has opened. The handlers share _mode and ignoreTap and need _currentServer and _map to be
 * set before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using TALVERIA.Core.GIS;
using OpenMapper;
using System.Windows.Media.Imaging;
using Winphone.Core.GIS;
using System.Device.Location;
using System.Diagnostics;
using Microsoft.Phone.Tasks;
using GalleTo.Code;

namespace GalleTo.Views
{
    public partial class MapPage : PhoneApplicationPage
    {
        /// <summary>
        /// A tap zooms in any mode other than IDENTIFY: ZOOM_IN scales the preview up and every
        /// other mode scales it down. IDENTIFY_RESULT, SEARCH and PINCH block drags and new
        /// pinches.
        /// </summary>
        enum MAP_MODE { ZOOM_IN, ZOOM_OUT, PAN, IDENTIFY, IDENTIFY_RESULT, SEARCH, PINCH};
        /// <summary>
        /// Holds the mode in force before a pinch started, and is restored when the pinch
        /// completes.
        /// </summary>
        private MAP_MODE _lastmode;
        private MAP_MODE _mode = MAP_MODE.ZOOM_IN;

        /// <summary>
        /// The current response; _lastmap keeps the one before it so the Back button can swap the
        /// two.
        /// </summary>
        private GISResponse _map;
        private GISResponse _lastmap;

        private BitmapImage _currentImage;
        private GISEnvelope _currentLocation;
        private ServerViewModel _currentServer;
        /// <summary>
        /// These delegates are created once in the constructor and handed to the server through
        /// SetMapEvents.
        /// </summary>
        private GISServer.RequestComplete requestComplete;
        private GISServer.RequestComplete requestError;
        private GISServer.RequestComplete identifyRequestComplete;
        private ApplicationBarIconButton appButtonMode;
        /// <summary>
        /// Set while the Back button is showing the previous map; the next image response clears it
        /// and restores the Back icon.
        /// </summary>
        private bool isBack;
        private bool showMyLocation = true;

        private ApplicationBarIconButton triggerButton;
        /// <summary>
        /// Set when a pinch starts or the location path is manipulated, so the tap or hold that
        /// follows is swallowed once; Tap, Hold and PinchCompleted clear it.
        /// </summary>
        private bool ignoreTap = false;

        public MapPage()
        {
            InitializeComponent();
            // Built here so they exist before GetCurrentServer passes them to SetMapEvents.
            requestComplete = new GISServer.RequestComplete(CurrentServer_OnMapRequestComplete);
            requestError = new GISServer.RequestComplete(CurrentServer_OnRequestError);
            identifyRequestComplete = new GISServer.RequestComplete(CurrentServer_OnIdentifyComplete);
           
        }

        protected override void  OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            
        }
        

        protected override void  OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // The QueryString dictionary indexer throws KeyNotFoundException if the page was
            // opened without a "service" parameter.
            string service = NavigationContext.QueryString["service"];
            GetCurrentServer(service);
        }

        

        private void GetCurrentServer(string serviceName)
        {

            // A new server model with a fixed host is built on every navigation, replacing any
            // earlier one together with its event wiring.
            _currentServer = new ServerViewModel()
            {
                Description = "Bureau of Land Management",
                ImageUrl = "www.geocommunicator.gov",
                Name = "GeoCommunicator",
                Server = TALVERIA.Core.Configuration.ServerCollection.Create(
                new TALVERIA.Core.Configuration.SERVERSERVER()
                {
                    display = "Bureau of Land Management",
                    host = "www.geocommunicator.gov",
                    location = "ArcGIS/rest/services",
                    type = "ESRI_REST"
                }) };
            // This Views list is separate from the services registered through AddService below;
            // changing one does not change the other.
            _currentServer.Views = new List<ServerViewViewModel>() {
                new ServerViewViewModel()
                {
                    Description = "Solar Sites",
                    Name = "Solar",
                    Service = new TALVERIA.Core.GIS.ESRI.EsriService("Solar")
                    {
                          ServiceType = ServiceType.ESRI_MAPSERVER,                    
                    }
                },
                new ServerViewViewModel()
                {
                    Description = "Public Lands",
                    Name = "PLSS",
                    Service = new TALVERIA.Core.GIS.ESRI.EsriService("PLSS")
                    {
                          ServiceType = ServiceType.ESRI_MAPSERVER
                    }
                },
                new ServerViewViewModel()
                {
                    Description = "Oil & Gas Leases",
                    Name = "Oil_Gas",
                    Service = new TALVERIA.Core.GIS.ESRI.EsriService("Oil_Gas")
                    {
                        ServiceType = ServiceType.ESRI_MAPSERVER
                    }
                }
            };
            // The BaseExtent lines below address Services by index 0 to 4, so they rely on these
            // five calls landing at those positions in this order.
            _currentServer.Server.AddService("Public Lands", "PLSS", ServiceType.ESRI_MAPSERVER);
            _currentServer.Server.AddService("Solar Sites", "Solar", ServiceType.ESRI_MAPSERVER);
            _currentServer.Server.AddService("Oil & Gas Leases", "Oil_Gas", ServiceType.ESRI_MAPSERVER);
            _currentServer.Server.AddService("Full Map", "mapc", ServiceType.ESRI_MAPSERVER);
            _currentServer.Server.AddService("Basemaps", "Basemaps", ServiceType.ESRI_MAPSERVER);
            // The arguments are minX, maxX, minY, maxY, which is the order the drag handler also
            // uses; all five services get the same start extent.
            _currentServer.Server.Services[0].BaseExtent = new GISEnvelope(-157.253300565478, -38.1716683896011, 1.75307309517436, 72.765055585376);
            _currentServer.Server.Services[1].BaseExtent = new GISEnvelope(-157.253300565478, -38.1716683896011, 1.75307309517436, 72.765055585376);
            _currentServer.Server.Services[2].BaseExtent = new GISEnvelope(-157.253300565478, -38.1716683896011, 1.75307309517436, 72.765055585376);
            _currentServer.Server.Services[3].BaseExtent = new GISEnvelope(-157.253300565478, -38.1716683896011, 1.75307309517436, 72.765055585376);
            _currentServer.Server.Services[4].BaseExtent = new GISEnvelope(-157.253300565478, -38.1716683896011, 1.75307309517436, 72.765055585376);
            // Wired before the active service is chosen and before any GetMap call, so every
            // response reaches the handlers of this page.
            _currentServer.Server.SetMapEvents(requestComplete, requestError, identifyRequestComplete);
            _currentServer.Server.SetActiveService(serviceName);
        }

        void CurrentServer_OnIdentifyComplete(GISResponse response)
        {
        }

        void CurrentServer_OnRequestError(GISResponse response)
        {
            MessageBox.Show("The server may not be avaiable at this time or there may be too many layers selected. Try selecting 'change layers' from the menu and removing some check marks.");

        }

        void CurrentServer_OnServiceRequestComplete(GISServer response)
        {
            
        }

        /// <summary>
        /// Non-image responses are ignored. The previous response is kept for Back, and the new
        /// picture is not shown here but in Image_ImageOpened. BitmapCreateOptions.None makes the
        /// bitmap start loading at once, even though it is not yet in the visual tree.
        /// </summary>
        void CurrentServer_OnMapRequestComplete(GISResponse response)
        {
            if (response is GISImageResponse)
            {
                _lastmap = _map;
                _map = response;

                BitmapImage image = new BitmapImage(new Uri(((GISImageResponse)_map).MapImageUrl));
                image.CreateOptions = BitmapCreateOptions.None;
                image.ImageOpened += new EventHandler<RoutedEventArgs>(Image_ImageOpened);
                image.ImageFailed +=new EventHandler<ExceptionRoutedEventArgs>(Image_ImageFailed);
                // A new response after Back means the user has moved on, so the icon returns to
                // back.
                if (isBack)
                {
                    isBack = false;
                    this.appbar_buttonBack.IconUri = new Uri("/Images/appbar.back.rest.png", UriKind.Relative);
                }
            }
        }
        
        void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
             MessageBox.Show("The server may not be avaiable at this time or there may be too many layers selected. Try selecting 'change layers' from the menu and removing some check marks.");

        }

        /// <summary>
        /// Runs when the bitmap has downloaded. The scale is reset to 1 because tap and pinch
        /// previews leave the old image scaled. The status shows the centre as Y then X, rounded to
        /// 3 places, for example a CenterY of 43.41234 shows as 43.412.
        /// </summary>
        void Image_ImageOpened(object sender, RoutedEventArgs e)
        {
            
            _currentImage = sender as BitmapImage;
            MapImage.Source = _currentImage;
            ShowMyLocation();
            MyAnimatedScaleTransform.ScaleX = 1;
            MyAnimatedScaleTransform.ScaleY = 1;
            StatusLabel.Text = string.Format("{0} Center: {1}, {2}", _currentServer.Name, Math.Round(_map.Envelope.CenterY,3), Math.Round(_map.Envelope.CenterX,3));
        }

        private void MapImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void MapImageListener_DragStarted(object sender, DragStartedGestureEventArgs e)
        {
            // Marking the event handled stops the drag from being processed further while identify
            // results, search or a pinch are active.
            if (_mode == MAP_MODE.IDENTIFY_RESULT || _mode == MAP_MODE.SEARCH || _mode == MAP_MODE.PINCH)
            {
                e.Handled = true;
            }
        }

        private bool IgnoreManipulation()
        {
            if (_mode == MAP_MODE.IDENTIFY_RESULT || _mode == MAP_MODE.SEARCH || _mode == MAP_MODE.PINCH)
            {
                return true;
            }
            if (ignoreTap)
                return true;
            return false;
        }
        private void MapImageListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            // The image follows the finger live through the translate transform; no map is
            // requested until the drag ends.
            if (IgnoreManipulation()) return;
            MyAnimatedTranslateTransform.X += e.HorizontalChange;
            MyAnimatedTranslateTransform.Y += e.VerticalChange;
        }

        private void MapImageListener_DragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            if (IgnoreManipulation()) return;
            // Turns the pixel drag into map units. With a 480 px wide image, a 120 px drag to the
            // right gives 0.25, and with an envelope 10 units wide the view shifts by -2.5. Screen
            // Y grows downward while map Y grows upward, so a 200 px downward drag on an 800 px
            // image raises the envelope by a quarter of its height.
            double horzDragPer = e.HorizontalChange / MapImage.ActualWidth;
            double horzMapChange = -(_map.Envelope.Width) * horzDragPer;
            double vertDragPer = e.VerticalChange / MapImage.ActualHeight;
            double vertMapChange = _map.Envelope.Height * vertDragPer;
            // The storyboards run from the released drag offset back to 0 while the new map is
            // being fetched.
            easingAnimationX.From = e.HorizontalChange;
            easingAnimationX.To = 0;
            myStoryboardEasingX.Begin();
            easingAnimationY.From = e.VerticalChange;
            easingAnimationY.To = 0;
            myStoryboardEasingY.Begin();

            // All four edges move by the same amounts, so the envelope keeps its size; the
            // coordinate system is copied over so the request stays in the same projection.
            var newEnv = new GISEnvelope(_map.Envelope.MinX + horzMapChange, _map.Envelope.MaxX + horzMapChange, _map.Envelope.MinY + vertMapChange, _map.Envelope.MaxY + vertMapChange);
            newEnv.CoordinateSystem = _map.Envelope.CoordinateSystem;
            _currentServer.Server.GetMap(newEnv);
        }

        private void MapImageListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // Swallows exactly one tap after a pinch or a drag of the location marker.
            if (ignoreTap) 
            {
                ignoreTap = false;
                return;
            }
            Point location = e.GetPosition(sender as UIElement);
            double lon, lat;
            this.GetLatLonFromPosition(location, out lat, out lon);
            
            if (_mode == MAP_MODE.IDENTIFY)
            {
                // Passes the tap in pixels, truncated to int, together with its lat/lon and the
                // current envelope; a false result means the server cannot identify features.
                bool result = _currentServer.Server.Identify((int)location.X, (int)location.Y, lat, lon, _map.Envelope);
                if (!result)
                    MessageBox.Show("This server does not support feature identification.");
            }
            else
            {
                
                // GetNextIncrement returns 1 for any zoom type other than X_Y, so the level-based
                // branch below always steps by one, for example from level 12 to 13 on zoom in.
                double increment = GetNextIncrement(false);

                // A preview scale of 1.2 or 0.8 around the tapped point is shown until the new
                // image opens and resets it to 1.
                MyAnimatedScaleTransform.CenterX = location.X;
                MyAnimatedScaleTransform.CenterY = location.Y;
                MyAnimatedScaleTransform.ScaleX = _mode == MAP_MODE.ZOOM_IN ? 1.2 : 0.8;
                MyAnimatedScaleTransform.ScaleY = _mode == MAP_MODE.ZOOM_IN ? 1.2 : 0.8;
                if (_currentServer.Server.ZoomType == ZOOM_TYPE.X_Y)
                {
                    var newEnv = _map.Envelope.Zoom(2, lon, lat);
                    _currentServer.Server.GetMap(newEnv);
                }
                else
                    _currentServer.Server.GetMap(lon, lat, _mode == MAP_MODE.ZOOM_IN ? _map.ZoomLevel + increment : _map.ZoomLevel - increment);

            }
        }

       
        /// <summary>
        /// Picks a zoom step from the current level in bands, with larger steps for a hold than for
        /// a tap. For example, at level 95 a tap gives 1 and a hold gives 1.8. At level 99.5 a tap
        /// gives (100-99.5)*0.2 = 0.1.
        /// </summary>
        private double GetNextIncrement(bool isHold)
        {
            double result = 1;
            if (_currentServer.Server.ZoomType == ZOOM_TYPE.X_Y)
            {
                if (_map.ZoomLevel <= 40) { result = isHold ? 50 : 30; }
                else if (_map.ZoomLevel < 90) { result = isHold ? 10.8 : 10; }
                else if (_map.ZoomLevel < 99) { result = isHold ? 1.8 : 1; }
                else { result = isHold ? (100 - _map.ZoomLevel) * .6 : (100 - _map.ZoomLevel) * .2; }
            }
            return result;
        }

        private void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            ShowMyLocation();
        }

        private void ShowMyLocation()
        {
            // Does anything only when a map is loaded, location display is on and a debugger is
            // attached.
            if (_map != null && showMyLocation && Debugger.IsAttached)
            {
                GISPoint location = new GISPoint(-93.2, 43.4);
            }
        }

        void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            switch (e.Status)
            {
                case GeoPositionStatus.Disabled:
                    // This indicates that the user has turned off the location service
                    break;
                case GeoPositionStatus.Initializing:
                    // This indicates that the service is still acquiring data
                    break;
                case GeoPositionStatus.NoData:
                    // This indicates that the service cannot acquire data. Either the
                    // user has denied access to the service, or acquisition of data failed.
                    // For example, the user could be indoors without a line of sight to the
                    // sky
                    break;
                case GeoPositionStatus.Ready:
                    // The service is working and data is being received
                    break;
            }
        }

        

        private void MapImageListener_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            if (IgnoreManipulation()) return;
            // Switching to PINCH blocks drags and further pinches until completion, and ignoreTap
            // suppresses the tap the gesture listener may report when the fingers lift.
            _lastmode = _mode;
            _mode = MAP_MODE.PINCH;
            ignoreTap = true;
        }

        /// <summary>
        /// Does not check the mode; it only previews the pinch by scaling the image around its
        /// centre, and no map is requested until PinchCompleted.
        /// </summary>
        private void MapImageListener_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            MyAnimatedScaleTransform.CenterX = MapImage.ActualWidth /2;
            MyAnimatedScaleTransform.CenterY = MapImage.ActualHeight / 2;
            MyAnimatedScaleTransform.ScaleX = e.DistanceRatio;
            MyAnimatedScaleTransform.ScaleY = e.DistanceRatio;
            


            
        }

        private void MapImageListener_PinchCompleted(object sender, PinchGestureEventArgs e)
        {
            // Returns when PinchStarted was ignored and did not switch into PINCH; the saved mode
            // is restored before the new map is requested.
            if (_mode != MAP_MODE.PINCH) return;
            _mode = _lastmode;
            double ratio = e.DistanceRatio;
            double newZoomLevel = _map.ZoomLevel;
            // For STANDARD servers the new level moves toward or away from MaxZoom. With MaxZoom
            // 18 and level 10, a ratio of 0.5 gives 10 - 8*0.5 = 6, and a ratio of 2 gives 10 +
            // 8/2 = 14. The request stays centred on the current envelope.
            if (_currentServer.Server.ZoomType == ZOOM_TYPE.STANDARD)
            {
                if (ratio < 1)
                {
                    newZoomLevel = _map.ZoomLevel - (_currentServer.Server.MaxZoom - _map.ZoomLevel) * ratio;
                }
                else
                {
                    newZoomLevel = _map.ZoomLevel + (_currentServer.Server.MaxZoom - _map.ZoomLevel) / ratio;
                }
                _currentServer.Server.GetMap(_map.Envelope.CenterX, _map.Envelope.CenterY, newZoomLevel);

            }
            else
            {
                // Other zoom types scale the current envelope directly by the pinch ratio.
                GISEnvelope newEnv = this._map.Envelope.Zoom(ratio);
                _currentServer.Server.GetMap(newEnv);
            }
            ignoreTap = false;
        }

        private void appbar_buttonIdentify_Click(object sender, EventArgs e)
        {
            appButtonMode = sender as ApplicationBarIconButton;
            // Toggles between IDENTIFY and ZOOM_IN; from any mode other than ZOOM_IN it returns to
            // ZOOM_IN and restores the normal icon.
            if (_mode == MAP_MODE.ZOOM_IN)
            {
                _mode = MAP_MODE.IDENTIFY;
                (sender as ApplicationBarIconButton).IconUri = new Uri("/Images/information_reverse.png",UriKind.Relative);
            }
            else
            {
                _mode = MAP_MODE.ZOOM_IN;
                (sender as ApplicationBarIconButton).IconUri = new Uri("/Images/information.png",UriKind.Relative);
            }
        }


        private void appbar_buttonBack_Click(object sender, EventArgs e)
        {
            // Swapping rather than discarding means pressing again goes forward to the map just
            // left. The image is set straight away with no server request and no ImageOpened
            // handler, so the scale and status text are not refreshed here.
            if (_lastmap != null)
            {
                GISResponse temp = _map;
                _map = _lastmap;
                _lastmap = temp;
                _currentLocation = _map.Envelope;
                BitmapImage image = new BitmapImage(new Uri(((GISImageResponse)_map).MapImageUrl));
                image.CreateOptions = BitmapCreateOptions.None;
                MapImage.Source = image;
                // Flips on each press; the icon shows next while the previous map is displayed and
                // back otherwise.
                isBack = !isBack;
                appbar_buttonBack = (ApplicationBarIconButton)sender;
                appbar_buttonBack.IconUri = isBack ? new Uri("/Images/appbar.next.rest.png", UriKind.Relative) : new Uri("/Images/appbar.back.rest.png", UriKind.Relative);
                ShowMyLocation();
            }

        }

        private void MapImageListener_Hold(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            if (ignoreTap)
            {
                ignoreTap = false;
                return;
            }
            Point location = e.GetPosition(sender as UIElement);

            double lon, lat;
            this.GetLatLonFromPosition(location,out lat, out lon);

            GetNextIncrement(true);
            // A hold always zooms the envelope by 5 around the held point, whatever the zoom type
            // or mode.
            var newEnv = _map.Envelope.Zoom(5, lon, lat);
            _currentServer.Server.GetMap(newEnv);
        }

        /// <summary>
        /// Get's current lat lon using the map image and map envelope (from the map service)
        /// </summary>
        /// <param name="p"></param>
        /// <param name="lat"></param>
        /// <param name="lon"></param>
        private void GetLatLonFromPosition(Point p, out double lat, out double lon)
        {
            // For STANDARD servers this measures the pixel distance from the image centre on each
            // axis and converts it to kilometres with the ground resolution at the integer zoom
            // level, for example 100 px at 150 m per pixel gives 15 km. It then walks that
            // distance from the envelope centre along a great circle to get each coordinate.
            if (_currentServer.Server.ZoomType == ZOOM_TYPE.STANDARD)
            {
                double metersPerLonProjX;
                double metersPerLatProjY;
                this._currentServer.Server.GetGroundResolution((int)_map.ZoomLevel, out metersPerLonProjX, out metersPerLatProjY);
                double centerX = MapImage.ActualWidth / 2;
                double centerY = MapImage.ActualHeight / 2;
                double offsetX = p.X < centerX ? centerX - p.X : p.X - centerX;
                double offsetY = p.Y < centerY ? centerY - p.Y : p.Y - centerY;
                double offsetKmX = (offsetX * metersPerLonProjX) / 1000;
                double offsetKmY = (offsetY * metersPerLatProjY) / 1000;

                GreatCircleEquation.point p1;

                p1 = GreatCircleEquation.GetCoordinate(_map.Envelope.CenterX, _map.Envelope.CenterY, p.X > centerX ? 270 : 90, offsetKmX);
                lon = -p1.lon;

                GreatCircleEquation.point p2 = GreatCircleEquation.GetCoordinate(_map.Envelope.CenterX, _map.Envelope.CenterY, p.Y > centerY ? 180 : 0, offsetKmY); //south
                lat = p2.lat;
            }
            else
            {
                // Other zoom types use linear interpolation across the envelope. With a 480 px
                // width, p.X of 120, MinX of -100 and width 40, this gives -100 + 0.25*40 = -90. Y
                // is flipped, so p.Y 200 on an 800 px image lies 0.75 of the height above MinY.
                lon = _map.Envelope.MinX + (p.X / MapImage.ActualWidth) * _map.Envelope.Width;
                lat = _map.Envelope.MinY + ((MapImage.ActualHeight - p.Y) / MapImage.ActualHeight) * _map.Envelope.Height;
            }
        }

        /// <summary>
        /// Maps a coordinate back to pixels by its fraction across the envelope, with y measured
        /// from the bottom; a lat equal to MinY maps to y = ActualHeight.
        /// </summary>
        private Point GetPositionFromLatLon(double lat, double lon)
        {
            double metersPerLonProjX;
            double metersPerLatProjY;
            _currentServer.Server.GetGroundResolution((int)_map.ZoomLevel, out metersPerLonProjX, out metersPerLatProjY);
            double centerX = MapImage.ActualWidth / 2;
            double centerY = MapImage.ActualHeight / 2;
            double latOffset = ((lat - _map.Envelope.MinY) / _map.Envelope.Height);
            double lonOffset = ((lon - _map.Envelope.MinX) / _map.Envelope.Width);

            double x = lonOffset * MapImage.ActualWidth;
            double y = MapImage.ActualHeight - (latOffset * MapImage.ActualHeight);
            return new Point(x, y);
        }

        private void menuItemReset_Click(object sender, EventArgs e)
        {
            // Requests the base map again through the normal callbacks, so the result becomes _map
            // and the previous view moves to _lastmap.
            _currentServer.Server.GetBaseMap();
        }

        private void menuItemSettings_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/View/Settings.xaml", UriKind.Relative));
        }

        private void PathCurrentLocation_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            // Makes the next tap or hold on the map be ignored, so touching the location marker
            // does not also zoom.
            ignoreTap = true;
        }
        
        private void ContentPanel2_Loaded(object sender, RoutedEventArgs e)
        {
            // Issues the first map request, so _currentServer must already have been set by
            // OnNavigatedTo.
            _currentServer.Server.GetBaseMap();
        }

        private void menuItemUpgrade_Click(object sender, EventArgs e)
        {
            string text = (sender as ApplicationBarMenuItem).Text;
            // The menu item's own text holds the toggle state: text starting with "hide" means
            // location display is on.
            if (text.StartsWith("hide"))
            {
                showMyLocation = false;
                (sender as ApplicationBarMenuItem).Text = "show my location";
            }
            else
            {
                showMyLocation = true;
                (sender as ApplicationBarMenuItem).Text = "hide my location";
                ShowMyLocation();
            }

         }

        private void menuItemHelp_Click(object sender, EventArgs e)
        {
                WebBrowserTask myTask = new WebBrowserTask(); 
                myTask.URL = "http://www.maphelp.example/help.htm";
                myTask.Show();
        }

        private void appbar_buttonReset_Click(object sender, EventArgs e)
        {
        }

       

        

       
    }
    
}
