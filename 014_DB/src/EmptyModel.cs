/// <summary>
/// A class with no members, so its instances carry no data.
/// </summary>
internal sealed class EmptyModel
{

}
