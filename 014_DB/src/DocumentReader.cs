using System.Xml.Linq;

/// <summary>
/// The looked-up element is not used; the configuration comes from the base reader into config.
/// </summary>
internal sealed class DocumentReader : XmlConfigReader
{
	public override GatewayConfiguration Read(XDocument document)
	{
		document.Root.Element(ResourceStrings.GetString(297069639));
		base.Read(document);
		return config;
	}
}
