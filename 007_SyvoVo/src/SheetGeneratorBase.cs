/*
 * Base for sheet generators: subclasses override the Generate overloads they support and use the
 * protected helpers to fill a root template. BuildSheetPath yields the target file, and
 * LoadTemplate records an error instead of throwing when a template is missing. RenderHeadline and
 * RenderFooter keep markup from an existing file unless manual changes may be overwritten.
 * WriteSheet then adds the remaining attributes and writes through templateGroup, which is the
 * context's options source. The footer field is read by AddFooterInfo but never assigned in this
 * class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Antlr4.StringTemplate;

using SyvoVo.Converter;
using SyvoVo.Converter.Generators;
using SyvoVo.Converter.Renderers;

using BelviVel;

using log4net;

using Vis.Lotse.SymConSchemas;

/// <summary>
/// Basisklasse der Blattgeneratoren.
/// </summary>
internal abstract class SheetGeneratorBase : ISheetGenerator
{
	protected int sheetIndex;
	protected SheetGenerator templateGroup;
	protected SheetDocumentBuilder context;
	protected EldalorDocFooter footer;
	#region Constructors and specific methods

	public SheetGeneratorBase(int sheetIndex, SheetDocumentBuilder context)
	{
		this.OverwriteExistingSheet = true;
		this.sheetIndex = sheetIndex;
		this.context = context;
		templateGroup = context.GetOptionsSource();
	}
	#endregion

	private static readonly ILog logger = LogManager.GetLogger(typeof(SheetGeneratorBase));

	#region ISheetGenerator Members
	public bool OverwriteExistingSheet { get; set; }

	/// <summary>
	/// Every Generate overload here throws NotSupportedException. Calling an overload that a
	/// subclass has not overridden fails at run time.
	/// </summary>
	public virtual void Generate(DirectoryInfo path, EldalorDocContainer container)
	{
		throw new NotSupportedException();
	}

	public virtual void Generate(DirectoryInfo path, EldalorDocContainer container, EldalorDocBuilding building, bool containsLevelWithRooms)
	{
		throw new NotSupportedException();
	}

	public virtual void Generate(DirectoryInfo path, EldalorDocContainer container, EldalorDocLevel level)
	{
		throw new NotSupportedException();
	}

	public virtual void Generate(DirectoryInfo path, EldalorDocBuilding building, EldalorDocLevel level, EldalorDocRoom room, bool containsRoomWithGroups)
	{
		throw new NotSupportedException();
	}

	public virtual void Generate(DirectoryInfo path, EldalorDocBuilding building, EldalorDocLevel level, EldalorDocRoom room, EldalorDocControlGroup controlgroup, bool containsRoomControlgroupWithGroups)
	{
		throw new NotSupportedException();
	}

	public virtual void Generate(DirectoryInfo path, EldalorDocBase container)
	{
		throw new NotSupportedException();
	}

	public virtual void Generate(DirectoryInfo path)
	{
		throw new NotSupportedException();
	}

	public virtual void Generate(DirectoryInfo path, EldalorDocContainer container, IList<EldalorDocBase> statusSites, bool generateSiteOverview)
	{
		throw new NotSupportedException();
	}

	public virtual void GenerateForFunc(DirectoryInfo path, EldalorDocContainer container, IList<Pair<GenericRendererInfo, GenericRendererInfo>> pageRendererVisuFuncPairs)
	{
		throw new NotSupportedException();
	}
	#endregion
	/// <summary>
	/// Builds path/fixed folder/localSheetPath/configured sheet file name and creates the folder
	/// part first; the file itself is not created. Path.Combine drops earlier parts when a later
	/// part is rooted, so a rooted localSheetPath replaces the base path.
	/// </summary>
	protected string BuildSheetPath(DirectoryInfo path, string localSheetPath)
	{
		string fullpath = path.FullName;
		fullpath = System.IO.Path.Combine(fullpath, StringResources.GetString(47989092));
		fullpath = System.IO.Path.Combine(fullpath, localSheetPath);
		EnsureDirectory(fullpath);
		fullpath = System.IO.Path.Combine(fullpath, context.GetOptionsSource().GetSettings().TargetSheetXmlName);
		return fullpath;
	}

	protected void EnsureDirectory(string fullpath)
	{
		DirectoryInfo di = new DirectoryInfo(fullpath);
		EnsurePath(di);
	}

	/// <summary>
	/// Recurses up to the first existing or root directory, then creates each missing directory on
	/// the way back down. Refresh updates the cached Exists value of this instance after Create.
	/// </summary>
	private void EnsurePath(DirectoryInfo path)
	{
		if (path.Parent != null && !path.Exists)
		{
			EnsurePath(path.Parent);
		}

		if (!path.Exists)
		{
			path.Create();
			path.Refresh();
		}
	}

	/// <summary>
	/// Erstellt einen Dateinamen mit Prefix fuer das generierte Blatt.
	/// </summary>
	/// <returns>Dateinamen des Blattes ohne Dateiendung.</returns>
	protected string GetSheetName()
	{
		return context.GetSettings().SheetPrefix + context.GetSettings().StartSheetName;
	}

	/// <summary>
	/// Aktualisiert das Mark-Up des Blattes mit Metadaten.
	/// </summary>
	protected void AddDocumentMetadata(Template xmlRootTemplate)
	{
		string documentDate;
		string transformationDate;
		// Both dates use the same format string. The document date comes from the info text
		// through ReadDateFromStringOrNow, and the transformation date is the current local time.
		DateTime d = EldalorDocXml.ReadDateFromStringOrNow(context.GetInfoText());
		documentDate = d.ToString(SheetDocumentBuilder.defaultSheetTag);
		transformationDate = DateTime.Now.ToString(SheetDocumentBuilder.defaultSheetTag);
		xmlRootTemplate.Add(StringResources.GetString(47991246), context.GetEscapedTitle());
		xmlRootTemplate.Add(StringResources.GetString(47991259), documentDate);
		xmlRootTemplate.Add(StringResources.GetString(47991209), transformationDate);
	}

	protected void AddSiteAttribute(Template xmlRootTemplate)
	{
		// Adds the site attribute only when the template declares it and a content source exists.
		// The value is the content source id wrapped between the same two fixed strings that
		// WriteSheet uses for the sheet id.
		var queryResult = xmlRootTemplate.GetAttributes();
		if (queryResult.ContainsKey(StringResources.GetString(47991224)) && context.GetContentSource() != null)
		{
			xmlRootTemplate.Add(StringResources.GetString(47991224), StringResources.GetString(47991184) + context.GetContentSource().GetId().ToString() + StringResources.GetString(47991192));
		}
	}

	/// <summary>
	/// Splits the project's functions into groups of three, each named by a fixed prefix plus its
	/// index, then adds empty groups until there are at least four. Example: 7 functions give
	/// groups 0 to 2 holding 3, 3 and 1 items, plus an empty group 3. With 14 functions there are 5
	/// groups and no padding; with none there are four empty groups.
	/// </summary>
	protected void AddFunctionGroups(Template xmlRootTemplate)
	{
		IList<NamedControlList> groups = new List<NamedControlList>();
		int group = 0;
		int count = 0;
		var functions = this.context.GetProject().SheetConfiguartion.Functions;
		IList<EldalorDocBase> children = new List<EldalorDocBase>();
		for (int i = 0; i < functions.Children.Count; i++)
		{
			EldalorDocBase child = functions.Children[i];
			children.Add(child);
			count++;
			if (count == 3 || (i + 1) == functions.Children.Count)
			{
				NamedControlList grp = new NamedControlList(children, StringResources.GetString(47990880) + group);
				groups.Add(grp);
				children = new List<EldalorDocBase>();
				group++;
				count = 0;
			}
		}
		while (group < 4)
		{
			groups.Add(new NamedControlList(new List<EldalorDocBase>(), StringResources.GetString(47990880) + group));
			group++;
		}
		xmlRootTemplate.Add(StringResources.GetString(47990896), groups);
	}

	protected void AddHeaderInfo(Template xmlRootTemplate, string headline, string backButtonSheetName)
	{
		// The project's shared header object is added and then changed. RenderHeadline renders
		// afterwards, so the new headline and back-button name are what appear, and each call
		// overwrites them for later sheets.
		xmlRootTemplate.Add(StringResources.GetString(47990851), this.context.GetProject().SheetConfiguartion.Header);
		this.context.GetProject().SheetConfiguartion.Header.SheetHeadline = RendererBase.EscapeXml(headline);
		this.context.GetProject().SheetConfiguartion.Header.BackButtonSheetName = backButtonSheetName;
	}

	protected void AddFooterInfo(Template xmlRootTemplate)
	{
		xmlRootTemplate.Add(StringResources.GetString(47990871), footer);
	}

	protected IList<NamedControlList> GroupChildren(IList<EldalorDocBase> items)
	{
		IList<NamedControlList> groups = new List<NamedControlList>();
		foreach (EldalorDocBase item in items)
		{
			// Every item must be a EldalorDocContainer; any other item gives null here and a
			// NullReferenceException when Children is read.
			groups.Add(new NamedControlList((item as EldalorDocContainer).Children, context.GetGroupKey(item)));
		}
		return groups;
	}

	/// <summary>
	/// A missing template is added to the converter result's error list and null is returned, so
	/// callers check for null instead of catching.
	/// </summary>
	protected Template LoadTemplate(string name)
	{
		Template template = templateGroup.GetTemplateByName(name);
		if (template == null)
		{
			IList<ConverterError> errors = context.GetConverterResult().Errors;
			errors.Add(new ConverterError(ConverterError.ERROR_TEMPLATE_NOT_FOUND_ARG0_NAME, new string[] { name }));
		}
		return template;
	}

	/// <summary>
	/// Header markup from the file is kept only when manual changes may not be overwritten and that
	/// markup is non-empty. Otherwise the header info is added and the template is rendered with
	/// the invariant culture. RenderFooter follows the same rule.
	/// </summary>
	protected string RenderHeadline(Template template, ConversionFileReader reader, string headline, string backButtonSheetName)
	{
		string result = string.Empty;
		if (!context.GetSettings().OverwriteManualChanges)
		{
			bool present = reader.IsKindPresent(ConversionFileReader.ElementKind.Header);
			if (present)
			{
				result = reader.GetKindInnerXml(ConversionFileReader.ElementKind.Header);
			}
		}
		if (string.IsNullOrEmpty(result))
		{
			AddHeaderInfo(template, headline, backButtonSheetName);
			result = template.Render(CultureInfo.InvariantCulture);
		}
		return result;
	}

	protected string RenderFooter(Template template, ConversionFileReader reader)
	{
		string result = string.Empty;
		if (!context.GetSettings().OverwriteManualChanges)
		{
			bool present = reader.IsKindPresent(ConversionFileReader.ElementKind.Footer);
			if (present)
			{
				result = reader.GetKindInnerXml(ConversionFileReader.ElementKind.Footer);
			}
		}
		if (string.IsNullOrEmpty(result))
		{
			AddFooterInfo(template);
			result = template.Render(CultureInfo.InvariantCulture);
		}
		return result;
	}

	/// <summary>
	/// For a compliant file where manual changes are kept, the override template is filled with
	/// five reader values if the reader reports an override; otherwise the default template gets
	/// three values. Any other case renders the plain template with no values. A missing template
	/// leaves the presentation empty, and the compliance flag is then added under two names.
	/// </summary>
	protected void AddPresentationFields(Template template, ConversionFileReader reader)
	{
		string presentation = string.Empty;
		if (reader.GetIsCompliant() && !context.GetSettings().OverwriteManualChanges)
		{
			if (reader.GetHasTemplateOverride())
			{
				Template overrideTemplate = LoadTemplate(StringResources.GetString(47990827));
				if (overrideTemplate != null)
				{
					overrideTemplate.Add(StringResources.GetString(47990796), reader.GetFontSize());
					overrideTemplate.Add(StringResources.GetString(47990812), reader.GetLabelFont());
					overrideTemplate.Add(StringResources.GetString(47991018), reader.GetLabelFontSize());
					overrideTemplate.Add(StringResources.GetString(47991030), reader.GetDefaultTitle());
					overrideTemplate.Add(StringResources.GetString(47990979), reader.GetDefaultFormat());
					presentation = overrideTemplate.Render(CultureInfo.InvariantCulture);
				}
			}
			else
			{
				Template defaultTemplate = LoadTemplate(StringResources.GetString(47990990));
				if (defaultTemplate != null)
				{
					defaultTemplate.Add(StringResources.GetString(47990951), reader.GetDefaultFont());
					defaultTemplate.Add(StringResources.GetString(47991030), reader.GetDefaultTitle());
					defaultTemplate.Add(StringResources.GetString(47990979), reader.GetDefaultFormat());
					presentation = defaultTemplate.Render(CultureInfo.InvariantCulture);
				}
			}
		}
		else
		{
			Template plainTemplate = LoadTemplate(StringResources.GetString(47990963));
			if (plainTemplate != null)
			{
				presentation = plainTemplate.Render(CultureInfo.InvariantCulture);
			}
		}
		template.Add(StringResources.GetString(47990931), presentation);
		template.Add(StringResources.GetString(47991660), reader.GetIsCompliant());
		template.Add(StringResources.GetString(47991625), reader.GetIsCompliant());
	}

	/// <summary>
	/// Adds the site attribute, a new id, the DOM id, the three rendered parts, flags for which
	/// parts exist in the read file, the presentation fields and the metadata. StringTemplate turns
	/// a second Add of the same name into a list, so pass a template that has not been filled
	/// before.
	/// </summary>
	protected void WriteSheet(string sheetPath, Template template, string headlineText, string contentText, string footerText, ConversionFileReader reader)
	{
		AddSiteAttribute(template);
		// A new Guid per call gives each write a different sheet id, even when the same path is
		// rewritten.
		template.Add(StringResources.GetString(47991590), StringResources.GetString(47991184) + Guid.NewGuid().ToString() + StringResources.GetString(47991192));
		template.Add(StringResources.GetString(47991604), context.GetSettings().DomId);
		template.Add(StringResources.GetString(47991552), headlineText);
		template.Add(StringResources.GetString(47991565), contentText);
		template.Add(StringResources.GetString(47991579), footerText);
		template.Add(StringResources.GetString(47991784), reader.IsKindPresent(ConversionFileReader.ElementKind.Header));
		template.Add(StringResources.GetString(47991807), reader.IsKindPresent(ConversionFileReader.ElementKind.Content));
		template.Add(StringResources.GetString(47991767), reader.IsKindPresent(ConversionFileReader.ElementKind.Footer));
		AddPresentationFields(template, reader);
		AddDocumentMetadata(template);
		templateGroup.WriteSheet(template, sheetPath);
	}
}
