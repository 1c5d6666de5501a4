namespace SecureCache.Storage;

/// <summary>
/// Names of the cache's working files.
/// </summary>
internal static class ResourceCache
{
    /// <summary>A new suffix for the temp file that one write goes through.</summary>
    public static string TempFileSuffix() => $".{Guid.NewGuid():N}.tmp";
}
