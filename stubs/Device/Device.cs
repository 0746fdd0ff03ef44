// Stand-in for the phone: MAUI's DeviceInfo, Launcher and AppInfo, and the Android settings the
// app reads. The launcher records each URI in DRARIVAN_DEVICE_DIR/launched.txt.
using System.Reflection;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Devices
{
    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new("Android");
        public static DevicePlatform iOS { get; } = new("iOS");
        public static DevicePlatform WinUI { get; } = new("WinUI");
        public static DevicePlatform MacCatalyst { get; } = new("MacCatalyst");
    }

    public interface IDeviceInfo
    {
        DevicePlatform Platform { get; }
    }

    public static class DeviceInfo
    {
        public static IDeviceInfo Current { get; } = new AndroidDevice();

        private class AndroidDevice : IDeviceInfo
        {
            public DevicePlatform Platform => DevicePlatform.Android;
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public interface ILauncher
    {
        Task<bool> OpenAsync(Uri uri);
    }

    public static class Launcher
    {
        public static ILauncher Default { get; } = new RecordingLauncher();
        public static Task<bool> OpenAsync(Uri uri) => Default.OpenAsync(uri);

        private class RecordingLauncher : ILauncher
        {
            public Task<bool> OpenAsync(Uri uri)
            {
                Console.WriteLine($"Launcher: {uri}");
                File.AppendAllText(Path.Combine(DeviceStore.Folder, "launched.txt"), uri + Environment.NewLine);
                return Task.FromResult(true);
            }
        }
    }

    /// <summary>The app's id and version, as the phone reads them from the installed package.</summary>
    public static class AppInfo
    {
        private static readonly Assembly App = typeof(AppInfo).Assembly;
        public static string PackageName =>
            App.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ApplicationId").Value!;
        public static string VersionString => App.GetName().Version!.ToString(3);
        public static Version Version => Version.Parse(VersionString);
    }
}

namespace Android.App
{
    public class ContentResolver { }

    public class Context
    {
        public ContentResolver ContentResolver { get; } = new();
    }

    public static class Application
    {
        public static Context Context { get; } = new();
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string EnabledAccessibilityServices = "enabled_accessibility_services";

            /// <summary>Reads DRARIVAN_DEVICE_DIR/settings/{name}; null when not set.</summary>
            public static string? GetString(Android.App.ContentResolver resolver, string name)
            {
                var path = Path.Combine(DeviceStore.Folder, "settings", name);
                return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
            }
        }
    }
}
