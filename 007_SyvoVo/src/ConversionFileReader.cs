using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

using SyvoVo.Converter;

using log4net;

/// <summary>
/// Reads a sheet file written by an earlier conversion, so that the parts a user edited by hand
/// (header, content, footer and the other sections) are written again as they are. A section is
/// the first element of that name in the file; the presentation settings are attributes of the
/// root element.
/// </summary>
internal sealed class ConversionFileReader
{
	/// <summary>
	/// The sections of a sheet; each is read from the element of the same name in lower camel case.
	/// </summary>
	internal enum ElementKind
	{
		Header,
		Content,
		Footer,
		Body,
		Tiles,
		DifferSection,
		Overviewintroductiontimes
	}

	private const string ATTR_FONT_SIZE = "fontSize";
	private const string ATTR_LABEL_FONT = "labelFont";
	private const string ATTR_LABEL_FONT_SIZE = "labelFontSize";
	private const string ATTR_DEFAULT_FONT = "defaultFont";
	private const string ATTR_DEFAULT_TITLE = "defaultTitle";
	private const string ATTR_DEFAULT_FORMAT = "defaultFormat";

	private static readonly ILog logger = LogManager.GetLogger(typeof(ConversionFileReader));

	private readonly IList<ConverterError> errors;
	private bool fileExists;
	private XElement root;

	public ConversionFileReader(IList<ConverterError> errors)
	{
		this.errors = errors;
	}

	/// <summary>
	/// A missing file leaves the reader empty; a file that is no well-formed XML is recorded as a
	/// read error and counts as incomplete.
	/// </summary>
	public void LoadFile(string path)
	{
		fileExists = File.Exists(path);
		root = null;
		if (!fileExists)
		{
			return;
		}
		try
		{
			root = XDocument.Load(path, LoadOptions.PreserveWhitespace).Root;
		}
		catch (Exception e)
		{
			logger.Warn("Sheet file could not be read: " + path, e);
			errors.Add(new ConverterError(ConverterError.ERROR_READING_FILE_ARG0_NAME, e, new string[] { path }));
		}
	}

	public bool FileExists()
	{
		return fileExists;
	}

	/// <summary>
	/// True for an existing file that could not be read back: it is not overwritten while manual
	/// changes are kept.
	/// </summary>
	public bool IsIncomplete()
	{
		return fileExists && root == null;
	}

	/// <summary>
	/// The file was read as a sheet.
	/// </summary>
	public bool GetIsCompliant()
	{
		return root != null;
	}

	public bool IsKindPresent(ElementKind kind)
	{
		return FindElement(kind) != null;
	}

	/// <summary>
	/// The inner XML of the section, or an empty string when it is not there.
	/// </summary>
	public string GetKindInnerXml(ElementKind kind)
	{
		XElement element = FindElement(kind);
		if (element == null)
		{
			return string.Empty;
		}
		using (XmlReader reader = element.CreateReader())
		{
			reader.MoveToContent();
			return reader.ReadInnerXml();
		}
	}

	/// <summary>
	/// The sheet sets its own fonts (font size, label font or label font size on the root).
	/// </summary>
	public bool GetHasTemplateOverride()
	{
		return GetAttribute(ATTR_FONT_SIZE) != null || GetAttribute(ATTR_LABEL_FONT) != null || GetAttribute(ATTR_LABEL_FONT_SIZE) != null;
	}

	public string GetFontSize()
	{
		return GetAttribute(ATTR_FONT_SIZE) ?? string.Empty;
	}

	public string GetLabelFont()
	{
		return GetAttribute(ATTR_LABEL_FONT) ?? string.Empty;
	}

	public string GetLabelFontSize()
	{
		return GetAttribute(ATTR_LABEL_FONT_SIZE) ?? string.Empty;
	}

	public string GetDefaultFont()
	{
		return GetAttribute(ATTR_DEFAULT_FONT) ?? string.Empty;
	}

	public string GetDefaultTitle()
	{
		return GetAttribute(ATTR_DEFAULT_TITLE) ?? string.Empty;
	}

	public string GetDefaultFormat()
	{
		return GetAttribute(ATTR_DEFAULT_FORMAT) ?? string.Empty;
	}

	private string GetAttribute(string name)
	{
		if (root == null)
		{
			return null;
		}
		XAttribute attribute = root.Attribute(name);
		return attribute == null ? null : attribute.Value;
	}

	private XElement FindElement(ElementKind kind)
	{
		if (root == null)
		{
			return null;
		}
		string name = kind.ToString();
		name = char.ToLowerInvariant(name[0]) + name.Substring(1);
		foreach (XElement element in root.DescendantsAndSelf())
		{
			if (element.Name.LocalName == name)
			{
				return element;
			}
		}
		return null;
	}
}
