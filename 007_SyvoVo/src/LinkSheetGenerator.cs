using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Antlr4.StringTemplate;
using BelviVel;
using SyvoVo.Converter;
using log4net;

// ReSharper disable StringLiteralTypo

/// <summary>
/// Generation code of sheets for functions that embed an URL site and
/// arrange their child elements in a configured layout.
/// </summary>
internal sealed class LinkSheetGenerator : SheetGeneratorBase
{
    /// <summary>
    /// Class initialization.
    /// </summary>
    /// <param name="sheetIndex">Index of the sheet template to use.</param>
    /// <param name="documentBuilder">The builder of the sheet document.</param>
    public LinkSheetGenerator(int sheetIndex, SheetDocumentBuilder documentBuilder)
        : base(sheetIndex, documentBuilder)
    {
    }
    /// <summary>
    /// The logger of this class.
    /// </summary>
    private static readonly ILog sLogger = LogManager.GetLogger(typeof(LinkSheetGenerator));

    /// <summary>
    /// Generate a sheet for a function that embeds an URL site.
    /// </summary>
    /// <param name="targetDir">Generate the files into this directory.</param>
    /// <param name="container">The information about the container we have to
    /// generate (written to the file).</param>
    /// <param name="partElems">The (top level) child-elements placed into the layout.</param>
    /// <param name="humanReadableNames">Use mapping to get more user friendly element names.</param>
    public override void Generate(DirectoryInfo targetDir, EldalorDocContainer container,
        IList<EldalorDocBase> partElems, bool humanReadableNames)
    {
        // The name mapping flag has no effect on this kind of sheet; only the target, the
        // container and its child elements are passed on.
        Generate(targetDir, container, partElems);
    }

    /// <summary>
    /// Generate a sheet for a function that embeds an URL site.
    /// </summary>
    /// <param name="targetDir">Generate the files into this directory.</param>
    /// <param name="container">The information about the container we have to
    /// generate (written to the file).</param>
    /// <param name="partElems">The (top level) child-elements placed into the layout.</param>
    private void Generate(DirectoryInfo targetDir, EldalorDocBase container, IList<EldalorDocBase> partElems)
    {
        // Only functions can be linked to an embedded URL site. For any other container an error
        // is logged and no file is written.
        var fdFunc = container as EldalorDocFunction;
        if (fdFunc == null)
        {
            sLogger.ErrorFormat(StringResources.GetString(47989794), container.Name);
            return;
        }

        // This sheet always uses the fourth footer, whatever the name mapping setting is.
        footer = context.GetFooterFour();
        string sheetName = context.GetSheetName(container);
        if (sLogger.IsInfoEnabled) sLogger.Info(StringResources.GetString(47990252) + sheetName);
        string targetFullname = BuildSheetPath(targetDir, sheetName);
        var reader = new ConversionFileReader(context.GetConverterResult().Errors);
        reader.LoadFile(targetFullname);
        // While manual changes are kept, an existing file that the reader reports as incomplete is
        // left untouched.
        if (!context.GetSettings().OverwriteManualChanges
            && reader.FileExists()
            && reader.IsIncomplete())
        {
            return;
        }

        /*
         * Get the sheet, headline, content and footer template.
         */
        Template fileTemplate = templateGroup.GetTemplate(sheetIndex);
        Template headlineTemplate = LoadTemplate(StringResources.GetString(47989762));
        Template contentTemplate = LoadTemplate(StringResources.GetString(47989997));
        Template footerTemplate = LoadTemplate(StringResources.GetString(47989977));
        // If any template is missing, generation stops without a log entry and no file is written.
        if ((fileTemplate == null) || (headlineTemplate == null) ||
            (contentTemplate == null) || (footerTemplate == null))
        {
            return;
        }

        bool hasError;
        string headlineText = RenderHeadline(headlineTemplate, reader, container.Name, string.Empty);
        string footerText = RenderFooter(footerTemplate, reader);
        string contentText = RenderContent(contentTemplate, reader, fdFunc, partElems, out hasError);
        // When no layout could be built, nothing is written, so an existing file stays as it was.
        if (!hasError)
        {
            WriteSheet(targetFullname, fileTemplate, headlineText, contentText, footerText, reader);
        }
    }

