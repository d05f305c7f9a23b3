/*
 * Code-behind for a subscriptions page that fills two paged usage tables from the same injected
 * service: one restricted to store-level functionalities and one without that restriction.
 * Initialization loads the functionality list that new filters draw their default code from. The
 * user's search fields and functionality filters live in one shared _searchRequest, which each
 * search method reads afresh when it builds a request. The refresh methods ask the matching table
 * component to reload its server data.
 */
using ChargebeeAdmin.Components;
using ChargebeeAdmin.Models;
using ChargebeeAdmin.Services;
using Microsoft.AspNetCore.Components;
using MudBlazor ;

namespace ChargebeeAdmin.Pages
{
	[Route("/subscriptions")]
	public partial class Subscriptions : Shared.AuthorizedBody 
	{
		private List<Subscription> _subscriptions ;

		public class SearchRequest
		{
			public string CustomerName { get ; set ; }
			public string ChargebeeCustomerId { get ; set ; }
			public string ChargebeeSubscriptionId { get ; set ; }
			public string StoreId { get ; set; }
			public List<FunctionalityFilter> Functionalities { get ; set ; } = new List<FunctionalityFilter>();
		}

		/// <summary>
		/// Shared by both searches, so an edit here changes the next load of either table.
		/// </summary>
		private SearchRequest _searchRequest = new SearchRequest() ;
		
		[Inject]
		private IJalsaLinService _jalsaLinService { get ; set ; }

		private List<Functionality> _functionalities ;
		
		protected override async Task OnInitializedAsync()
		{
			Functionality[] functionalities = await _jalsaLinService.GetFunctionalitiesAsync() ;
			// Stays null until this call completes.
			_functionalities = functionalities.ToList() ;
		}

		public class FunctionalityFilter
		{
			public string FunctionalityCode { get ; set ; }
			public bool IsExceeded { get ; set ; } 
		}
		
		private SubscriptionTable _storeLevelSubscriptionTable ;
		private SubscriptionTable _crossStoreSubscriptionTable ;
		
		private async Task RefreshCrossStore()
		{
			await _crossStoreSubscriptionTable.ReloadServerData() ;
		}


		private async Task RefreshStoreLevel()
		{
			await _storeLevelSubscriptionTable.ReloadServerData() ;
		}

		/// <summary>
		/// Ordinal match on the functionality code; for Usage 3 and Limit 10 this yields "3/10",
		/// and an unmatched code yields an empty string.
		/// </summary>
		private string GetFunctionalityUsageByCode(string code, FunctionalityUsage[] functionalityUsages)
		{
			FunctionalityUsage functionalityUsage = functionalityUsages.FirstOrDefault(f => f.Functionality.Code.Equals(code)) ;
			return functionalityUsage is null ? "" : $"{functionalityUsage.Usage}/{functionalityUsage.Limit}" ;
		}
		
		
		private async Task<TableData<CustomerCurrentSubscriptionUsage>> SearchStoreLevelSubscriptions(TableState state)
		{
			// The table counts pages from 0 while the request counts from 1, so table page 0 is
			// sent as page 1. The sort label is passed as the functionality to order by.
			// OnlyExceeded is false, so rows that exceed no limit are still returned unless the
			// functionality filters narrow them.
			GetExceededSubscriptionsRestApiRequest request = new GetExceededSubscriptionsRestApiRequest()
			{
				PageSize = state.PageSize,
				PageNumber = state.Page+1,
				OrderByMax = true,
				OnlyExceeded = false,
				OrderByAscending = state.SortDirection == SortDirection.Ascending,
				OrderByFunctionality = state.SortLabel,
				FilterByFunctionalityStoreLevel = true,
				FilterByCustomerUserId = _searchRequest.ChargebeeCustomerId,
				FilterByStoreId = _searchRequest.StoreId,
				FilterByChargeBeeSubscriptionId = _searchRequest.ChargebeeSubscriptionId,
				ExceededSubscriptionFilters = new Dictionary<JalsaLinFunctionality, bool>()
			} ;
			// Enum.Parse throws when FunctionalityCode is null or names no JalsaLinFunctionality
			// member. The code is null when filters were added before the functionality list
			// loaded or the list was empty. Of two filters with the same code, the later one wins.
			foreach (FunctionalityFilter filter in _searchRequest.Functionalities)
			{
				request.ExceededSubscriptionFilters[Enum.Parse<JalsaLinFunctionality>(filter.FunctionalityCode)] = filter.IsExceeded;
			}
			GetExceededSubscriptionsRestApiResponse response =
				await _jalsaLinService.GetExceededSubscriptionUsagesAsync(request) ;
			// TotalItems carries the server's full count, not just this page, so the table can
			// size its pager.
			return new TableData<CustomerCurrentSubscriptionUsage>() { TotalItems = response.TotalCount, Items = response.SubscriptionUsages.ToArray() } ;
		}

		private async Task<TableData<CustomerCurrentSubscriptionUsage>> SearchCrossStoreSubscriptions(TableState state)
		{
			// Differs from the store-level search only by leaving out the store-level
			// functionality flag and the store id, so the StoreId search field has no effect on
			// this table.
			GetExceededSubscriptionsRestApiRequest request = new GetExceededSubscriptionsRestApiRequest()
			{
				OnlyExceeded = false,
				PageSize = state.PageSize,
				PageNumber = state.Page + 1,
				OrderByMax = true,
				OrderByFunctionality = state.SortLabel,
				OrderByAscending = state.SortDirection == SortDirection.Ascending,
				FilterByCustomerUserId = _searchRequest.ChargebeeCustomerId,
				FilterByChargeBeeSubscriptionId = _searchRequest.ChargebeeSubscriptionId,
				ExceededSubscriptionFilters = new Dictionary<JalsaLinFunctionality, bool>()
			} ;
			foreach (FunctionalityFilter filter in _searchRequest.Functionalities)
			{
				request.ExceededSubscriptionFilters[Enum.Parse<JalsaLinFunctionality>(filter.FunctionalityCode)] = filter.IsExceeded;
			}
			GetExceededSubscriptionsRestApiResponse response =
				await _jalsaLinService.GetExceededSubscriptionUsagesAsync(request) ;
			return new TableData<CustomerCurrentSubscriptionUsage>() { TotalItems = response.TotalCount, Items = response.SubscriptionUsages.ToArray() } ;
		}


		private async Task AddFunctionalityFilter()
		{
			// A new filter starts on the first loaded functionality and asks for exceeded usage.
			_searchRequest.Functionalities.Add(new FunctionalityFilter()
			{
				FunctionalityCode = _functionalities.FirstOrDefault()?.Code , 
				IsExceeded = true
			}) ;
		}

	}
}
