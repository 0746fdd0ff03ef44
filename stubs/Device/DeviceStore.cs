// Stand-in for the phone (MAUI's device APIs cannot run off the phone here): the folder
// DRARIVAN_DEVICE_DIR holds what the phone would keep, so it outlasts a restart.
using System.Text.Json;

namespace Microsoft.Maui.Storage
{
    internal static class DeviceStore
    {
        public static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("DRARIVAN_DEVICE_DIR")
                          ?? Path.Combine(Path.GetTempPath(), "drarivan-device");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        private static readonly object Gate = new();

        public static string? Read(string file, string key)
        {
            lock (Gate) return Load(file).TryGetValue(key, out var v) ? v : null;
        }

        public static void Write(string file, string key, string? value)
        {
            lock (Gate)
            {
                var values = Load(file);
                if (value == null) values.Remove(key); else values[key] = value;
                File.WriteAllText(Path.Combine(Folder, file), JsonSerializer.Serialize(values));
            }
        }

        private static Dictionary<string, string> Load(string file)
        {
            var path = Path.Combine(Folder, file);
            return File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new()
                : new();
        }
    }
}
