/*
 * Drives the Subscriptions search page through bUnit and checks the JSON bodies it posts through
 * RecordingJalsaLinApi. The page sends one request when it renders and one more on each Search
 * click. The helpers find buttons by their text, and Search waits for a new body so later asserts
 * read that search's request.
 */
using Bunit;
using ChargebeeAdmin.Pages;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ChargebeeAdmin.Tests
{
    public class SubscriptionsTests
    {
        private static void Search(IRenderedComponent<Subscriptions> page, RecordingJalsaLinApi api)
        {
            // Counting before the click lets the wait tell the new request apart from earlier
            // ones.
            int sent = api.Bodies.Count;
            page.FindAll("button").First(button => button.TextContent == "Search").Click();
            page.WaitForAssertion(() => Assert.True(api.Bodies.Count > sent));
        }

        private static void AddFunctionalityFilter(IRenderedComponent<Subscriptions> page)
        {
            // Each click adds one functionality filter row to the form.
            page.FindAll("button").First(button => button.TextContent.Contains("Add Functionality Filter")).Click();
        }

        [Fact]
        public async Task CrossStoreSearchSendsTheTypedIdsAndFunctionalityFilters()
        {
            RecordingJalsaLinApi api = new RecordingJalsaLinApi();
            await using BunitContext context = api.CreateContext();
            IRenderedComponent<Subscriptions> page = context.Render<Subscriptions>();
            page.WaitForAssertion(() => Assert.Contains("Alice Martin", page.Markup));
            // Unlike the dashboard, the first load here does not ask for exceeded rows only.
            Assert.False((bool)api.Bodies.Last()["OnlyExceeded"]);

            // On the cross-store tab, the first two text inputs are the customer id and the
            // subscription id.
            page.FindAll("input[type=text]")[0].Change("11111111-1111-1111-1111-111111111111");
            page.FindAll("input[type=text]")[1].Change("sub_001");
            AddFunctionalityFilter(page);
            // A new filter row starts on NBPROD, the first code in the catalogue.
            Assert.Equal("NBPROD", page.Find("input.mud-select-input[type=hidden]").GetAttribute("value"));
            // The second radio button switches this filter from its default true to false.
            page.FindAll("input[type=radio]")[1].Click();
            Search(page, api);

            JObject request = api.Bodies.Last();
            Assert.Equal("11111111-1111-1111-1111-111111111111", (string)request["FilterByCustomerUserId"]);
            Assert.Equal("sub_001", (string)request["FilterByChargeBeeSubscriptionId"]);
            // Cross-store searches send null here, as the dashboard does.
            Assert.Equal(JTokenType.Null, request["FilterByFunctionalityStoreLevel"].Type);
            // The filter goes out keyed by code, with the value chosen on the radio.
            Assert.True(JToken.DeepEquals(new JObject { ["NBPROD"] = false }, request["ExceededSubscriptionFilters"]));

            // Clicking the .mud-error-text element clears the filter. The next search then sends
            // an empty object rather than null.
            page.Find(".mud-error-text").Click();
            Search(page, api);
            Assert.Empty((JObject)api.Bodies.Last()["ExceededSubscriptionFilters"]);

            // Two rows on the same code give one dictionary key, so only NBPROD with the default
            // true is sent.
            AddFunctionalityFilter(page);
            AddFunctionalityFilter(page);
            Search(page, api);
            Assert.True(JToken.DeepEquals(new JObject { ["NBPROD"] = true }, api.Bodies.Last()["ExceededSubscriptionFilters"]));
        }

        [Fact]
        public async Task StoreLevelSearchAddsTheStoreIdOnStoreLevelLimits()
        {
            RecordingJalsaLinApi api = new RecordingJalsaLinApi();
            await using BunitContext context = api.CreateContext();
            IRenderedComponent<Subscriptions> page = context.Render<Subscriptions>();
            page.FindAll(".mud-tab").Last(tab => tab.TextContent.Contains("Store Level")).Click();
            page.WaitForAssertion(() => Assert.Contains("Alba Paris", page.Markup));

            // On the store-level tab, the first text input is the store id.
            page.FindAll("input[type=text]")[0].Change("22222222-2222-2222-2222-222222222222");
            AddFunctionalityFilter(page);
            AddFunctionalityFilter(page);
            Search(page, api);

            JObject request = api.Bodies.Last();
            Assert.Equal("22222222-2222-2222-2222-222222222222", (string)request["FilterByStoreId"]);
            Assert.True((bool)request["FilterByFunctionalityStoreLevel"]);
            // Exceeded-only stays false on the store-level tab too.
            Assert.False((bool)request["OnlyExceeded"]);
            Assert.True(JToken.DeepEquals(new JObject { ["NBPROD"] = true }, request["ExceededSubscriptionFilters"]));
        }
    }
}
