/*
 * Keeps a catalogue of map servers in Items and a separate Favorites list, fills both from XML,
 * and writes them back out as XML. The XML can come from a file in isolated storage, from embedded
 * resources or from a web query. ProcessServers is the one parsing path. It turns each SERVER
 * element into a ServerViewModel that holds a GISServer with its services, layers and fields, and
 * it tallies keywords into KeywordCounts. SaveServers and SaveLayers write the same element and
 * attribute names that ProcessServers reads, so saved output can be parsed again. After each
 * parse, PropertyChanged reports "Favorites" or "Items" so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using System.IO.IsolatedStorage;
using System.Xml;
using System.Xml.Linq;
using TALVERIA.Core.GIS;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;


namespace OpenMapper
{
    public class ServerListViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Name of the favourites file in the application's isolated store; LoadFavorites reads it
        /// and SaveFavorites overwrites it.
        /// </summary>
        const string FAVORITES = "favorites.xml";
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// All three collections start empty. Only Favorites is observable; changes to Items and
        /// KeywordCounts reach bindings only through the PropertyChanged event that ProcessServers
        /// raises.
        /// </summary>
        public ServerListViewModel()
        {
            Items = new List<ServerViewModel>();
            Favorites = new ObservableCollection<ServerViewModel>();
            KeywordCounts = new List<KeywordCount>();
        }

        #region PROPERTIES
        public ObservableCollection<ServerViewModel> Favorites { get; private set; }
        public List<ServerViewModel> Items { get; private set; }
        public List<KeywordCount> KeywordCounts { get; set; }
        #endregion

		/// <summary>
		/// Splits on commas without trimming and compares case-sensitively, so "roads, Roads" gives
		/// the two words "roads" and " Roads". Each occurrence adds one to that word's count:
		/// servers tagged "roads,rivers" and "roads" leave roads at 2 and rivers at 1. An empty
		/// list still yields one empty word, which gets counted. The split array is returned for
		/// the caller to store as the model's Keywords.
		/// </summary>
		string[] AddKeywords(string keywordList)
		{
			var sL = keywordList.Split(new char[] { ',' });
            foreach (string s in sL)
            {
                var items = this.KeywordCounts.Where(x => string.Compare(x.Word, s) == 0);
                if (items.Count() > 0)
                {
                    items.First().Count++;
                }
                else
                {
                    this.KeywordCounts.Add(new KeywordCount() { Word = s, Count = 1 });
                }
            }

            return sL;
		}

        #region PUBLIC METHODS
        /// <summary>
        /// When no favourites file exists yet, the embedded Favorites.xml seeds the list and is
        /// saved at once, so later loads read the file instead. Any exception is discarded, and the
        /// collections keep whatever was added before it.
        /// </summary>
        public void LoadFavorites()
        {
            IsolatedStorageFileStream fileStream = null;
            try
            {
                IsolatedStorageFile iFile = IsolatedStorageFile.GetUserStoreForApplication();
                if (iFile.FileExists(FAVORITES))
                {
                    fileStream = iFile.OpenFile(FAVORITES, FileMode.Open, FileAccess.Read);
                    var sr = new StreamReader(fileStream);
                    var xmlString = sr.ReadToEnd();
                    var xElement = XElement.Parse(xmlString);
                    ProcessServers(xElement,true);
                }
                else
                {
                    GetServers(true);
                    SaveFavorites();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }

        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so the file ends up holding exactly the
        /// current Favorites. Unlike LoadFavorites, failures are rethrown to the caller. The
        /// finally block closes the stream on both paths.
        /// </summary>
        public void SaveFavorites()
        {
            IsolatedStorageFileStream fileStream = null;
            try
            {
                IsolatedStorageFile iFile = IsolatedStorageFile.GetUserStoreForApplication();
                fileStream = iFile.OpenFile(FAVORITES, FileMode.Create, FileAccess.Write);
                SaveServers(fileStream, this.Favorites.ToList());

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }
        }

        /// <summary>
        /// Parses XML text supplied by the caller and merges it synchronously into Items as
        /// non-favourites; a parse failure in XElement.Parse propagates to the caller.
        /// </summary>
        internal void GetOtherServers(string xmlString, bool isTrial)
        {
            XElement xElement = XElement.Parse(xmlString);
            ProcessServers(xElement,false);
        }

        /// <summary>
        /// Starts an asynchronous download and returns before any data arrives.
        /// ProcessQueryResponse merges the result later, so callers must watch for the "Items"
        /// notification rather than read Items right away. The isTrial flag travels as the
        /// download's user state.
        /// </summary>
        public void GetOtherServers(bool isTrial,string keywords)
        {
            string url = "http://mapservice.example/OpenAtlas/omviews.ashx?isTrial=" + false + "&keywords=" + keywords;
            try
            {
                WebClient client = new WebClient();
                // The handler is attached before the download starts, so completion cannot be
                // missed.
                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(ProcessQueryResponse);
                client.DownloadStringAsync(new Uri(url), isTrial);

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Runs when the download completes. On success the response text is merged as
        /// non-favourites. On a download error the embedded Servers.xml is loaded instead, so the
        /// catalogue is not left empty. Exceptions while parsing are discarded.
        /// </summary>
        private void ProcessQueryResponse(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    XElement xTop = XElement.Parse(e.Result);
                    this.ProcessServers(xTop,false);
                }
                else
                {
                    this.GetServers(false);
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// The flag picks both the embedded file (Favorites.xml or Servers.xml) and how
        /// ProcessServers merges it, so favourites seeded here also land in Favorites.
        /// </summary>
        public void GetServers(bool isFavorites)
        {
            // read the embedded resource file

            StreamResourceInfo sr = (isFavorites?Application.GetResourceStream(new Uri(string.Format("/OpenMapper;component/{0}", "Favorites.xml"), UriKind.Relative)):
                Application.GetResourceStream(new Uri(string.Format("/OpenMapper;component/{0}", "Servers.xml"), UriKind.Relative)));
            try
            {
                XElement xTop = XElement.Load(sr.Stream);
                this.ProcessServers(xTop,isFavorites);
            }
            finally
            {
                // The resource stream is closed even when loading or parsing throws.
                if (sr != null && sr.Stream != null)
                    sr.Stream.Close();
            }

        }

        /// <summary>
        /// Writes SERVERS &gt; SERVER &gt; SERVICE &gt; LAYER &gt; FIELD. The writer is flushed but
        /// not closed, so the caller still owns the stream; ItemXML depends on this to rewind its
        /// MemoryStream afterwards.
        /// </summary>
        private void SaveServers(Stream fileStream, List<ServerViewModel> itemList)
        {
            XmlWriter xWriter = XmlWriter.Create(fileStream);
            //write our top level element
            try
            {
                xWriter.WriteStartElement("SERVERS");
                foreach (ServerViewModel model in itemList)
                {
                    xWriter.WriteStartElement("SERVER");
                    xWriter.WriteAttributeString("display", model.Server.Display);
                    xWriter.WriteAttributeString("type", model.Server.Type);
                    xWriter.WriteAttributeString("host", model.Server.Host);
                    xWriter.WriteAttributeString("ImageUrl", model.ImageUrl);
                    xWriter.WriteAttributeString("location", model.Server.Location);
                    xWriter.WriteAttributeString("map", model.Server.Map);
                    xWriter.WriteAttributeString("UseForm", model.Server.UseForm.ToString());
                    // version and keywords are written only when present, so a parse of this
                    // output leaves them unset rather than empty.
                    if (!string.IsNullOrEmpty(model.Server.Version))
                    {
                        xWriter.WriteAttributeString("version", model.Server.Version);
                    }
					if (model.Keywords != null)
					{
						// Keywords are joined with commas, the same separator AddKeywords splits
						// on.
						xWriter.WriteAttributeString("keywords", string.Join(",",model.Keywords.ToArray()));
					}
                    foreach (ServerViewViewModel v in model.Views)
                    {
                        xWriter.WriteStartElement("SERVICE");
                        xWriter.WriteAttributeString("NAME", v.Name);
                        xWriter.WriteAttributeString("TYPE", v.Service.ServiceType.ToString());
                        xWriter.WriteAttributeString("ID", v.Service.Id);
                        xWriter.WriteAttributeString("ImageUrl", v.ImageUrl);
                        // EXTENT is written as MinX,MinY,MaxX,MaxY, and WKID appears only together
                        // with an extent, which matches how ProcessServers reads them.
                        if (v.Service != null && v.Service.BaseExtent != null)
                        {
                            xWriter.WriteAttributeString("EXTENT", string.Format("{0},{1},{2},{3}", v.Service.BaseExtent.MinX, v.Service.BaseExtent.MinY, v.Service.BaseExtent.MaxX, v.Service.BaseExtent.MaxY));
                            xWriter.WriteAttributeString("WKID", v.Service.BaseExtent.CoordinateSystem);
                        }
                        if (!string.IsNullOrEmpty(v.Service.Map))
                        {
                            xWriter.WriteAttributeString("map", v.Service.Map);
                        }
                        this.SaveLayers(v, xWriter);
                        xWriter.WriteEndElement(); // "SERVICE"
                    }
                    xWriter.WriteEndElement(); // "SERVER"
                }
                xWriter.WriteEndElement(); //"SERVERS"
                xWriter.Flush();
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Writes one LAYER per base layer of the service, with a FIELD child per field. SPECIAL
        /// holds the enum name, which ProcessServers parses back without regard to case.
        /// </summary>
        private void SaveLayers(ServerViewViewModel svc, XmlWriter xWriter)
        {
            foreach (var l in svc.Service.BaseLayers)
            {
                xWriter.WriteStartElement("LAYER");
                xWriter.WriteAttributeString("NAME", l.Name);
                xWriter.WriteAttributeString("ID", l.Id);
                xWriter.WriteAttributeString("QUERYABLE", l.IsQueryable.ToString());
                if (l.BaseExtent != null)
                {

                    xWriter.WriteAttributeString("EXTENT", string.Format("{0},{1},{2},{3}", l.BaseExtent.MinX, l.BaseExtent.MinY, l.BaseExtent.MaxX, l.BaseExtent.MaxY));
                    xWriter.WriteAttributeString("WKID", l.BaseExtent.CoordinateSystem);
                }
                foreach (var f in l.Fields)
                {
                    xWriter.WriteStartElement("FIELD");
                    xWriter.WriteAttributeString("NAME", f.Name);
                    xWriter.WriteAttributeString("DISPLAY", f.DisplayName);
                    xWriter.WriteAttributeString("SPECIAL", f.SpecialField.ToString());
                    xWriter.WriteEndElement(); // "FIELD"
                }

                xWriter.WriteEndElement(); // "LAYER"
            }
        }

        #endregion

        #region PRIVATE METHODS 
        /// <summary>
        /// Finds SERVER elements at any depth. For each one it builds a model and then merges it by
        /// Name, which is the server's Display text. A non-favourite whose name already exists
        /// replaces that entry and moves it to the end of Items. A new name always goes into Items,
        /// and for favourites also into Favorites unless that name is already there. Any exception
        /// ends the loop and also skips the notification at the end.
        /// </summary>
        private void ProcessServers(XElement serverXml,bool isFavorites)
        {
            try
            {
                var serverElements = from x in serverXml.Descendants(XName.Get("SERVER"))
                            select x;

                if (serverElements.Count() > 0)
                {
                    foreach (XElement el in serverElements)
                    {
                        ServerViewModel model = new ServerViewModel();
                        GISServer server = GISServer.Create(el);
                        model.Description = server.Display;
                        model.Name = server.Display;
                        // Servers without an ImageUrl attribute fall back to a bundled default
                        // image.
                        model.ImageUrl = (el.Attribute(XName.Get("ImageUrl"))!=null?el.Attribute(XName.Get("ImageUrl")).Value:"Images/OSM.PNG");
                        model.Views = new List<ServerViewViewModel>();
                        model.Server = server;
						// bool.Parse accepts "True" or "False" in any case, which covers the text
						// that SaveServers writes with ToString.
						model.Server.UseForm = (el.Attribute(XName.Get("UseForm")) != null? bool.Parse(el.Attribute(XName.Get("UseForm")).Value):false);
					    if (el.Attribute(XName.Get("keywords")) != null)
						{  
							model.Keywords = this.AddKeywords(el.Attribute(XName.Get("keywords")).Value);
						}
                        if (el.Attribute(XName.Get("map")) != null)
                        {
                            model.Server.Map = el.Attribute(XName.Get("map")).Value;
                        }
                        if (el.Attribute(XName.Get("version")) != null)
                        {
                            model.Server.Version = el.Attribute(XName.Get("version")).Value;
                        }
                        foreach (XElement et in el.Descendants(XName.Get("SERVICE")))
                        {
                            ServerViewViewModel viewModel = new ServerViewViewModel();
                            // A SERVICE without TYPE gets the enum's default value; when present,
                            // TYPE is parsed without regard to case, and an unknown name throws.
                            ServiceType st = default(ServiceType);
                            if (et.Attribute(XName.Get("TYPE")) != null)
                            {
                                st = (ServiceType)Enum.Parse(typeof(ServiceType), et.Attribute(XName.Get("TYPE")).Value, true);
                            }
                            // NAME and ID are required here: a missing one throws and stops the
                            // rest of the parse.
                            GISService service = server.AddService(et.Attribute(XName.Get("NAME")).Value, et.Attribute(XName.Get("ID")).Value, st);
                            if (et.Attribute(XName.Get("EXTENT")) != null)
                            {
                                var extent = et.Attribute(XName.Get("EXTENT")).Value;
                                var es = extent.Split(',');
                                // The text reads MinX,MinY,MaxX,MaxY, and the constructor receives
                                // parts 0, 2, 1, 3. For "1,2,3,4" that gives 1, 3, 2, 4, i.e.
                                // MinX, MaxX, MinY, MaxY.
                                service.BaseExtent = new GISEnvelope(double.Parse(es[0]), double.Parse(es[2]), double.Parse(es[1]), double.Parse(es[3]));

                                if (et.Attribute(XName.Get("WKID")) != null)
                                {
                                    service.BaseExtent.CoordinateSystem = et.Attribute(XName.Get("WKID")).Value;
                                }
                            }
                            if (et.Attribute(XName.Get("map")) != null)
                            {
                                service.Map = et.Attribute(XName.Get("map")).Value;
                            }
                            viewModel.Name = service.Name;
                            viewModel.Description = service.Description;
                            // Unlike the server level, a service's ImageUrl has no default, so a
                            // missing attribute throws.
                            viewModel.ImageUrl = et.Attribute(XName.Get("ImageUrl")).Value;
                            viewModel.Service = service;
                            model.Views.Add(viewModel);

                            foreach (XElement l in et.Descendants(XName.Get("LAYER")))
                            {
                                // Each layer is created through the server and is also added to
                                // this service's BaseLayers, which SaveLayers later walks.
                                GISLayerInfo layerInfo = server.AddLayer(l.Attribute(XName.Get("NAME")).Value, l.Attribute(XName.Get("ID")).Value);
                                if (l.Attribute(XName.Get("EXTENT")) != null)
                                {
                                    var extent = l.Attribute(XName.Get("EXTENT")).Value;
                                    var es = extent.Split(',');
                                    // Same reordering of the four extent values as for services
                                    // above.
                                    layerInfo.BaseExtent = new GISEnvelope(double.Parse(es[0]), double.Parse(es[2]), double.Parse(es[1]), double.Parse(es[3]));
                                    if (l.Attribute(XName.Get("WKID")) != null)
                                    {
                                        layerInfo.BaseExtent.CoordinateSystem = l.Attribute(XName.Get("WKID")).Value;
                                    }
                                }
                                if (l.Attribute(XName.Get("QUERYABLE")) != null)
                                    layerInfo.IsQueryable = bool.Parse(l.Attribute(XName.Get("QUERYABLE")).Value);
                                foreach (XElement xField in l.Descendants(XName.Get("FIELD")))
                                {
                                    // A FIELD needs both NAME and DISPLAY, since either missing
                                    // attribute throws.
                                    GISField field = new GISField(xField.Attribute(XName.Get("NAME")).Value) { DisplayName = xField.Attribute(XName.Get("DISPLAY")).Value };
                                    if (xField.Attribute(XName.Get("SPECIAL")) != null)
                                    {
                                        field.SpecialField = (GISField.SPECIAL_FIELD)Enum.Parse(typeof(GISField.SPECIAL_FIELD), xField.Attribute(XName.Get("SPECIAL")).Value, true);
                                    }
                                    layerInfo.Fields.Add(field);
                                }
                                service.BaseLayers.Add(layerInfo);
                            }
                        }
                        // Items is searched after the model is fully built, so a failure inside
                        // the services leaves Items unchanged for that server.
                        var items = from m in this.Items
                                    where m.Name == model.Name
                                    select m;
                        if (items.Count() > 0)
                        {
                            if (!isFavorites)
                            {
                                this.Items.Remove(items.First());
                                this.Items.Add(model);
                            }
                            else
                            {
                                // A favourite whose name is already in Items reuses that existing
                                // instance, so Items and Favorites hold the same object. The
                                // favourite's own parsed definition is dropped. A name already in
                                // Favorites is not added again.
                                if (!this.Favorites.Any(m => m.Name == model.Name))
                                    this.Favorites.Add(items.First());
                            }
                        }
                        else
                        {
                            this.Items.Add(model);
                            if (isFavorites)
                            {
                                items = from m in this.Favorites where m.Name == model.Name select m;
                                if (items.Count() == 0)
                                    this.Favorites.Add(model);
                            }
                        }
                    }
                }
                // Only the collection that this call was merging into is reported, even though
                // favourites parsing can also add to Items.
                if (isFavorites)
                    this.NotifyPropertyChanged("Favorites");
                else
                    this.NotifyPropertyChanged("Items");

            }
            catch(Exception)
            {
            }
        }
        #endregion

        #region PRIVATE ROUTINES
        /// <summary>
        /// Copying the handler is not done here, so the null check and the call read the event
        /// field separately.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Serialises Items in the same format as the favourites file. Because SaveServers leaves
        /// the stream open, the position can be reset to 0 and the text read back. The result can
        /// be fed to GetOtherServers(string, bool).
        /// </summary>
        internal string ItemXML()
        {
            MemoryStream ms = new MemoryStream();
            this.SaveServers(ms, this.Items);
            ms.Position = 0;
            var sr = new StreamReader(ms);
            return sr.ReadToEnd();
        }
    }
}
