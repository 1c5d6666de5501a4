/*
 * Stores a value as JSON encrypted with AES-GCM, and reads it back, using a key kept in platform
 * secure storage. WriteAsync serializes and encrypts the value, then lays out a header, nonce, tag
 * and ciphertext, writes them to a temporary file and moves it over the target. ReadAsync checks
 * that header and decrypts. If the file is corrupt, tampered with or undecryptable, ReadAsync
 * deletes it and returns default. Both methods get the key through GetKeyAsync and zero their
 * buffers afterwards.
 */
namespace SecureCache;

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;

/// <summary>
/// Protects local snapshot cache files with AES-GCM encryption.
/// </summary>
internal static partial class EncryptedFileCache
{
    /// <summary>
    /// Renaming this entry makes GetKeyAsync create a new key, so existing files then fail to
    /// decrypt and are deleted on read.
    /// </summary>
    private const string KeyStorageKey = "talronia_dashboard_cache_key_v1";
    private const int KeySize = 32;
    private const int NonceSize = 12;
    private const int TagSize = 16;
    private const byte FormatVersion = 1;

    private static readonly byte[] Magic = [.. "TALRONIA-CACHE"u8];
    /// <summary>
    /// Not stored in the file but authenticated by the tag, so changing it makes every existing
    /// file fail decryption.
    /// </summary>
    private static readonly byte[] AssociatedData = [.. "talronia dashboard snapshot cache v1"u8];

    public static async Task<T> ReadAsync<T>(string path, JsonSerializerOptions options, CancellationToken cancellationToken = default)
    {
        if (!File.Exists(path)) return default!;

        byte[]? key = null, plaintext = null, data = null;
        try
        {
            data = await File.ReadAllBytesAsync(path, cancellationToken);
            int minLength = Magic.Length + 1 + NonceSize + TagSize;
            // Using <= rejects a file with an empty ciphertext, so a valid file carries at least
            // one payload byte.
            if (data.Length <= minLength || !data.AsSpan(0, Magic.Length).SequenceEqual(Magic) || data[Magic.Length] != FormatVersion)
            {
                DeleteFile(path); return default!;
            }
            int nonceOffset = Magic.Length + 1;
            int tagOffset = nonceOffset + NonceSize;
            int cipherOffset = tagOffset + TagSize;
            // With a 50-byte ciphertext, data.Length is Magic.Length + 1 + 12 + 16 + 50, and
            // cipherLength comes back as 50.
            int cipherLength = data.Length - cipherOffset;
            key = await GetKeyAsync();
            plaintext = new byte[cipherLength];
            using var aes = new AesGcm(key, TagSize);
            // A wrong key or any altered byte makes Decrypt throw CryptographicException, which
            // the filter below turns into deleting the file.
            aes.Decrypt(data.AsSpan(nonceOffset, NonceSize), data.AsSpan(cipherOffset, cipherLength), data.AsSpan(tagOffset, TagSize), plaintext, AssociatedData);
            return JsonSerializer.Deserialize<T>(plaintext, options)!;
        }
        catch (Exception x) when (x is CryptographicException or JsonException or IOException or UnauthorizedAccessException or FormatException)
        {
            DeleteFile(path);
            return default!;
        }
        finally { Wipe(key); Wipe(plaintext); Wipe(data); }
    }

    public static async Task WriteAsync<T>(string path, T value, JsonSerializerOptions options, CancellationToken cancellationToken = default)
    {
        // Writing to a side file first means a failed or cancelled write leaves any existing cache
        // file untouched.
        var tempPath = path + Storage.ResourceCache.TempFileSuffix();
        byte[]? key = null, plaintext = null, nonce = null, tag = null, ciphertext = null, output = null;
        try
        {
            key = await GetKeyAsync();
            plaintext = JsonSerializer.SerializeToUtf8Bytes(value, options);
            // The key is reused across writes, so each write draws a fresh random nonce.
            nonce = RandomNumberGenerator.GetBytes(NonceSize);
            tag = new byte[TagSize];
            ciphertext = new byte[plaintext.Length];
            using (var aes = new AesGcm(key, TagSize))
            {
                aes.Encrypt(nonce, plaintext, ciphertext, tag, AssociatedData);
                // This layout must match the offsets ReadAsync parses.
                output = new byte[Magic.Length + 1 + nonce.Length + tag.Length + ciphertext.Length];
                int offset = 0;
                Magic.CopyTo(output, offset); offset += Magic.Length;
                output[offset++] = FormatVersion;
                nonce.CopyTo(output, offset); offset += nonce.Length;
                tag.CopyTo(output, offset); offset += tag.Length;
                ciphertext.CopyTo(output, offset);
                await File.WriteAllBytesAsync(tempPath, output, cancellationToken);
                // After a successful move the temp file is gone, and the DeleteFile call in
                // finally finds nothing to remove.
                File.Move(tempPath, path, true);
            }
        }
        finally { DeleteFile(tempPath); Wipe(key); Wipe(plaintext); Wipe(nonce); Wipe(tag); Wipe(ciphertext); Wipe(output); }
    }

    /// <summary>The cache key kept in secure storage, made and stored on first use.</summary>
    private static async Task<byte[]> GetKeyAsync()
    {
        var stored = await SecureStorage.GetAsync(KeyStorageKey);
        // A stored value that is not valid Base64 throws FormatException, which ReadAsync catches.
        if (!string.IsNullOrEmpty(stored)) return Convert.FromBase64String(stored);
        var key = RandomNumberGenerator.GetBytes(KeySize);
        await SecureStorage.SetAsync(KeyStorageKey, Convert.ToBase64String(key));
        return key;
    }

    private static void DeleteFile(string path)
    {
        // Swallowing these errors keeps cleanup from replacing the caller's result or exception.
        try { File.Delete(path); }
        catch (Exception x) when (x is IOException or UnauthorizedAccessException) { }
    }

    /// <summary>
    /// A null buffer converts to an empty span, so buffers left unassigned in the finally blocks
    /// are a no-op.
    /// </summary>
    private static void Wipe(byte[]? buffer) => CryptographicOperations.ZeroMemory(buffer);
}
