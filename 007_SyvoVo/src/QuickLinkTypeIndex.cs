using System.Collections.Generic;

/// <summary>
/// Lookup table from a quick link type to its case number, built once by QuickLinkFormatter.
/// </summary>
internal static class QuickLinkTypeIndex
{
    internal static Dictionary<string, int> Indexes;
}
