/*
 * Implements IJalsaLinService over the injected HttpClient. The functionality list is built
 * locally from the JalsaLinFunctionality enum with no HTTP call. The usage query is posted as
 * Newtonsoft JSON, and the reply is read back the same way.
 */
using System.Text;
using ChargebeeAdmin.Models;
using Newtonsoft.Json;

namespace ChargebeeAdmin.Services
{
    public class JalsaLinService : IJalsaLinService
    {
        private readonly HttpClient _httpClient;

        public JalsaLinService(HttpClient httpClient)
        {
            this._httpClient = httpClient;
        }

        public Task<Functionality[]> GetFunctionalitiesAsync()
        {
            // Enum.GetValues returns members sorted by underlying value. Each Code is the member
            // name and each Label comes from GetFunctionalityName.
            Functionality[] functionalities = Enum.GetValues<JalsaLinFunctionality>()
                .Select(functionality => new Functionality(functionality.ToString(), functionality.GetFunctionalityName()))
                .ToArray();
            return Task.FromResult(functionalities);
        }

        public async Task<GetExceededSubscriptionsRestApiResponse> GetExceededSubscriptionUsagesAsync(GetExceededSubscriptionsRestApiRequest request)
        {
            StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _httpClient.PostAsync("subscriptions/exceeded", content);
            // Any non-success status throws HttpRequestException before the body is read.
            response.EnsureSuccessStatusCode();
            string body = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<GetExceededSubscriptionsRestApiResponse>(body);
        }
    }
}
