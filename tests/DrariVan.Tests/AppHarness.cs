using System.Net.Http.Json;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Radzen;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrariVan.Tests;

/// <summary>
/// The stand-in server on 127.0.0.1 (port 0), a fresh phone folder, and a bunit context with the
/// app's own services pointed at them.
/// </summary>
public sealed class AppHarness : IAsyncDisposable
{
    public WebApplication Server { get; }
    public string ServerUrl { get; }
    public string DeviceDir { get; } = Directory.CreateTempSubdirectory("drarivan-device").FullName;
    public BunitContext Context { get; } = new();
    public HttpClient OtherClient { get; }
    public List<string> Dialogs { get; } = [];

    private AppHarness(WebApplication server, string url)
    {
        Server = server;
        ServerUrl = url;
        OtherClient = new HttpClient { BaseAddress = new Uri(url + "/") };
        Environment.SetEnvironmentVariable("SYRIZO_SERVER", url);
        Environment.SetEnvironmentVariable("DRARIVAN_DEVICE_DIR", DeviceDir);
        Context.JSInterop.Mode = JSRuntimeMode.Loose;
        Context.Services.AddDrariVan();
        Context.Services.GetRequiredService<DialogService>().OnOpen += (title, _, _, _) => Dialogs.Add(title);
    }

    public static async Task<AppHarness> StartAsync(params string[] serverArgs)
    {
        var server = SyrizoServer.StubServer.Build(["--urls", "http://127.0.0.1:0", .. serverArgs]);
        await server.StartAsync();
        var url = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return new AppHarness(server, url);
    }

    /// <summary>Polls, for what changes without a render (a dialog opened and left open).</summary>
    public static async Task Eventually(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(100);
        Assert.True(condition());
    }

    public T Service<T>() where T : notnull => Context.Services.GetRequiredService<T>();

    /// <summary>Stores credentials as a earlier sign-in on the phone left them.</summary>
    public async Task StoreCredentials(string username, string password)
    {
        Preferences.Set("username", username);
        await SecureStorage.Default.SetAsync("password", password);
    }

    public async Task<Syrizo.Models.Project> Project(int id) =>
        (await OtherClient.GetFromJsonAsync<Syrizo.Models.Project>($"api/projects/{id}", SyrizoServer.StubServer.Json))!;

    public async ValueTask DisposeAsync()
    {
        await Context.DisposeAsync();
        await Server.StopAsync();
        await Server.DisposeAsync();
        Directory.Delete(DeviceDir, true);
    }
}
