// Stand-in for the phone: MAUI's Preferences, SecureStorage, FilePicker, FileResult and
// FileSystem, kept in files under DRARIVAN_DEVICE_DIR.
namespace Microsoft.Maui.Storage
{
    public static class Preferences
    {
        public static string Get(string key, string defaultValue) => DeviceStore.Read("preferences.json", key) ?? defaultValue;
        public static void Set(string key, string value) => DeviceStore.Write("preferences.json", key, value);
        public static void Remove(string key) => DeviceStore.Write("preferences.json", key, null);
    }

    public interface ISecureStorage
    {
        Task<string?> GetAsync(string key);
        Task SetAsync(string key, string value);
        bool Remove(string key);
    }

    public static class SecureStorage
    {
        public static ISecureStorage Default { get; } = new FileSecureStorage();

        private class FileSecureStorage : ISecureStorage
        {
            public Task<string?> GetAsync(string key) => Task.FromResult(DeviceStore.Read("securestorage.json", key));
            public Task SetAsync(string key, string value)
            {
                DeviceStore.Write("securestorage.json", key, value);
                return Task.CompletedTask;
            }
            public bool Remove(string key)
            {
                var had = DeviceStore.Read("securestorage.json", key) != null;
                DeviceStore.Write("securestorage.json", key, null);
                return had;
            }
        }
    }

    /// <summary>A file handed back by the picker or the camera.</summary>
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }
        public string FullPath { get; }
        public string FileName { get; set; }
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));

        /// <summary>The newest photo placed in the device folder's camera/, or null (a cancelled pick).</summary>
        internal static FileResult? NewestPhoto()
        {
            var camera = Path.Combine(DeviceStore.Folder, "camera");
            if (!Directory.Exists(camera)) return null;
            var newest = new DirectoryInfo(camera).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
            return newest == null ? null : new FileResult(newest.FullName);
        }
    }

    public interface IFilePicker
    {
        Task<FileResult?> PickAsync();
    }

    public static class FilePicker
    {
        public static IFilePicker Default { get; } = new DevicePicker();
        public static Task<FileResult?> PickAsync() => Default.PickAsync();

        private class DevicePicker : IFilePicker
        {
            public Task<FileResult?> PickAsync() => Task.FromResult(FileResult.NewestPhoto());
        }
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(DeviceStore.Folder, "cache")).FullName;
    }
}

namespace Microsoft.Maui.Media
{
    using Microsoft.Maui.Storage;

    public static class MediaPicker
    {
        public static Task<FileResult?> CapturePhotoAsync() => Task.FromResult(FileResult.NewestPhoto());
    }
}
