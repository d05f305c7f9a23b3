/*
 * Tests JalsaLinService on its own, through an HttpClient backed by RecordingJalsaLinApi. The
 * tests cover the locally built functionality catalogue, the shape of the outgoing POST, reading
 * of the canned OneRow answer, and the failure path.
 */
using System.Net;
using ChargebeeAdmin.Models;
using Xunit;

namespace ChargebeeAdmin.Tests
{
    public class JalsaLinServiceTests
    {
        [Fact]
        public async Task FunctionalityCatalogueListsEveryCodeWithItsDisplayNameAndTurnsCodesBack()
        {
            // No request is made here; the recorder only supplies the service.
            Functionality[] functionalities = await new RecordingJalsaLinApi().CreateService().GetFunctionalitiesAsync();

            // The catalogue has one entry for each value Enum.GetValues returns, which is 29 here.
            Assert.Equal(29, functionalities.Length);
            Assert.Equal("NBPROD", functionalities[0].Code);
            Assert.Equal("NumberProducts", functionalities[0].Label);
            Assert.Contains(functionalities, f => f.Code == "INTER" && f.Label == "International store enabled");
            // Each code round-trips: parsing Code back gives the same member name.
            Assert.All(functionalities, f => Assert.Equal(f.Code, f.Code.GetJalsaLinFunctionality().ToString()));
            // An unrecognised code falls back to NBPROD instead of throwing.
            Assert.Equal(JalsaLinFunctionality.NBPROD, "unknown".GetJalsaLinFunctionality());
        }

        [Fact]
        public async Task RequestGoesOutAsJsonAndTheAnswerIsReadByItsJsonNames()
        {
            RecordingJalsaLinApi api = new RecordingJalsaLinApi();
            GetExceededSubscriptionsRestApiResponse response = await api.CreateService().GetExceededSubscriptionUsagesAsync(
                new GetExceededSubscriptionsRestApiRequest
                {
                    PageSize = 10,
                    ExceededSubscriptionFilters = new Dictionary<JalsaLinFunctionality, bool> { [JalsaLinFunctionality.MAXSTORES] = true }
                });

            Assert.Equal(HttpMethod.Post, api.Requests[0].Method);
            // The base address ends in a slash, so subscriptions/exceeded lands after /api/.
            Assert.Equal("http://jalsalin.test/api/subscriptions/exceeded", api.Requests[0].RequestUri.ToString());
            Assert.Equal("application/json", api.Requests[0].Content.Headers.ContentType.MediaType);
            Assert.Equal(10, (int)api.Bodies[0]["PageSize"]);
            // The dictionary key goes out as the member name MAXSTORES, not as its number.
            Assert.True((bool)api.Bodies[0]["ExceededSubscriptionFilters"]["MAXSTORES"]);
            // The recorder ignores the request and always answers with OneRow, so these checks
            // cover reading only, not filtering.
            Assert.Equal(1, response.TotalCount);
            CustomerCurrentSubscriptionUsage row = Assert.Single(response.SubscriptionUsages);
            // OneRow's top-level keys are camelCase and its row keys are PascalCase. Newtonsoft
            // matches member names without regard to case, so both forms are read.
            Assert.Equal("sub_001", row.ChargebeeSubscriptionId.Value);
            Assert.Equal("Alice Martin", row.UserName);
            Assert.Equal("Claire", row.CSM);
            // In OneRow the second usage has Functionality 20 and a null Max. The test expects 20
            // to read as MAXSTORES.
            Assert.Null(row.SubscriptionUsages[1].Max);
            Assert.Equal(JalsaLinFunctionality.MAXSTORES, row.SubscriptionUsages[1].Functionality);
        }

        [Fact]
        public async Task AnswerWithAFailureStatusIsAnError()
        {
            // A 500 reply with an empty JSON object must still throw, because the status is
            // checked before any parsing.
            RecordingJalsaLinApi api = new RecordingJalsaLinApi(HttpStatusCode.InternalServerError, "{}");

            await Assert.ThrowsAsync<HttpRequestException>(
                () => api.CreateService().GetExceededSubscriptionUsagesAsync(new GetExceededSubscriptionsRestApiRequest()));
        }
    }
}
