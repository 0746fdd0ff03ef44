using DrariVan.Services;

namespace Syrizo.Services;

public record AppUpdateInfo(string VersionName, bool IsMandatory, string? ReleaseNotes);

/// <summary>Checks the server for a newer app and hands its package to the installer.</summary>
public class AppUpdateService
{
    private readonly SyrizoApi _api;

    public AppUpdateService(SyrizoApi api)
    {
        _api = api;
    }

    /// <summary>The server's latest version when it is newer than the running app, else null.</summary>
    public async Task<AppUpdateInfo?> CheckForUpdateAsync()
    {
        var latest = await _api.GetLatestAppVersion();
        if (latest == null || !Version.TryParse(latest.VersionName, out var offered)) return null;
        return offered > AppInfo.Version ? latest : null;
    }

    /// <summary>Reports the downloaded fraction, 0 to 1, then opens the package with the installer.</summary>
    public async Task DownloadAndInstallUpdateAsync(IProgress<double> progress)
    {
        using var response = await _api.DownloadAppPackage();
        var total = response.Content.Headers.ContentLength;
        var path = Path.Combine(FileSystem.CacheDirectory, "update.apk");
        progress.Report(0);
        await using (var source = await response.Content.ReadAsStreamAsync())
        await using (var target = File.Create(path))
        {
            var buffer = new byte[81920];
            long done = 0;
            int read;
            while ((read = await source.ReadAsync(buffer)) > 0)
            {
                await target.WriteAsync(buffer.AsMemory(0, read));
                done += read;
                if (total > 0) progress.Report((double)done / total.Value);
            }
        }
        progress.Report(1);
        await Launcher.Default.OpenAsync(new Uri(path));
    }
}
