/*
 * Tests SmallBusinessFYI's MainViewModel across five loads. A federal search fills GrantLoans and
 * Awards, and a state load fills four lists. A web-resource search fills four more, offices are
 * filtered by keyword, and failures are reported through ErrorMessage. Each load runs through
 * Feeds.WaitFor with the properties it concerns, and the asserts then read the lists.
 */
using System.Linq;
using SmallBusinessFYI;

namespace SmallBusinessFYI.Tests
{
    /// <summary>
    /// The view model's searches against the feed stand-in.
    /// </summary>
    public class MainViewModelTests
    {
        public MainViewModelTests()
        {
            // Runs before every test, since xUnit builds the class anew for each one.
            Feeds.Use();
        }

        [Fact]
        public void FederalSearchFillsTheFederalListAndTheKeywordsAwards()
        {
            var viewModel = new MainViewModel();
            Feeds.WaitFor(viewModel, () => viewModel.LoadFederalData("solar"), "GrantLoans", "Awards");

            Assert.Equal(new[] { "SBA Microloan Program", "Small Business Innovation Research" }, viewModel.GrantLoans.Select(g => g.Title));
            Assert.Equal(new[] { "Low-Cost Solar Cell Coatings", "Solar Sail Navigation" }, viewModel.Awards.Select(a => a.Title));

            // A search with no match, waited on through GrantLoans only, must also empty the
            // Awards left by the solar search.
            Feeds.WaitFor(viewModel, () => viewModel.LoadFederalData("nomatch"), "GrantLoans");
            Assert.Empty(viewModel.Awards);
        }

        [Fact]
        public void StateDataFillsThatStatesFinancingLicencesSitesAndPrograms()
        {
            var viewModel = new MainViewModel();
            // The state code alone drives all four lists, and each is expected to hold one entry
            // for that state.
            Feeds.WaitFor(viewModel, () => viewModel.LoadStateData("TX"), "GrantLoans", "LicenseSites", "GovernmentSites", "Programs");

            Assert.Equal(new[] { "Texas Emerging Technology Fund" }, viewModel.GrantLoans.Select(g => g.Title));
            Assert.Equal(new[] { "Texas Sales and Use Tax Permit" }, viewModel.LicenseSites.Select(l => l.Title));
            Assert.Equal(new[] { "Travis" }, viewModel.GovernmentSites.Select(s => s.Title));
            Assert.Equal(new[] { "Clean Fleet Tax Credit" }, viewModel.Programs.Select(p => p.Title));
        }

        [Fact]
        public void WebResourcesFillSitesGreensOpportunitiesAndSolicitations()
        {
            var viewModel = new MainViewModel();
            Feeds.WaitFor(viewModel, () => viewModel.SearchWebResources("solar"), "RecommendedSites", "Greens", "Opportunities", "Solicitations");

            Assert.Equal(new[] { "Go Solar: A Guide for Small Business" }, viewModel.RecommendedSites.Select(s => s.Title));
            Assert.Equal(new[] { "Solar Power for Small Business" }, viewModel.Greens.Select(g => g.Title));
            // Opportunities and solicitations keep the order in which the search returns them.
            Assert.Equal(new[] { "Solar Panel Installation Services", "Solar Farm Maintenance" }, viewModel.Opportunities.Select(o => o.Title));
            Assert.Equal(new[] { "Solar Energy Storage for Remote Sites", "Solar Weather Forecasting" }, viewModel.Solicitations.Select(s => s.Title));
        }

        [Fact]
        public void OfficesAreFilteredByTheKeyword()
        {
            var viewModel = new MainViewModel();
            // Written as Code.OFFICE_TYPE because the type lives in SmallBusinessFYI.Code, which
            // this file does not import.
            Feeds.WaitFor(viewModel, () => viewModel.LoadOffices(Code.OFFICE_TYPE.sbdc, "hub"), "Offices");

            Assert.Equal(new[] { "Austin Business Hub" }, viewModel.Offices.Select(o => o.title));
            // Loading offices alone sets IsOfficeDataLoaded.
            Assert.True(viewModel.IsOfficeDataLoaded);
        }

        [Fact]
        public void AFailedRequestSetsErrorMessage()
        {
            Feeds.UseNone();
            var viewModel = new MainViewModel();
            Feeds.WaitFor(viewModel, () => viewModel.LoadOffices(Code.OFFICE_TYPE.sbdc, null), "ErrorMessage");

            Assert.NotEmpty(viewModel.ErrorMessage);
            // A failure leaves Offices empty.
            Assert.Empty(viewModel.Offices);

            // Repeating the failing load and waiting on ErrorMessage again checks that a second
            // failure is reported as well as the first.
            Feeds.WaitFor(viewModel, () => viewModel.LoadOffices(Code.OFFICE_TYPE.sbdc, null), "ErrorMessage");
        }
    }
}
