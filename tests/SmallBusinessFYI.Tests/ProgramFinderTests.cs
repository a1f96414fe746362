/*
 * Tests ProgramFinder directly, with one request per finder. It covers government sites,
 * opportunities with and without close dates, coordinates under a comma-decimal culture, office
 * caps and keyword matching, zip and agency filters, recommended sites, financing by specialty,
 * and grant programs. Call wires the three callbacks to the fields items, offices and error, then
 * blocks until any one of them fires. Each test then reads whichever field its request fills. The
 * last test passes an empty answer to a MainViewModel to show the lists are kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using GalleTo.Code;
using SmallBusinessFYI.Code;

namespace SmallBusinessFYI.Tests
{
    /// <summary>
    /// The rules the searches rest on, and the other forms of ProgramFinder's calls.
    /// </summary>
    public class ProgramFinderTests
    {
        /// <summary>
        /// Set by the last Call: items for an item answer, offices for an office answer and error
        /// for a failure, while the other two stay null.
        /// </summary>
        List<ISBAItem> items;
        List<DistrictOffice> offices;
        string error;

        public ProgramFinderTests()
        {
            Feeds.Use();
        }

        /// <summary>
        /// Makes one request on a finder of its own and waits for whichever answer it gives.
        /// </summary>
        void Call(Action<ProgramFinder> request)
        {
            // Clearing first keeps a value from the previous Call from being read as this call's
            // answer.
            items = null;
            offices = null;
            error = null;
            var done = new ManualResetEventSlim();
            var finder = new ProgramFinder();
            // Each callback stores its argument and releases the wait, so Call returns after the
            // first answer of any kind.
            finder.SetCallbacks(r => { items = r; done.Set(); }, r => { offices = r; done.Set(); }, r => { error = r; done.Set(); });
            request(finder);
            // The 20-second limit fails the test instead of hanging when no callback fires.
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
        }

        string[] Titles()
        {
            // Titles serves item answers only, so a reported error fails the test here.
            Assert.Null(error);
            return items.Select(i => i.Title).ToArray();
        }

        [Fact]
        public void GovernmentSitesOfAStateOrACountyAndAnEmptyCountyNameTakesTheSiteName()
        {
            Call(f => f.GetGovernmentSites("CA"));
            Assert.Equal(new[] { "Orange", "City of Irvine" }, Titles());
            // That site's county name was empty, so CountyName took the site's own name.
            Assert.Equal("City of Irvine", ((GovernmentSite)items[1]).CountyName);

            Call(f => f.GetGovernmentSites("CA", "Orange"));
            Assert.Equal(new[] { "Orange" }, Titles());
        }

        [Fact]
        public void OpportunitiesWithAndWithoutACloseDateBothArrive()
        {
            Call(f => f.GetOpportunities("solar"));
            Assert.Equal(2, Titles().Length);
            var dated = (Opportunity)items[0];
            var undated = (Opportunity)items[1];
            // A dated opportunity carries both its close date and a days_to_close count.
            Assert.Equal(new DateTime(2027, 1, 15), dated.close_date);
            Assert.Equal(32, dated.days_to_close);
            // With no close date both fields are null, and Description is an empty string rather
            // than null.
            Assert.Null(undated.close_date);
            Assert.Null(undated.days_to_close);
            Assert.Equal(string.Empty, undated.Description);

            // An empty keyword filters nothing and returns all three opportunities.
            Call(f => f.GetOpportunities(""));
            Assert.Equal(3, Titles().Length);
        }

        [Fact]
        public void CoordinatesReadTheSameUnderACommaDecimalCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. The expected values show that coordinates are
            // read the same way regardless of the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Call(f => f.GetGovernmentSites("TX"));
                Assert.Equal(30.2672, ((GovernmentSite)items.Single()).Latitude);

                Call(f => f.GetOffices(OFFICE_TYPE.sbdc, "hub"));
                Assert.Equal(-97.7446, offices.Single().field_longitude_value);
            }
            finally
            {
                // Restoring the culture in finally keeps it from leaking into later tests on this
                // thread, even when an assert fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void OfficesStopAt21AndTheKeywordMatchesTitleAddressCityNameOrProvince()
        {
            Call(f => f.GetOffices(OFFICE_TYPE.regionaloffices, null));
            // With no keyword, regional offices stop at 21.
            Assert.Equal(21, offices.Count);

            var matches = new Dictionary<string, string>
            {
                { "hub", "Austin Business Hub" },     // title
                { "80202", "Denver SBDC" },           // address (postal code)
                { "irvine", "Orange County SBDC" },   // city
                { "front range", "Denver SBDC" },     // name
                { "TX", "Austin Business Hub" },      // province
            };
            // Each pair is a keyword and the single office title it must match, with one office
            // field covered per entry.
            foreach (var match in matches)
            {
                // Call finishes within each pass, and C# gives each foreach pass its own match, so
                // the lambda sees the current pair.
                Call(f => f.GetOffices(OFFICE_TYPE.sbdc, match.Key));
                Assert.Equal(new[] { match.Value }, offices.Select(o => o.title));
            }
        }

        [Fact]
        public void AZipIsSentOnlyForOfficeTypesOtherThanRegionalOffices()
        {
            Call(f => f.GetOffices(OFFICE_TYPE.sbdc, null, "80202"));
            Assert.Equal(new[] { "Denver SBDC" }, offices.Select(o => o.title));

            // For regional offices the zip has no effect, so the list is the same 21 as with no
            // zip.
            Call(f => f.GetOffices(OFFICE_TYPE.regionaloffices, null, "02222"));
            Assert.Equal(21, offices.Count);
        }

        [Fact]
        public void AnAgencyNarrowsAwardsAndSolicitations()
        {
            // The agency narrows the two solar awards down to one.
            Call(f => f.GetAwards("solar", AGENCY.NASA));
            Assert.Equal(new[] { "Solar Sail Navigation" }, Titles());

            Call(f => f.GetSolicitations("solar", AGENCY.DOE));
            Assert.Equal(new[] { "Solar Energy Storage for Remote Sites" }, Titles());
        }

        [Fact]
        public void RecommendedSitesByMasterTermFirstThenCategory()
        {
            // When a third argument is given, the result follows it rather than Planning. With
            // Planning alone, that category decides the result.
            Call(f => f.GetRecommendedSites("solar", "Planning", "Licenses"));
            Assert.Equal(new[] { "Home-Based Office Workspace Rules" }, Titles());

            Call(f => f.GetRecommendedSites("solar", "Planning"));
            Assert.Equal(new[] { "Writing a Business Plan" }, Titles());
        }

        [Fact]
        public void LicencesOfACategoryGetRecommendedSitesAndReportAnError()
        {
            // A licence lookup for a business category ends in the error callback, so items keeps
            // the null set at the start of Call.
            Call(f => f.GetLicenseSites("CA", BUSINESS_TYPE.Office_Workspace));

            Assert.Null(items);
            Assert.NotNull(error);
        }

        [Fact]
        public void ASpecialtyWithNoStateGetsThatSpecialtysFinancing()
        {
            // With no state or county, the specialty alone selects the financing.
            Call(f => f.GetGrantLoans(null, null, SPECIALTY_TYPE.equity_financing));
            Assert.Equal(new[] { "Texas Emerging Technology Fund" }, Titles());
        }

        [Fact]
        public void NoStateGetsTheGrantPrograms()
        {
            // A null state returns the grant programs.
            Call(f => f.GetPrograms(null));
            Assert.Equal(new[] { "Solar Energy Grant Program" }, Titles());
        }

        [Fact]
        public void AnEmptyAnswerLeavesTheListsAsTheyWere()
        {
            var viewModel = new MainViewModel();
            Feeds.WaitFor(viewModel, () => viewModel.SearchWebResources("solar"), "Opportunities");

            // An opportunities search with no match returns an empty list, not null.
            Call(f => f.GetOpportunities("nomatch"));
            Assert.Empty(items);
            // onRequestComplete leaves the lists unchanged for an empty answer, so the two
            // opportunities from the solar search stay.
            viewModel.onRequestComplete(items);

            Assert.Equal(2, viewModel.Opportunities.Count);
        }
    }
}
