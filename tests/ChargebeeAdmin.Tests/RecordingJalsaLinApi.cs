/*
 * Puts a handler under a real JalsaLinService for tests. CreateService wires a service to this
 * handler, and CreateContext puts such a service into a bUnit context set up for MudBlazor. Each
 * SendAsync call adds one entry to both Requests and Bodies, in the order sent.
 */
using System.Net;
using System.Text;
using Bunit;
using ChargebeeAdmin.Services;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Newtonsoft.Json.Linq;

namespace ChargebeeAdmin.Tests
{
    /// <summary>
    /// Stands for the JalsaLin REST API behind the real JalsaLinService: it records each request
    /// body and answers with the given status and body.
    /// </summary>
    public class RecordingJalsaLinApi : HttpMessageHandler
    {
        /// <summary>
        /// One customer row with a store and two usages: 12 used against a max of 10, and 5 used
        /// with no max.
        /// </summary>
        public const string OneRow = @"{""functionalities"":[],""totalCount"":1,""subscriptionUsages"":[{
            ""UserId"":""11111111-1111-1111-1111-111111111111"",""ChargebeeSubscriptionId"":{""Value"":""sub_001""},
            ""UserName"":""Alice Martin"",""CSM"":""Claire"",""Company"":""Boutique Alba"",
            ""StoreId"":""22222222-2222-2222-2222-222222222222"",""StoreName"":""Alba Paris"",
            ""SubscriptionUsages"":[{""Functionality"":0,""Current"":12,""Max"":10},{""Functionality"":20,""Current"":5,""Max"":null}]}]}";

        private readonly HttpStatusCode _status;
        private readonly string _body;

        public List<HttpRequestMessage> Requests { get; } = new List<HttpRequestMessage>();
        public List<JObject> Bodies { get; } = new List<JObject>();

        public RecordingJalsaLinApi(HttpStatusCode status = HttpStatusCode.OK, string body = OneRow)
        {
            this._status = status;
            this._body = body;
        }

        public JalsaLinService CreateService()
        {
            // Each call makes a new HttpClient, but all of them share this handler, so every
            // service records into the same lists.
            return new JalsaLinService(new HttpClient(this) { BaseAddress = new Uri("http://jalsalin.test/api/") });
        }

        public BunitContext CreateContext()
        {
            BunitContext context = new BunitContext();
            // Loose mode lets MudBlazor's JavaScript calls return default values instead of
            // failing the render.
            context.JSInterop.Mode = JSRuntimeMode.Loose;
            context.Services.AddMudServices();
            // Registered as one instance, so the pages under test record into this object.
            context.Services.AddSingleton<IJalsaLinService>(CreateService());
            // Rendered first so that MudBlazor popovers, such as select dropdowns, have a host.
            context.Render<MudPopoverProvider>();
            return context;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests.Add(request);
            // Every request must carry a JSON object body, because it is parsed before the reply
            // is built.
            Bodies.Add(JObject.Parse(await request.Content.ReadAsStringAsync(cancellationToken)));
            // A new response each call, so the same status and body can be served again.
            return new HttpResponseMessage(_status) { Content = new StringContent(_body, Encoding.UTF8, "application/json") };
        }
    }
}
