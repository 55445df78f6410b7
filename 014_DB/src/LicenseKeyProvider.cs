/// <summary>
/// Licence key source of ResourceStrings. No key ships with the project, so it gives none (0).
/// </summary>
internal static class LicenseKeyProvider
{
	internal static long GetLicenseKey()
	{
		return 0;
	}
}
