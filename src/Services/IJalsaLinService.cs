/*
 * Contract the pages use to list functionality codes and query subscription usages.
 */
using ChargebeeAdmin.Models;

namespace ChargebeeAdmin.Services
{
    public interface IJalsaLinService
    {
        Task<Functionality[]> GetFunctionalitiesAsync();

        Task<GetExceededSubscriptionsRestApiResponse> GetExceededSubscriptionUsagesAsync(GetExceededSubscriptionsRestApiRequest request);
    }
}
