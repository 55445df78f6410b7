/// <summary>
/// Typed cursor. Current hides the object-typed Current of ICursor.
/// </summary>
internal interface ITypedCursor<T> : ICursor, IDisposableCursor
{
	new T Current { get; }
}
