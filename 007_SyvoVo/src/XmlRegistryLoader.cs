using System;
using System.Globalization;
using System.Xml.Linq;

using log4net;

/// <summary>
/// Reads the process model file into a NameIndex. The file is plain XML:
/// <code>
/// &lt;ProcessModel Name="..." Id="guid"&gt;
///   &lt;GroupAddress Key="01/0/001" Id="guid" Name="..." Title="..." Code="" Note="" Tag="" Label="" /&gt;
///   &lt;TimeSwitch Key="1.07" ... /&gt;  &lt;StoreScene Key="..." ... /&gt;
///   &lt;Chart Key="..." Id="guid" Name="..." Path="..." Title="..."&gt; &lt;Entry Id="guid" Name="..." ... /&gt; &lt;/Chart&gt;
/// &lt;/ProcessModel&gt;
/// </code>
/// Group addresses go to the primary table under their key and to the lower-case table under
/// their lower-cased name, time switches to the secondary, store scenes to the tertiary table.
/// </summary>
internal sealed class XmlRegistryLoader
{
	private static readonly ILog logger = LogManager.GetLogger(typeof(XmlRegistryLoader));

	private readonly string path;
	private Exception lastError;

	public XmlRegistryLoader(string path)
	{
		this.path = path;
	}

	public Exception GetLastError()
	{
		return lastError;
	}

	/// <summary>
	/// Returns null when the file can not be read; GetLastError then tells why.
	/// </summary>
	public NameIndex Load()
	{
		lastError = null;
		try
		{
			XElement root = XDocument.Load(path).Root;
			NameIndex index = new NameIndex((string)root.Attribute("Name"), ReadGuid(root));
			foreach (XElement element in root.Elements())
			{
				switch (element.Name.LocalName)
				{
					case "GroupAddress":
						DocumentReference ga = ReadReference(element);
						index.GetPrimaryItems()[(string)element.Attribute("Key")] = ga;
						if (ga.GetName() != null)
						{
							index.GetLowerCaseItems()[ga.GetName().ToLowerInvariant()] = ga;
						}
						break;
					case "TimeSwitch":
						index.GetSecondaryItems()[(string)element.Attribute("Key")] = ReadReference(element);
						break;
					case "StoreScene":
						index.GetTertiaryItems()[(string)element.Attribute("Key")] = ReadReference(element);
						break;
					case "Chart":
						ControlNode chart = new ControlNode(ReadGuid(element), (string)element.Attribute("Name"), (string)element.Attribute("Path"), (string)element.Attribute("Title"));
						foreach (XElement entry in element.Elements("Entry"))
						{
							chart.AddChild(ReadReference(entry));
						}
						index.GetGroups()[(string)element.Attribute("Key")] = chart;
						break;
				}
			}
			return index;
		}
		catch (Exception e)
		{
			logger.Error("Process model could not be read: " + path, e);
			lastError = e;
			return null;
		}
	}

	private static Guid ReadGuid(XElement element)
	{
		string id = (string)element.Attribute("Id");
		return string.IsNullOrEmpty(id) ? Guid.Empty : new Guid(id);
	}

	private static DocumentReference ReadReference(XElement element)
	{
		return new DocumentReference(ReadGuid(element), (string)element.Attribute("Name"), (string)element.Attribute("Title"),
			(string)element.Attribute("Code"), (string)element.Attribute("Note"), (string)element.Attribute("Tag"), (string)element.Attribute("Label"));
	}
}
