/*
 * Tests OpenMapper's ServerListViewModel in several areas. Favourites are seeded from an embedded
 * file on first load, saved to favorites.xml in isolated storage and read back. Other servers are
 * fetched with keyword counts, and embedded servers are used when the download fails. Items are
 * written as XML by ItemXML and parsed back through GetOtherServers. The constructor and Dispose
 * both delete favorites.xml, so no test sees favourites left by another. Order matters: GetServers
 * must fill Items before a favourite is picked from it, and SaveFavorites must run before another
 * view model's LoadFavorites can read the file.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using OpenMapper;

namespace GalleTo.Tests
{
    /// <summary>
    /// OpenMapper's favourites and server list, and their rules. Each test starts
    /// and ends with no saved favourites file.
    /// </summary>
    public class ServerListViewModelTests : IDisposable
    {
        public ServerListViewModelTests()
        {
            Feeds.Use();
            // Clearing here as well as in Dispose removes a file left by a run that stopped before
            // Dispose was reached.
            Dispose();
        }

        public void Dispose()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // The check means DeleteFile is only called when a file exists.
            if (store.FileExists("favorites.xml"))
            {
                store.DeleteFile("favorites.xml");
            }
        }

        [Fact]
        public void FirstLoadSeedsFavoritesFromTheEmbeddedFileAndSavesThem()
        {
            var servers = new ServerListViewModel();
            // With no favorites.xml yet, LoadFavorites takes the embedded favourites and writes
            // the file, as the second assert confirms.
            servers.LoadFavorites();

            Assert.Equal(new[] { "Bureau of Land Management" }, servers.Favorites.Select(f => f.Name));
            Assert.True(IsolatedStorageFile.GetUserStoreForApplication().FileExists("favorites.xml"));
        }

        [Fact]
        public void ASavedFavoritesFileIsReadBackOnTheNextLoad()
        {
            var first = new ServerListViewModel();
            first.LoadFavorites();
            // Items must be filled first, since the new favourite is picked out of it by name.
            first.GetServers(false);
            first.Favorites.Add(first.Items.Single(i => i.Name == "ArcGIS Online Demographics"));
            first.SaveFavorites();

            var next = new ServerListViewModel();
            // A fresh view model finds the saved file and reads it instead of reseeding, so the
            // added favourite follows the seeded one.
            next.LoadFavorites();

            Assert.Equal(new[] { "Bureau of Land Management", "ArcGIS Online Demographics" }, next.Favorites.Select(f => f.Name));
            // The coordinate system of the added server's first view survives the save and reload
            // as the same string.
            Assert.Equal("102100", next.Favorites[1].Views[0].Service.BaseExtent.CoordinateSystem);
        }

        [Fact]
        public void OtherServersComeFromTheServerListServiceWithTheirKeywordCounts()
        {
            var servers = new ServerListViewModel();
            Feeds.WaitFor(servers, () => servers.GetOtherServers(false, "roads"), "Items");

            Assert.Equal(new[] { "The National Map" }, servers.Items.Select(i => i.Name));
            // Each count is formatted as word, space, count, in the order the list holds them.
            Assert.Equal(new[] { "topography 1", "roads 1" }, servers.KeywordCounts.Select(k => k.Word + " " + k.Count));
        }

        [Fact]
        public void AFailedDownloadLoadsTheEmbeddedServers()
        {
            Feeds.UseNone();
            var servers = new ServerListViewModel();
            Feeds.WaitFor(servers, () => servers.GetOtherServers(false, "roads"), "Items");

            // When the download fails, Items holds the embedded servers instead of staying empty.
            Assert.Equal(new[] { "Bureau of Land Management", "ArcGIS Online Demographics" }, servers.Items.Select(i => i.Name));
        }

        [Fact]
        public void ItemXmlWritesExtentsFormVersionAndFieldsThatReadBack()
        {
            var servers = new ServerListViewModel();
            servers.GetServers(false);
            var read = new ServerListViewModel();
            // GetOtherServers also accepts an XML string, so ItemXML's output can be fed straight
            // back to test the round trip.
            read.GetOtherServers(servers.ItemXML(), false);

            var written = servers.Items[1].Views[0].Service.BaseExtent;
            var back = read.Items[1].Views[0].Service.BaseExtent;
            // Index 1 is the second server. Its extent must come back with exactly the same four
            // doubles.
            Assert.Equal(new[] { -20484820.377935, 1674800.74171, -6832269.993165, 12006761.91289 }, new[] { written.MinX, written.MinY, written.MaxX, written.MaxY });
            Assert.Equal(new[] { written.MinX, written.MinY, written.MaxX, written.MaxY }, new[] { back.MinX, back.MinY, back.MaxX, back.MaxY });
            Assert.Equal("102100", back.CoordinateSystem);

            var form = new ServerListViewModel();
            // A hand-written server with UseForm, version and a field carrying DISPLAY and SPECIAL
            // covers attributes that the round trip above does not assert on.
            form.GetOtherServers("<SERVERS><SERVER display=\"Parcels\" type=\"ESRI_REST\" host=\"gis.example\" location=\"rest\" UseForm=\"true\" version=\"10.1\">"
                + "<SERVICE NAME=\"Parcels\" ID=\"Parcels\" ImageUrl=\"p.png\"><LAYER NAME=\"Lots\" ID=\"0\"><FIELD NAME=\"APN\" DISPLAY=\"Parcel\" SPECIAL=\"TITLE\"/></LAYER></SERVICE></SERVER></SERVERS>", false);
            var again = new ServerListViewModel();
            again.GetOtherServers(form.ItemXML(), false);
            var server = again.Items.Single().Server;
            var field = again.Items[0].Views[0].Service.BaseLayers[0].Fields.Single();
            Assert.True(server.UseForm);
            Assert.Equal("10.1", server.Version);
            // SpecialField is compared by its ToString text.
            Assert.Equal(new[] { "APN", "Parcel", "TITLE" }, new[] { field.Name, field.DisplayName, field.SpecialField.ToString() });
        }

        [Fact]
        public void AFavoriteWhoseNameIsInItemsReusesThatItem()
        {
            var servers = new ServerListViewModel();
            servers.GetServers(false);
            // The second call, with true, fills favourites. Because the favourite's name matches
            // an entry already in Items, the favourite is that same object, not a new one.
            servers.GetServers(true);

            Assert.Same(servers.Items[0], servers.Favorites.Single());
            // The shared object keeps the item's three views.
            Assert.Equal(3, servers.Favorites[0].Views.Count);
        }
    }
}
