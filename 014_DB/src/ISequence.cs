/// <summary>
/// Sequence that hands out a typed cursor.
/// </summary>
internal interface ISequence<T>
{
	ITypedCursor<T> GetEnumerator();
}
