// Stand-in for the JalsaLin REST API, which can't be had here. It answers POST /subscriptions/exceeded
// by filtering, ordering and paging the rows of subscriptions.json, and listens on
// http://localhost:5080 unless --urls says otherwise.
using ChargebeeAdmin.Models;
using Newtonsoft.Json;

WebApplication app = WebApplication.CreateBuilder(args).Build();
CustomerCurrentSubscriptionUsage[] rows = JsonConvert.DeserializeObject<CustomerCurrentSubscriptionUsage[]>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "subscriptions.json")));

static bool Matches(string filter, string value)
{
    return string.IsNullOrEmpty(filter) || string.Equals(filter, value, StringComparison.OrdinalIgnoreCase);
}

static CurrentAndMaxSubscriptionUsages UsageOf(CustomerCurrentSubscriptionUsage row, JalsaLinFunctionality functionality)
{
    return row.SubscriptionUsages.FirstOrDefault(usage => usage.Functionality == functionality);
}

static bool IsExceeded(CurrentAndMaxSubscriptionUsages usage)
{
    return usage?.Current != null && usage.Max != null && usage.Current > usage.Max;
}

app.MapPost("/subscriptions/exceeded", async (HttpRequest httpRequest) =>
{
    GetExceededSubscriptionsRestApiRequest request = JsonConvert.DeserializeObject<GetExceededSubscriptionsRestApiRequest>(
        await new StreamReader(httpRequest.Body).ReadToEndAsync());
    IEnumerable<CustomerCurrentSubscriptionUsage> matches = rows
        .Where(row => (row.StoreId != null) == (request.FilterByFunctionalityStoreLevel == true))
        .Where(row => Matches(request.FilterByCustomerUserId, row.UserId.ToString()))
        .Where(row => Matches(request.FilterByChargeBeeSubscriptionId, row.ChargebeeSubscriptionId.Value))
        .Where(row => Matches(request.FilterByStoreId, row.StoreId?.ToString()))
        .Where(row => request.OnlyExceeded != true || row.SubscriptionUsages.Any(IsExceeded))
        .Where(row => (request.ExceededSubscriptionFilters ?? new Dictionary<JalsaLinFunctionality, bool>())
            .All(filter => IsExceeded(UsageOf(row, filter.Key)) == filter.Value));
    if (!string.IsNullOrEmpty(request.OrderByFunctionality))
    {
        JalsaLinFunctionality functionality = request.OrderByFunctionality.GetJalsaLinFunctionality();
        Func<CustomerCurrentSubscriptionUsage, int?> value = row => request.OrderByMax == true
            ? UsageOf(row, functionality)?.Max
            : UsageOf(row, functionality)?.Current;
        IOrderedEnumerable<CustomerCurrentSubscriptionUsage> valuesFirst = matches.OrderBy(row => value(row) is null);
        matches = request.OrderByAscending == true ? valuesFirst.ThenBy(value) : valuesFirst.ThenByDescending(value);
    }
    List<CustomerCurrentSubscriptionUsage> all = matches.ToList();
    int pageSize = request.PageSize ?? all.Count;
    CustomerCurrentSubscriptionUsage[] page = all.Skip(((request.PageNumber ?? 1) - 1) * pageSize).Take(pageSize).ToArray();
    GetExceededSubscriptionsRestApiResponse response = new GetExceededSubscriptionsRestApiResponse
    {
        TotalCount = all.Count,
        SubscriptionUsages = page,
        Functionalities = page.SelectMany(row => row.SubscriptionUsages).Select(usage => usage.Functionality).Distinct()
            .Select(functionality => new JalsaLinFunctionalityCodeAndName(functionality, functionality.GetFunctionalityName()))
            .ToArray()
    };
    return Results.Content(JsonConvert.SerializeObject(response), "application/json");
});

app.Run(app.Configuration["urls"] ?? "http://localhost:5080");
