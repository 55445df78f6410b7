using System.Text;

/// <summary>
/// 32-bit FNV-1a hash of a string's UTF-8 bytes. EnergyHelpers switches on these hashes to find
/// the datapoint of a device tag.
/// </summary>
internal static class Fnv1aHash
{
	private const uint OffsetBasis = 2166136261;
	private const uint Prime = 16777619;

	internal static uint ComputeHash(string text)
	{
		uint hash = OffsetBasis;
		foreach (byte b in Encoding.UTF8.GetBytes(text))
		{
			hash ^= b;
			hash *= Prime;
		}
		return hash;
	}
}
