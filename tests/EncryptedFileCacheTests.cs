/*
 * Each test gets its own temporary folder, which Dispose deletes with everything in it. The tests
 * check that a written document reads back equal and that the file starts with the cache marker
 * and shows no plaintext. They also check that no temporary file is left, that flipping one bit
 * makes the read return null and delete the file, and that a missing file reads as null.
 */
using System.Text;
using System.Text.Json;
using SecureCache;
using TalroNia.Mobile;

namespace TalroNia.Mobile.Tests;

public sealed class EncryptedFileCacheTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private string CachePath => Path.Combine(folder, "snapshot.bin");

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// GeneratedUtc is fixed rather than taken from the clock, so two calls serialize identically
    /// for the equality check.
    /// </summary>
    private static DashboardDocument Document() => new()
    {
        InstanceName = "Desk bot",
        GeneratedUtc = new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc),
        Bot = new BotHealthModel { Running = true, Status = "Running" },
        Broker = new BrokerBusinessModel { RegisteredClients = 7, Clients = [new BrokerClientModel { Uid = "u1" }] },
    };

    [Fact]
    public async Task WrittenDocumentReadsBackEqualAndFileHoldsNoPlaintext()
    {
        await EncryptedFileCache.WriteAsync(CachePath, Document(), JsonSerializerOptions.Default);

        var bytes = await File.ReadAllBytesAsync(CachePath);
        Assert.StartsWith("TALRONIA-CACHE", Encoding.ASCII.GetString(bytes));
        Assert.DoesNotContain("Desk bot", Encoding.UTF8.GetString(bytes));
        var read = await EncryptedFileCache.ReadAsync<DashboardDocument?>(CachePath, JsonSerializerOptions.Default);
        Assert.Equal(JsonSerializer.Serialize(Document()), JsonSerializer.Serialize(read));
        // The cache file is the only one left in the folder, so no temporary file from the write
        // remains.
        Assert.Equal([Path.GetFileName(CachePath)], Directory.GetFiles(folder).Select(Path.GetFileName));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(-1)]
    public async Task ChangedHeaderOrCiphertextReadsAsNothingAndIsDeleted(int index)
    {
        await EncryptedFileCache.WriteAsync(CachePath, Document(), JsonSerializerOptions.Default);
        var bytes = await File.ReadAllBytesAsync(CachePath);
        // Index 0 flips the lowest bit of the first header byte, and -1 maps to bytes.Length - 1,
        // the last byte of the ciphertext.
        bytes[index < 0 ? bytes.Length + index : index] ^= 1;
        await File.WriteAllBytesAsync(CachePath, bytes);

        Assert.Null(await EncryptedFileCache.ReadAsync<DashboardDocument?>(CachePath, JsonSerializerOptions.Default));
        // A read that fails verification also removes the damaged file.
        Assert.False(File.Exists(CachePath));
    }

    [Fact]
    public async Task MissingFileReadsAsNothing() =>
        Assert.Null(await EncryptedFileCache.ReadAsync<DashboardDocument?>(CachePath, JsonSerializerOptions.Default));
}
