using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using SecureCache;
using TalroNia.Mobile;

// Does the MAUI host's part: creates the app's classes and runs one job from the arguments.
using var provider = new ServiceCollection().AddSingleton<KuCoinDirectClient>().BuildServiceProvider();
_ = provider.GetRequiredService<KuCoinDirectClient>();

var snapshotPath = Path.Combine(FileSystem.AppDataDirectory, "dashboard-snapshot.bin");
switch (args)
{
    case ["save", var name]:
        var document = new DashboardDocument { InstanceName = name, GeneratedUtc = DateTime.UtcNow };
        await EncryptedFileCache.WriteAsync(snapshotPath, document, JsonSerializerOptions.Default);
        Console.WriteLine(snapshotPath);
        break;
    case ["load"]:
        var loaded = await EncryptedFileCache.ReadAsync<DashboardDocument?>(snapshotPath, JsonSerializerOptions.Default);
        Console.WriteLine(loaded is null ? "No readable snapshot is there." : $"{loaded.InstanceName} {loaded.GeneratedUtc:u}");
        break;
    default:
        Console.WriteLine("Usage: save NAME | load");
        return 1;
}
return 0;
