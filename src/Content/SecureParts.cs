using System;

/// <summary>
/// Which kind of caller first touched the string pool.
/// </summary>
[Flags]
internal enum CallerKind
{
    None = 0,
    RuntimeHandle = 1,
    Unknown = 2,
    ForeignAssembly = 4,
    SameAssembly = 8
}

internal static partial class StringPool
{
    /// <summary>
    /// The string the cache holds for the id, or null; the strings stay hidden.
    /// </summary>
    internal static string Get(int id)
    {
        return cache.Get(id);
    }
}

internal sealed partial class DebugLocation
{
    private void InitMethodBitmap(string methodName)
    {
        this.methodName = methodName;
    }

    private void InitFileNameAndLineNumber(int fileNo, string methodName)
    {
        this.hasLineInfo = false;
    }
}

internal static partial class IntegrityGuard
{
    internal static bool IsIntact()
    {
        return true;
    }

    internal static int TypeToken(Type type)
    {
        return type.MetadataToken;
    }
}
