using Bunit;
using DrariVan.Components.Layout;
using Syrizo.Services;

namespace DrariVan.Tests;

public class AppUpdateTests
{
    private static async Task<AppHarness> StartWith(string version, bool mandatory, int packageSize = 1000)
    {
        var dir = Directory.CreateTempSubdirectory("drarivan-update").FullName;
        // The package holds packageSize bytes counting 0 to 255 over and over; only its length is
        // checked later, 300 000 in the download test.
        await File.WriteAllBytesAsync(Path.Combine(dir, "app.apk"), Enumerable.Range(0, packageSize).Select(i => (byte)i).ToArray());
        await File.WriteAllTextAsync(Path.Combine(dir, "update.json"),
            $$"""{"versionName":"{{version}}","isMandatory":{{(mandatory ? "true" : "false")}},"releaseNotes":"Διορθώσεις","package":"app.apk"}""");
        // The path reaches the server as the configuration key AppUpdate, which is how the
        // failed-download test finds the folder again.
        return await AppHarness.StartAsync("--AppUpdate", Path.Combine(dir, "update.json"));
    }

    private static IRenderedComponent<MainLayout> Start(AppHarness app) =>
        app.Context.Render<MainLayout>(p => p.Add(l => l.Body, b => b.AddContent(0, "σελίδα")));

    [Fact]
    public async Task NoNewerVersion_NoDialog()
    {
        await using var app = await StartWith("1.0.0", false);
        Start(app);
        // With no dialog there is no markup change to wait for, so a fixed wait is used; the one
        // request shows the check ran once.
        await Task.Delay(1000);
        Assert.Equal(1, app.Count("GET /api/app/latest"));
        Assert.Empty(app.Dialogs);
    }

    [Fact]
    public async Task OptionalUpdate_OpensTheDialog_LaterCloses()
    {
        await using var app = await StartWith("1.2.0", false);
        var layout = Start(app);
        layout.WaitForAssertion(() => Assert.Contains("Νέα έκδοση διαθέσιμη", layout.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains("Έκδοση 1.2.0", layout.Markup);
        Assert.Contains("Διορθώσεις", layout.Markup);
        Assert.True(app.DialogDetails.Single().Options.CloseDialogOnEsc);

        await layout.FindAll("button").First(b => b.TextContent.Contains("Αργότερα")).ClickAsync(new());
        layout.WaitForAssertion(() => Assert.DoesNotContain("Νέα έκδοση διαθέσιμη", layout.Markup));
    }

    [Fact]
    public async Task MandatoryUpdate_CannotBeDismissed()
    {
        await using var app = await StartWith("2.0", true);
        var layout = Start(app);
        layout.WaitForAssertion(() => Assert.Contains("Απαιτείται ενημέρωση", layout.Markup), TimeSpan.FromSeconds(10));
        Assert.DoesNotContain("Αργότερα", layout.Markup);
        var options = app.DialogDetails.Single().Options;
        Assert.False(options.CloseDialogOnEsc || options.ShowClose || options.CloseDialogOnOverlayClick);
        Assert.Equal(true, app.DialogDetails.Single().Parameters["IsMandatory"]);
    }

    [Fact]
    public async Task UpdateNow_DownloadsWithProgress_AndHandsThePackageToTheInstaller()
    {
        await using var app = await StartWith("1.0.1", false, 300_000);
        var layout = Start(app);
        layout.WaitForAssertion(() => Assert.Contains("Ενημέρωση τώρα", layout.Markup), TimeSpan.FromSeconds(10));

        await layout.FindAll("button").First(b => b.TextContent.Contains("Ενημέρωση τώρα")).ClickAsync(new());
        // Each launch is a line of launched.txt in the device folder, holding a URI whose local
        // path is the downloaded package.
        var installed = new Uri(Assert.Single(app.Launched())).LocalPath;
        Assert.Equal(300_000, new FileInfo(installed).Length);

        var reports = new List<double>();
        // SyncProgress calls back on the reporting thread, unlike Progress<T>, which posts to a
        // captured context, so every report is in the list once the await returns.
        await app.Service<AppUpdateService>().DownloadAndInstallUpdateAsync(new SyncProgress(reports.Add));
        Assert.True(reports.Count > 2);
        // Equal to its own sorted order means the values never go down; a second install adds a
        // second launch line.
        Assert.Equal(reports.Order(), reports);
        Assert.Equal((0d, 1d), (reports[0], reports[^1]));
        Assert.Equal(2, app.Launched().Length);
    }

    [Fact]
    public async Task FailedDownload_IsReported_AndCanBeRetried()
    {
        await using var app = await StartWith("2.0", true);
        var package = Path.Combine(Path.GetDirectoryName(app.Server.Configuration["AppUpdate"])!, "app.apk");
        File.Move(package, package + ".away");
        var layout = Start(app);
        layout.WaitForAssertion(() => Assert.Contains("Ενημέρωση τώρα", layout.Markup), TimeSpan.FromSeconds(10));

        await layout.FindAll("button").First(b => b.TextContent.Contains("Ενημέρωση τώρα")).ClickAsync(new());
        Assert.Contains(app.Notifications(), n => n.StartsWith("Σφάλμα: "));
        // The button must be enabled again after the failure, or the retry click below could not
        // happen.
        Assert.False(layout.FindAll("button").First(b => b.TextContent.Contains("Ενημέρωση τώρα")).HasAttribute("disabled"));

        File.Move(package + ".away", package);
        await layout.FindAll("button").First(b => b.TextContent.Contains("Ενημέρωση τώρα")).ClickAsync(new());
        Assert.Single(app.Launched());
    }

    private sealed class SyncProgress(Action<double> report) : IProgress<double>
    {
        public void Report(double value) => report(value);
    }
}
