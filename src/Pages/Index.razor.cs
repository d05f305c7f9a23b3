/*
 * Serves the root-route dashboard page to authorized users, listing subscriptions whose usage
 * exceeds quota. On initialization it loads the functionality list from the injected service. The
 * render tree builds a grid with two tabs, each holding a SubscriptionTable that pulls its rows on
 * demand through a server-data callback. Both callbacks turn the table's paging and sorting state
 * into an exceeded-usage request; they differ only in the store-level filter. A separate method
 * fills a pie chart config from data and label arrays.
 */
using ChargebeeAdmin.Components;
using ChargebeeAdmin.Models;
using ChargebeeAdmin.Services;
using ChargebeeAdmin.Shared;
using ChartJs.Blazor;
using ChartJs.Blazor.PieChart;
using ChartJs.Blazor.Util;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ChargebeeAdmin.Pages;

[Route("/")]
public class Index : AuthorizedBody
{

    /// <summary>
    /// Replaced with a fresh object by every BuildPieChart call, so datasets and labels from an
    /// earlier build never pile up.
    /// </summary>
    private PieConfig _config;
    private Chart _chart;
    /// <summary>
    /// One slice per value; each value also gets its own random color in BuildPieChart.
    /// </summary>
    private double[] _pieChartData;
    /// <summary>
    /// Added to the chart in array order, so label i belongs to value i of the data array.
    /// </summary>
    private string[] _pieChartLabels;
    /// <summary>
    /// Set by Blazor injection; every table row and functionality comes through this service.
    /// </summary>
    [Inject] private IJalsaLinService _jalsaLinService { get; set; }
    
    private List<Subscription> _subscriptions;
    
    /// <summary>
    /// Null until OnInitializedAsync finishes, so a render that happens while the service call is
    /// pending passes null to both tables.
    /// </summary>
    private List<Functionality> _functionalities;
    
    protected override async Task OnInitializedAsync()
    {
        Functionality[] functionalities = await _jalsaLinService.GetFunctionalitiesAsync();
        _functionalities = functionalities.ToList();

    }
    /// <summary>
    /// MudBlazor's Page is zero-based and the request's PageNumber is one-based: Page 0 with
    /// PageSize 10 becomes PageNumber 1. Any sort direction other than Ascending, including none,
    /// maps to OrderByAscending false.
    /// </summary>
    private async Task<TableData<CustomerCurrentSubscriptionUsage>> GetCrossStoreSubscriptions(TableState state)
    {
        System.Console.WriteLine(state.SortLabel);
        GetExceededSubscriptionsRestApiRequest request = new GetExceededSubscriptionsRestApiRequest
        {
            OnlyExceeded = true,
            PageSize = state.PageSize,
            PageNumber = state.Page + 1,
            OrderByMax = true,
            OrderByFunctionality = state.SortLabel,
            OrderByAscending = state.SortDirection == SortDirection.Ascending
        };
        GetExceededSubscriptionsRestApiResponse response
            = await _jalsaLinService.GetExceededSubscriptionUsagesAsync(request);

        // TotalItems drives the table's pager, while Items holds only the requested page.
        return new TableData<CustomerCurrentSubscriptionUsage>
        {
            TotalItems = response.TotalCount,
            Items = response.SubscriptionUsages.ToArray()
        };
    }
    
    /// <summary>
    /// Matches the cross-store callback except that FilterByFunctionalityStoreLevel narrows results
    /// to store-level functionalities.
    /// </summary>
    private async Task<TableData<CustomerCurrentSubscriptionUsage>> GetStoreLevelSubscriptions(TableState state)
    {
        GetExceededSubscriptionsRestApiRequest request = new GetExceededSubscriptionsRestApiRequest
        {
            OnlyExceeded = true,
            PageSize = state.PageSize,
            PageNumber = state.Page + 1,
            OrderByMax = true,
            OrderByFunctionality = state.SortLabel,
            OrderByAscending = state.SortDirection == SortDirection.Ascending,
            FilterByFunctionalityStoreLevel = true
        };
        GetExceededSubscriptionsRestApiResponse response
            = await _jalsaLinService.GetExceededSubscriptionUsagesAsync(request);

        return new TableData<CustomerCurrentSubscriptionUsage>
        {
            TotalItems = response.TotalCount,
            Items = response.SubscriptionUsages.ToArray()
        };
    }
    /// <summary>
    /// Expects both chart arrays to be set: a null data array makes Select throw, and null labels
    /// fail in the foreach. No step here awaits anything.
    /// </summary>
    private async Task BuildPieChart()
    {
        _config = new PieConfig
        {
            Options = new PieOptions
            {
                Responsive = true,
                Title = new()
                {
                    Display = true,
                    Text = "Exceeded quota functionalities"
                }
            }
        };

        // The color array comes from the same data array, so its length matches the number of
        // slices.
        PieDataset dataset = new PieDataset(_pieChartData, true)
        {
            BackgroundColor = _pieChartData.Select(d => ColorUtil.RandomColorString()).ToArray()
        };
        _config.Data.Datasets.Add(dataset);
        foreach(string label in _pieChartLabels)
        {
            _config.Data.Labels.Add(label);
        }
    }

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders; gaps
    /// in the numbering are allowed, but each number must stay tied to its position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CustomPageTitle>(0);
        builder.AddAttribute(1, "Title", "Dashboard");
        builder.AddAttribute(2, "Description", "The following subscriptions are exceeding its quota");
        builder.CloseComponent();

        builder.OpenComponent<MudGrid>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(6);
            grid.AddAttribute(7, "xs", 12);
            grid.AddAttribute(8, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudTabs>(9);
                item.AddAttribute(10, "Elevation", 2);
                item.AddAttribute(11, "Rounded", true);
                item.AddAttribute(12, "ApplyEffectsToContainer", true);
                item.AddAttribute(13, "PanelClass", "pa-6");
                item.AddAttribute(14, "ChildContent", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<MudTabPanel>(15);
                    tabs.AddAttribute(16, "Text", "Cross Store Level");
                    tabs.AddAttribute(17, "ChildContent", (RenderFragment)(panel =>
                    {
                        panel.OpenComponent<SubscriptionTable>(18);
                        // The table calls this delegate whenever it needs a page, for example on
                        // paging or a sort change.
                        panel.AddAttribute(19, "ServerData",
                            new Func<TableState, Task<TableData<CustomerCurrentSubscriptionUsage>>>(GetCrossStoreSubscriptions));
                        panel.AddAttribute(20, "Functionalities", _functionalities);
                        panel.CloseComponent();
                    }));
                    tabs.CloseComponent();

                    tabs.OpenComponent<MudTabPanel>(22);
                    tabs.AddAttribute(23, "Text", "Store Level");
                    tabs.AddAttribute(24, "ChildContent", (RenderFragment)(panel =>
                    {
                        panel.OpenComponent<SubscriptionTable>(25);
                        // Set only on this second table; the cross-store table leaves it at its
                        // default.
                        panel.AddAttribute(26, "IsStoreLevel", true);
                        panel.AddAttribute(27, "ServerData",
                            new Func<TableState, Task<TableData<CustomerCurrentSubscriptionUsage>>>(GetStoreLevelSubscriptions));
                        panel.AddAttribute(28, "Functionalities", _functionalities);
                        panel.CloseComponent();
                    }));
                    tabs.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }
    
}
