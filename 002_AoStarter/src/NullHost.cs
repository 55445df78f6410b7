/// <summary>
/// Empty host
/// </summary>
public sealed class NullHost
{
}
