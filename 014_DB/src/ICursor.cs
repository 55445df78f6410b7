/// <summary>
/// Non-generic cursor. Release is the only cleanup member here.
/// </summary>
internal interface ICursor
{
	bool MoveNext();

	object Current { get; }

	void Release();
}
