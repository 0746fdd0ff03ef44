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
    public string ServerUrl { get; private set; }
    public string DeviceDir { get; } = Directory.CreateTempSubdirectory("drarivan-device").FullName;
    public BunitContext Context { get; } = new();
    public HttpClient OtherClient { get; } = new();
    public List<string> Dialogs { get; } = [];
    public List<(Dictionary<string, object> Parameters, DialogOptions Options)> DialogDetails { get; } = [];
    /// <summary>The requests the server got from the app (not from OtherClient), as "METHOD /path".</summary>
    public List<string> Requests { get; } = [];
    /// <summary>Requests that match wait this long before the server answers.</summary>
    public Func<string, bool> Slow { get; set; } = _ => false;
    /// <summary>Once set, each dialog the app opens is closed with this result; until then dialogs stay open.</summary>
    public object? Answer { get => _answer; set { _answer = value; _answers = true; } }
    private object? _answer;
    private bool _answers;

    private AppHarness(WebApplication server)
    {
        Server = server;
        Environment.SetEnvironmentVariable("DRARIVAN_DEVICE_DIR", DeviceDir);
        Context.JSInterop.Mode = JSRuntimeMode.Loose;
        Context.Services.AddDrariVan();
        var dialogs = Context.Services.GetRequiredService<DialogService>();
        dialogs.OnOpen += (title, type, parameters, options) =>
        {
            Dialogs.Add(title);
            DialogDetails.Add((parameters, options));
            if (_answers)
            {
                var answer = _answer;
                _ = Task.Run(async () => { await Task.Delay(50); dialogs.Close(answer); });
            }
        };
        server.Use(async (http, next) =>
        {
            var request = $"{http.Request.Method} {http.Request.Path}";
            if (!http.Request.Headers.ContainsKey("X-Other")) lock (Requests) Requests.Add(request);
            if (Slow(request)) await Task.Delay(800);
            await next();
        });
    }

    public int Count(string request) { lock (Requests) return Requests.Count(r => r == request); }

    public static async Task<AppHarness> StartAsync(params string[] serverArgs)
    {
        var server = SyrizoServer.StubServer.Build(["--urls", "http://127.0.0.1:0", .. serverArgs]);
        var harness = new AppHarness(server);
        await server.StartAsync();
        harness.ServerUrl = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        harness.OtherClient.BaseAddress = new Uri(harness.ServerUrl + "/");
        harness.OtherClient.DefaultRequestHeaders.Add("X-Other", "1");
        Environment.SetEnvironmentVariable("SYRIZO_SERVER", harness.ServerUrl);
        return harness;
    }

    /// <summary>Polls, for what changes without a render (a dialog opened and left open).</summary>
    public static Task Eventually(Func<bool> condition) => EventuallyAsync(() => Task.FromResult(condition()));

    public static async Task EventuallyAsync(Func<Task<bool>> condition)
    {
        for (var i = 0; i < 100 && !await condition(); i++) await Task.Delay(100);
        Assert.True(await condition());
    }

    public T Service<T>() where T : notnull => Context.Services.GetRequiredService<T>();

    /// <summary>Stores credentials as an earlier sign-in on the phone left them.</summary>
    public async Task StoreCredentials(string username, string password)
    {
        Preferences.Set("username", username);
        await SecureStorage.Default.SetAsync("password", password);
    }

    public string[] Launched()
    {
        var file = Path.Combine(DeviceDir, "launched.txt");
        return File.Exists(file) ? File.ReadAllLines(file) : [];
    }

    public string[] Notifications() =>
        Service<NotificationService>().Messages.Select(m => $"{m.Summary}: {m.Detail}").ToArray();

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
