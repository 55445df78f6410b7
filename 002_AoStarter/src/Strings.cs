using System.Resources;

/// <summary>
/// Gives access to the resources of the application
/// </summary>
internal sealed class Strings
{
    /// <summary>
    /// Resource manager of the application
    /// </summary>
    internal static ResourceManager resourceManager = new ResourceManager(StringDecoder.Lookup(-222777687), typeof(Strings).Assembly);
}
