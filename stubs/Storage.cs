// Stand-in for Microsoft.Maui.Storage: off a phone the real package throws on every call, so this
// holds only the members TalroNia Mobile calls. SecureStorage keeps its strings in a plain JSON file
// in the app data folder, not in the platform's keychain or keystore.
using System.Text.Json;

namespace Microsoft.Maui.Storage;

/// <summary>The app's folders on this machine.</summary>
public static class FileSystem
{
    /// <summary>This app's data folder, made if missing.</summary>
    public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDomain.CurrentDomain.FriendlyName)).FullName;
}

/// <summary>Strings kept by key from one run to the next.</summary>
public static class SecureStorage
{
    private static string StorePath => Path.Combine(FileSystem.AppDataDirectory, "secure-storage.json");

    /// <summary>The value stored under the key, or null.</summary>
    public static Task<string?> GetAsync(string key) => Task.FromResult(Load().GetValueOrDefault(key));

    /// <summary>Stores the value under the key.</summary>
    public static Task SetAsync(string key, string value)
    {
        var values = Load();
        values[key] = value;
        return File.WriteAllTextAsync(StorePath, JsonSerializer.Serialize(values));
    }

    private static Dictionary<string, string> Load() => File.Exists(StorePath)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(StorePath)) ?? []
        : [];
}
