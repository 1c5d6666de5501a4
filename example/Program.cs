/*
 * Runs one command-line job chosen from the arguments: save writes a dashboard snapshot through
 * EncryptedFileCache, load reads it back, export turns credentials into a transfer code with
 * ApiCredentialTransfer.Create, and import opens such a code with ApiCredentialTransfer.Open.
 * Failures and unmatched arguments print a message and exit with 1; success exits with 0.
 */
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using SecureCache;
using TalroNia.Mobile;
using TalroNia.Security;

// Does the MAUI host's part: creates the app's classes and runs one job from the arguments.
using var provider = new ServiceCollection().AddSingleton<KuCoinDirectClient>().BuildServiceProvider();
// Resolving the singleton once makes the container build it now, so a failure to construct it
// surfaces before any job runs.
_ = provider.GetRequiredService<KuCoinDirectClient>();

// AppDataDirectory creates the folder when it is missing, so the save job always has a directory
// to write into.
var snapshotPath = Path.Combine(FileSystem.AppDataDirectory, "dashboard-snapshot.bin");
// Each list pattern matches an exact argument count, so extra or missing arguments fall through to
// the usage message.
switch (args)
{
    case ["save", var name]:
        var document = new DashboardDocument { InstanceName = name, GeneratedUtc = DateTime.UtcNow };
        await EncryptedFileCache.WriteAsync(snapshotPath, document, JsonSerializerOptions.Default);
        Console.WriteLine(snapshotPath);
        break;
    case ["load"]:
        var loaded = await EncryptedFileCache.ReadAsync<DashboardDocument?>(snapshotPath, JsonSerializerOptions.Default);
        // A missing or unreadable snapshot comes back as null rather than as an exception, and the
        // "u" format prints the time in universal sortable form.
        Console.WriteLine(loaded is null ? "No readable snapshot is there." : $"{loaded.InstanceName} {loaded.GeneratedUtc:u}");
        break;
    // Four fixed values come first and the slice takes the rest, so the guard allows five or eight
    // arguments in total. With six or seven, the case fails and the usage message is printed.
    case ["export", var password, var key, var secret, var passphrase, .. var lead] when lead.Length is 0 or 3:
        var package = new ApiCredentialTransferPackage
        {
            Standard = new() { Key = key, Secret = secret, Passphrase = passphrase },
            Lead = lead is [var leadKey, var leadSecret, var leadPassphrase] ? new() { Key = leadKey, Secret = leadSecret, Passphrase = leadPassphrase } : new()
        };
        try { Console.WriteLine(ApiCredentialTransfer.Create(package, password)); }
        catch (ArgumentException x) { Console.WriteLine(x.Message); return 1; }
        break;
    // The order here is code, then password, while export takes the password first.
    case ["import", var code, var password]:
        try
        {
            var received = ApiCredentialTransfer.Open(code, password);
            // Only the key and completeness are printed, never the secret or passphrase.
            Console.WriteLine($"Standard: key {received.Standard.Key}, complete {received.Standard.IsComplete}");
            Console.WriteLine($"Lead: key {received.Lead.Key}, complete {received.Lead.IsComplete}");
        }
        catch (InvalidDataException x) { Console.WriteLine(x.Message); return 1; }
        break;
    default:
        Console.WriteLine("Usage: save NAME | load | export PASSWORD KEY SECRET PASSPHRASE [LEADKEY LEADSECRET LEADPASSPHRASE] | import CODE PASSWORD");
        return 1;
}
return 0;
