/// <summary>
/// Sequences used by ResourceStrings.
/// </summary>
internal static class Sequences
{
	/// <summary>
	/// Counts up from its start value, Count items in all. A Count below one gives no items.
	/// </summary>
	internal sealed class SequenceIterator : ISequence<int>, ITypedCursor<int>
	{
		private readonly int start;
		private int index = -1;

		public SequenceIterator(int start)
		{
			this.start = start;
		}

		public int Count { get; set; }

		public int Current
		{
			get { return start + index; }
		}

		object ICursor.Current
		{
			get { return Current; }
		}

		public ITypedCursor<int> GetEnumerator()
		{
			return this;
		}

		public bool MoveNext()
		{
			if (index + 1 >= Count)
			{
				return false;
			}
			index++;
			return true;
		}

		public void Release()
		{
			index = -1;
		}

		public void Dispose()
		{
			Release();
		}
	}
}
