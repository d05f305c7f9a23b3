/*
 * Starts the whole site in memory with WebApplicationFactory and fetches server-rendered HTML.
 * SignIn:UserName is set per fetch, so StandInSignInHandler signs that user in, or nobody when the
 * value is empty.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace ChargebeeAdmin.Tests
{
    public class HostTests
    {
        private static async Task<string> GetPageAsync(string path, string userName)
        {
            // A fresh factory per call gives each fetch its own SignIn:UserName value. The factory
            // is disposed when the fetch ends.
            await using WebApplicationFactory<Program> factory = new WebApplicationFactory<Program>().WithWebHostBuilder(host =>
                host.ConfigureAppConfiguration((_, configuration) => configuration.AddInMemoryCollection(
                    new Dictionary<string, string> { ["SignIn:UserName"] = userName })));
            // GetStringAsync throws on a non-success status, so the signed-out case must still
            // answer with a success status and the message in the body.
            return await factory.CreateClient().GetStringAsync(path);
        }

        [Fact]
        public async Task SiteServesBothPagesToTheSignedInUser()
        {
            string dashboard = await GetPageAsync("/", "admin");
            Assert.Contains("<title>Dashboard</title>", dashboard);
            // Store Level is tab text, so finding it shows the dashboard body was rendered.
            Assert.Contains("Store Level", dashboard);
            string subscriptions = await GetPageAsync("/subscriptions", "admin");
            Assert.Contains("<title>Subscriptions</title>", subscriptions);
            Assert.Contains("Add Functionality Filter", subscriptions);
        }

        [Fact]
        public async Task NobodySignedInGetsTheNotAuthorizedMessage()
        {
            string dashboard = await GetPageAsync("/", "");
            Assert.Contains("You are not authorized to see this page.", dashboard);
            // Its absence shows that the dashboard body was withheld from the anonymous visitor.
            Assert.DoesNotContain("Store Level", dashboard);
        }
    }
}
