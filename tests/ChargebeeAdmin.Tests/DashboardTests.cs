/*
 * Renders the Index dashboard with bUnit against RecordingJalsaLinApi. The tests check what it
 * shows from the canned one-row answer and the JSON bodies it sends. Each test owns its recorder,
 * so Bodies.Last() is the newest request, made by the latest load or click.
 */
using Bunit;
using Index = ChargebeeAdmin.Pages.Index;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ChargebeeAdmin.Tests
{
    public class DashboardTests
    {
        [Fact]
        public async Task CrossStoreTabShowsOnlyExceededRowsAndSortsByAFunctionalityColumn()
        {
            RecordingJalsaLinApi api = new RecordingJalsaLinApi();
            await using BunitContext context = api.CreateContext();
            IRenderedComponent<Index> page = context.Render<Index>();

            // WaitForAssertion retries until the asynchronous first load has rendered the row.
            page.WaitForAssertion(() => Assert.Contains("Alice Martin", page.Markup));
            JObject request = api.Bodies.Last();
            Assert.True((bool)request["OnlyExceeded"]);
            // The cross-store tab sends null here, not false.
            Assert.Equal(JTokenType.Null, request["FilterByFunctionalityStoreLevel"].Type);
            Assert.Equal(1, (int)request["PageNumber"]);
            // Alba Paris is the canned row's StoreName, so the cross-store view must not render
            // the store.
            Assert.DoesNotContain("Alba Paris", page.Markup);
            string[] cells = page.FindAll("td").Select(cell => cell.TextContent).ToArray();
            // The canned usages are 12 against a max of 10, and 5 with a null Max. They should
            // appear as 12/10 and as 5/ with nothing after the slash.
            Assert.Contains("12/10", cells);
            Assert.Contains("5/", cells);

            page.FindAll(".mud-table-sort-label").First(label => label.TextContent.Contains("NumberProducts")).Click();
            // NumberProducts is the label of code NBPROD, so sorting that column sends the code,
            // in ascending order on the Max values.
            page.WaitForAssertion(() => Assert.Equal("NBPROD", (string)api.Bodies.Last()["OrderByFunctionality"]));
            Assert.True((bool)api.Bodies.Last()["OrderByAscending"]);
            Assert.True((bool)api.Bodies.Last()["OrderByMax"]);
        }

        [Fact]
        public async Task StoreLevelTabAsksForStoreLevelLimitsAndShowsTheStore()
        {
            RecordingJalsaLinApi api = new RecordingJalsaLinApi();
            await using BunitContext context = api.CreateContext();
            IRenderedComponent<Index> page = context.Render<Index>();

            page.FindAll(".mud-tab").Last(tab => tab.TextContent.Contains("Store Level")).Click();

            // The store-level view shows the store name from the same canned row.
            page.WaitForAssertion(() => Assert.Contains("Alba Paris", page.Markup));
            JObject request = api.Bodies.Last();
            // Unlike the cross-store tab's null, this tab sends true.
            Assert.True((bool)request["FilterByFunctionalityStoreLevel"]);
            Assert.True((bool)request["OnlyExceeded"]);
        }
    }
}
