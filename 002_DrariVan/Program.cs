// The start of the app off the phone. On the phone MAUI registers these services and a
// BlazorWebView shows the components; here ASP.NET Core serves the same components with
// interactive server rendering (prerender off, so OnInitializedAsync runs once and JS exists).
using DrariVan.Components;
using DrariVan.Services;
using Radzen;
using Syrizo.Services;

var builder = WebApplication.CreateBuilder(args);
// Radzen's and Blazor's files are served from the build's static web assets in every environment.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddDrariVan();

var app = builder.Build();

app.MapStaticAssets();
app.UseAntiforgery();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();

public static class DrariVanServices
{
    /// <summary>Radzen's services and the app's, one set per open app window, as one app instance on a phone.</summary>
    public static IServiceCollection AddDrariVan(this IServiceCollection services) => services
        .AddRadzenComponents()
        .AddScoped<SyrizoApi>()
        .AddScoped<UserManager>()
        .AddScoped<SignalRService>()
        .AddScoped<UploadProgressService>()
        .AddScoped<OteSettingsService>()
        .AddScoped<OteAutomationService>()
        .AddScoped<AppUpdateService>();
}
