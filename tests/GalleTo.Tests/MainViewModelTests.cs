/*
 * Tests GalleTo's MainViewModel: a keyword search that fills five result lists, office loading
 * with its 21-office cap and zip filter, and how failures and empty answers change or leave the
 * lists. Each test starts a load through Feeds.WaitFor, naming the view-model properties it
 * concerns, then asserts on the view model. One test also drives a ProgramFinder directly and
 * hands its empty answer to the view model's onRequestComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalleTo.Code;

namespace GalleTo.Tests
{
    /// <summary>
    /// GalleTo's search and offices against the feed stand-in, and their rules.
    /// </summary>
    public class MainViewModelTests
    {
        public MainViewModelTests()
        {
            // xUnit builds a new instance for every test, so Feeds.Use runs before each one.
            Feeds.Use();
        }

        [Fact]
        public void SearchFillsProgramsGreensOpportunitiesSolicitationsAndAwards()
        {
            var viewModel = new MainViewModel() { Keywords = "solar" };
            // All five list names are passed, so the asserts below can read each of the five lists
            // after the wait.
            Feeds.WaitFor(viewModel, viewModel.LoadData, "Programs", "Greens", "Opportunities", "Solicitations", "Awards");

            Assert.Equal(new[] { "Solar Energy Grant Program" }, viewModel.Programs.Select(p => p.Title));
            Assert.Equal(new[] { "Solar Power for Small Business" }, viewModel.Greens.Select(g => g.Title));
            Assert.Equal(2, viewModel.Opportunities.Count);
            Assert.Equal(2, viewModel.Solicitations.Count);
            Assert.Equal(new[] { "Low-Cost Solar Cell Coatings", "Solar Sail Navigation" }, viewModel.Awards.Select(a => a.Title));
            // For awards, Description holds the company name. The abstract text sits in Award's
            // _abstract field, which is reachable only through the cast.
            Assert.Equal("SunLayer Inc.", viewModel.Awards[0].Description);
            Assert.Equal("Coatings that lower the cost of thin-film solar cells.", ((Award)viewModel.Awards[0])._abstract);

            // The second search reuses the same view model. The checks after it show that the
            // solar greens and awards do not carry over into a search that finds none.
            viewModel.Keywords = "grant";
            Feeds.WaitFor(viewModel, viewModel.LoadData, "Programs");
            Assert.Empty(viewModel.Greens);
            Assert.Empty(viewModel.Awards);
        }

        [Fact]
        public void OfficesFillAndMarkTheDataLoaded()
        {
            var viewModel = new MainViewModel();
            Feeds.WaitFor(viewModel, () => viewModel.LoadOffices(OFFICE_TYPE.districtoffices), "Offices");

            Assert.Equal(3, viewModel.Offices.Count);
            // Loading offices alone sets IsDataLoaded, because LoadData is never called in this
            // test.
            Assert.True(viewModel.IsDataLoaded);
        }

        [Fact]
        public void AFailedRequestPutsItsMessageInKeywords()
        {
            // Makes requests fail, so the load takes its error path.
            Feeds.UseNone();
            var viewModel = new MainViewModel() { Keywords = "solar" };
            // The wait is on Keywords because a failure writes its message into that property.
            Feeds.WaitFor(viewModel, () => viewModel.LoadOffices(OFFICE_TYPE.districtoffices), "Keywords");

            // The search text is replaced by the message rather than left as it was.
            Assert.NotEqual("solar", viewModel.Keywords);
            Assert.NotEmpty(viewModel.Keywords);
        }

        [Fact]
        public void OfficesStopAt21AndAZipNarrowsThem()
        {
            var viewModel = new MainViewModel();
            Feeds.WaitFor(viewModel, () => viewModel.LoadOffices(OFFICE_TYPE.regionaloffices), "Offices");
            // Regional offices come back capped at 21.
            Assert.Equal(21, viewModel.Offices.Count);

            // Adding a zip narrows the district list to a single office.
            Feeds.WaitFor(viewModel, () => viewModel.LoadOffices(OFFICE_TYPE.districtoffices, "80202"), "Offices");
            Assert.Equal(new[] { "Colorado District Office" }, viewModel.Offices.Select(o => o.title));
        }

        [Fact]
        public void AnEmptyItemAnswerLeavesTheListsWhileAnEmptyOfficeAnswerClearsOffices()
        {
            var viewModel = new MainViewModel() { Keywords = "solar" };
            Feeds.WaitFor(viewModel, viewModel.LoadData, "Greens");
            Feeds.WaitFor(viewModel, () => viewModel.LoadOffices(OFFICE_TYPE.districtoffices), "Offices");

            // A separate ProgramFinder fetches greens with no match, so the test has a real empty
            // list to pass to the view model.
            List<ISBAItem> empty = null;
            var done = new ManualResetEventSlim();
            var finder = new ProgramFinder();
            // Only the item callback is set; the office and error callbacks are null.
            finder.SetCallbacks(r => { empty = r; done.Set(); }, null, null);
            finder.GetGreen("nomatch");
            // Fails the test rather than hanging if no answer arrives within 20 seconds.
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            Assert.Empty(empty);
            // Passing the empty list to onRequestComplete must leave the one green from the solar
            // search in place.
            viewModel.onRequestComplete(empty);
            Assert.Single(viewModel.Greens);

            // By contrast, an office type whose answer is empty clears the three district offices
            // loaded above.
            Feeds.WaitFor(viewModel, () => viewModel.LoadOffices(OFFICE_TYPE.evlevia_resource_partner_offices), "Offices");
            Assert.Empty(viewModel.Offices);
        }
    }
}
