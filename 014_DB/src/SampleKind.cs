/// <summary>
/// Values are stored by number, so existing members must keep them.
/// </summary>
public enum SampleKind
{
	DateTime = 0,
	Float = 1,
	AutarkyArchive = 2
}