    /// <summary>
    /// Render the content of the sheet, or take it from the existing file if
    /// manual changes must be kept.
    /// </summary>
    private string RenderContent(Template contentTemplate, ConversionFileReader reader, EldalorDocFunction function,
        IList<EldalorDocBase> partElems, out bool hasError)
    {
        string content = string.Empty;
        hasError = false;
        // While manual changes are kept, the content section of the existing file is reused. An
        // empty or absent section falls through to generation.
        if (!context.GetSettings().OverwriteManualChanges)
        {
            if (reader.IsKindPresent(ConversionFileReader.ElementKind.Content))
            {
                content = reader.GetKindInnerXml(ConversionFileReader.ElementKind.Content);
            }
        }
        if (string.IsNullOrEmpty(content))
        {
            EldalorDocEmbeddedUrlSite site = context.GetProject().EmbeddedUrlSites
                .GetSiteByFunctionName(((EldalorDocControlBase)function).Type);
            if (site != null)
            {
                int childCount = partElems.Count;
                int preferredCount = Convert.ToInt32(site.PreferredCountOfVisibleElementsAtOnce);
                IList<EmbeddedSiteConfs> confsList = templateGroup.GetSettings().EmbeddedSiteConfsList;
                // The preferred count may fall back to a smaller layout; see FindSiteConfs.
                EmbeddedSiteConfs siteConfs = FindSiteConfs(confsList, preferredCount);
                if (siteConfs != null)
                {
                    // The layout must be for exactly as many child elements as are given, and the
                    // first match wins. For example, 3 children with a preferred count of 4 need a
                    // configuration with ActualElements 3 in the set chosen for 4, or for its
                    // fallback.
                    EmbeddedSiteConf siteConf = siteConfs.Confs.FirstOrDefault(c => c.ActualElements == childCount);
                    if (siteConf != null)
                    {
                        List<TemplateElement> elements = BuildTemplateElements(siteConf, partElems);
                        contentTemplate.Add(StringResources.GetString(47989892), elements);
                        content = contentTemplate.Render(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        sLogger.ErrorFormat(StringResources.GetString(47989908), childCount);
                        hasError = true;
                    }
                }
                else
                {
                    sLogger.Error(StringResources.GetString(47990599));
                    hasError = true;
                }
            }
            else
            {
                sLogger.Error(StringResources.GetString(47990570));
                hasError = true;
            }
        }
        return content;
    }

    /// <summary>
    /// Build the template elements of the layout for the given child-elements.
    /// </summary>
    private List<TemplateElement> BuildTemplateElements(EmbeddedSiteConf siteConf, IList<EldalorDocBase> partElems)
    {
        // This map is shared across all configuration children. A port connector only finds ports
        // registered by a child listed before it; otherwise no connection is added.
        var portsByIdentifier = new Dictionary<string, List<string>>();
        var elements = new List<TemplateElement>();
        // This holds the same instances as the elements list, typed as objects so it can be
        // assigned as children. Changes made through one list show through the other.
        var elementObjects = new List<object>();
        CreateElements(elements, elementObjects, partElems);
        List<TemplateElement> result = ArrangeElements(elements, elementObjects, portsByIdentifier, siteConf, partElems);
        return result;
    }

    /// <summary>
    /// Create one template element for every child-element.
    /// </summary>
    private void CreateElements(List<TemplateElement> elements, List<object> elementObjects,
        IList<EldalorDocBase> partElems)
    {
        foreach (EldalorDocBase doc in partElems)
        {
            var element = new TemplateElement();
            element.UseValuesFrom(doc);
            // The number is the child's position, so configuration indices match it. For example,
            // the third child gets the prefix followed by 2.
            element.Identifier = StringResources.GetString(47990545) + elements.Count;
            elements.Add(element);
            elementObjects.Add(element);
        }
    }

    /// <summary>
    /// Arrange the elements according to the children of the site configuration.
    /// </summary>
    private List<TemplateElement> ArrangeElements(List<TemplateElement> elements, List<object> elementObjects,
        Dictionary<string, List<string>> portsByIdentifier, EmbeddedSiteConf siteConf, IList<EldalorDocBase> partElems)
    {
        var result = new List<TemplateElement>();
        foreach (TemplateElement confElement in siteConf.Children)
        {
            // Changes to label, children and attributes are made on a copy, not on the
            // configuration element.
            TemplateElement clone = confElement.Clone();
            // A placeholder itself is never added. PlaceElement adds the element it refers to
            // instead.
            if (IsAddedDirectly(confElement.TemplateName))
            {
                result.Add(clone);
            }
            InsertElements(elements, elementObjects, portsByIdentifier, clone, confElement);
            ApplyLabel(partElems, clone);
            string templateName = confElement.TemplateName;
            // An element without a template name keeps its inserted children and label and needs
            // no further handling.
            if (templateName == null)
            {
                continue;
            }
            // Names are compared on the configuration element, because ConnectPort overwrites the
            // clone's template name.
            if (templateName == StringResources.GetString(47990752))
            {
                PlaceElement(result, elements, confElement);
            }
            else if (templateName == StringResources.GetString(47990775))
            {
                ConnectPort(portsByIdentifier, confElement, clone);
            }
            else if (templateName == StringResources.GetString(47990744))
            {
                ApplyBackgrounds(clone);
            }
        }
        return result;
    }

    /// <summary>
    /// Placeholders are replaced by the element they refer to and are not added themselves.
    /// </summary>
    private bool IsAddedDirectly(string templateName)
    {
        bool isAdded = templateName != StringResources.GetString(47990752);
        return isAdded;
    }

    /// <summary>
    /// Insert the child-elements named by the configuration into the clone.
    /// </summary>
    private void InsertElements(List<TemplateElement> elements, List<object> elementObjects,
        Dictionary<string, List<string>> portsByIdentifier, TemplateElement clone, TemplateElement confElement)
    {
        // This value inserts every child. The clone's children then become the shared object list
        // itself.
        if (clone.InsertElements == StringResources.GetString(47990706))
        {
            var ports = new List<string>();
            // An identifier used twice replaces the earlier port list.
            portsByIdentifier[clone.Identifier] = ports;
            clone.Children = elementObjects;
            // For the port template, each inserted element becomes a port named by the prefix and
            // a running count. For example, three elements get the prefix followed by 0, 1 and 2.
            if (confElement.TemplateName == StringResources.GetString(47990716))
            {
                foreach (TemplateElement element in elements)
                {
                    element.InPort = true;
                    element.PortName = StringResources.GetString(47990675) + ports.Count;
                    // An element inserted into several port containers keeps the size and port
                    // name of the last one.
                    element.W = clone.W;
                    element.H = clone.H;
                    ports.Add(element.PortName);
                }
            }
        }
        else if (!string.IsNullOrEmpty(clone.InsertElements))
        {
            List<string> ports = null;
            if (confElement.TemplateName == StringResources.GetString(47990716))
            {
                ports = new List<string>();
                portsByIdentifier[clone.Identifier] = ports;
            }
            var children = new List<object>();
            clone.Children = children;
            // Indices refer to child positions. Entries that cannot be parsed become -1 and are
            // then skipped like any other out-of-range index.
            int[] indices = ParseIndices(clone.InsertElements);
            foreach (int index in indices)
            {
                // An index listed twice adds the element twice and gives it two port names, of
                // which the element keeps the last.
                if (index >= 0 && index < elements.Count)
                {
                    TemplateElement element = elements[index];
                    children.Add(element);
                    if (ports != null)
                    {
                        element.InPort = true;
                        element.PortName = StringResources.GetString(47990675) + ports.Count;
                        element.W = clone.W;
                        element.H = clone.H;
                        ports.Add(element.PortName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Take the label from the child-element the configuration refers to.
    /// </summary>
    private void ApplyLabel(IList<EldalorDocBase> partElems, TemplateElement clone)
    {
        // The value is an index into the child elements. An unparsable or out-of-range value
        // leaves the label as configured.
        if (!string.IsNullOrEmpty(clone.LabelFromElement))
        {
            int index;
            if (int.TryParse(clone.LabelFromElement, out index) && index >= 0 && index < partElems.Count)
            {
                // The name is escaped because the label is put into markup.
                clone.Label = RendererBase.EscapeXml(partElems[index].Name);
            }
        }
    }

    /// <summary>
    /// Put the referenced element at the position of the placeholder.
    /// </summary>
    private void PlaceElement(List<TemplateElement> result, List<TemplateElement> elements,
        TemplateElement placeholder)
    {
        int index;
        // With an invalid index, neither the placeholder nor any element takes this position.
        if (int.TryParse(placeholder.Element, out index) && index >= 0 && index < elements.Count)
        {
            TemplateElement element = elements[index];
            // The geometry is written onto the shared element, so it also applies wherever that
            // element was inserted.
            element.X = placeholder.X;
            element.Y = placeholder.Y;
            element.W = placeholder.W;
            element.H = placeholder.H;
            result.Add(element);
        }
    }

    /// <summary>
    /// Connect the clone to a port of an element it refers to.
    /// </summary>
    private void ConnectPort(Dictionary<string, List<string>> portsByIdentifier, TemplateElement confElement,
        TemplateElement clone)
    {
        // A connector is rendered with the same template as background elements and gets the
        // backgrounds.
        clone.TemplateName = StringResources.GetString(47990744);
        clone.SetBackgrounds(templateGroup.GetBackgrounds());
        object targetValue;
        object portValue;
        if (confElement.AttribValues.TryGetValue(StringResources.GetString(47990687), out targetValue)
            && confElement.AttribValues.TryGetValue(StringResources.GetString(47990380), out portValue))
        {
            try
            {
                string target = Convert.ToString(targetValue);
                int portIndex = Convert.ToInt32(portValue);
                List<string> ports;
                // The port index must refer to a port already registered for the target. A
                // conversion failure, a negative index or a duplicate attribute throws; the
                // exception is discarded, and the attributes added up to that point stay on the
                // clone.
                if (portsByIdentifier.TryGetValue(target, out ports) && ports.Count > portIndex)
                {
                    clone.AttribValues.Add(StringResources.GetString(47990397), StringResources.GetString(47990354));
                    clone.AttribValues.Add(StringResources.GetString(47990321), target);
                    clone.AttribValues.Add(StringResources.GetString(47990274), ports[portIndex]);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Background elements get the current backgrounds set on their copy.
    /// </summary>
    private void ApplyBackgrounds(TemplateElement clone)
    {
        clone.SetBackgrounds(templateGroup.GetBackgrounds());
    }

    /// <summary>
    /// Parse a list of indices separated by '|'; invalid entries become -1.
    /// </summary>
    private int[] ParseIndices(string text)
    {
        // For example, "0|2|x" gives 0, 2 and -1.
        string[] parts = text.Split('|');
        var indices = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            if (!int.TryParse(parts[i], out indices[i]))
            {
                indices[i] = -1;
            }
        }
        return indices;
    }

    /// <summary>
    /// Find the site configurations for the preferred count of visible elements,
    /// falling back to fewer elements at once.
    /// </summary>
    private EmbeddedSiteConfs FindSiteConfs(IList<EmbeddedSiteConfs> confsList, int preferredCount)
    {
        // Fallbacks are 4 to 2 to 1 and 2 to 1. Any other count without an exact match yields
        // null, which is logged as an error.
        EmbeddedSiteConfs result = confsList.FirstOrDefault(c => c.ElementsAtOnce == preferredCount);
        if (result == null)
        {
            switch (preferredCount)
            {
                case 4:
                    result = confsList.FirstOrDefault(c => c.ElementsAtOnce == 2);
                    break;
                case 2:
                    result = confsList.FirstOrDefault(c => c.ElementsAtOnce == 1);
                    break;
            }
        }
        // This covers a preferred count of 4 when no layout for 2 elements exists either.
        if (result == null && preferredCount == 4)
        {
            result = confsList.FirstOrDefault(c => c.ElementsAtOnce == 1);
        }
        return result;
    }
}
