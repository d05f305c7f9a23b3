/*
 * Sets up the Blazor Server admin site with MudBlazor, a typed HttpClient for IJalsaLinService,
 * and StandInSignInHandler as the only authentication scheme. Routing, authentication and
 * authorization run in that order, before the Blazor hub and the _Host fallback page are mapped.
 */
using ChargebeeAdmin.Services;
using ChargebeeAdmin.Stubs;
using Microsoft.AspNetCore.Authentication;
using MudBlazor.Services;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorPages();
builder.Services.AddServerSideBlazor();
builder.Services.AddMudServices();
builder.Services.AddHttpClient<IJalsaLinService, JalsaLinService>(client =>
{
    // The setting is read each time a typed client is created, so a missing JalsaLin:BaseUrl makes
    // new Uri throw then rather than at startup.
    client.BaseAddress = new Uri(builder.Configuration["JalsaLin:BaseUrl"]);
});
builder.Services.AddAuthentication(StandInSignInHandler.SchemeName)
    .AddScheme<AuthenticationSchemeOptions, StandInSignInHandler>(StandInSignInHandler.SchemeName, null);
builder.Services.AddAuthorization();

WebApplication app = builder.Build();

app.UseStaticFiles();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();
app.MapBlazorHub();
app.MapFallbackToPage("/_Host");

app.Run();
