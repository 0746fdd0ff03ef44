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
builder.Services.AddRadzenComponents();
// One set per open app window, as one app instance on a phone.
builder.Services.AddScoped<SyrizoApi>();
builder.Services.AddScoped<UserManager>();
builder.Services.AddScoped<SignalRService>();
builder.Services.AddScoped<UploadProgressService>();
builder.Services.AddScoped<OteSettingsService>();
builder.Services.AddScoped<OteAutomationService>();
builder.Services.AddScoped<AppUpdateService>();

var app = builder.Build();

app.MapStaticAssets();
app.UseAntiforgery();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();
