using System;

/// <summary>
/// How ResourceStrings was first reached, as recorded by its static constructor.
/// </summary>
[Flags]
internal enum CallerFlags
{
	None = 0,
	Reflection = 1,
	Trusted = 2,
	Unverified = 4
}
