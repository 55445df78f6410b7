/*
 * Formats a quicklink element in one of two ways, chosen by the first format argument: as a full
 * quicklink tile, or as a link label. Both ways pad the row with empty slots, but only once the
 * last quicklink is reached, up to a maximum taken from the settings for the left or right area.
 * Before rendering, the element is changed in place: its Name is escaped and, for tiles, its
 * Symbol is filled in. Style and class come from a type-to-case dictionary that is built lazily
 * and shared through QuickLinkTypeIndex.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BelviVel;
using log4net;
using StringTemplate = Antlr4.StringTemplate.Template;

/// <summary>
/// CONVERTS EldalorDocQuickLink to a handlebar (quickLink)
/// </summary>
internal sealed class QuickLinkFormatter : BaseTemplateRenderer
{
    public QuickLinkFormatter(SheetDocumentBuilder p) : base(p)
    {
        SetPrefix(StringResources.GetString(47999422));
        SetSuffix(StringResources.GetString(47999390));
        SetSeparator(StringResources.GetString(47999390));
        SetTerminator(StringResources.GetString(47999390));
    }

    private static readonly ILog log = LogManager.GetLogger(typeof (QuickLinkFormatter));

    public override string ToString(object pValue, string pFormatString, CultureInfo pCulture)
    {
        // ParseArgs fills argParts, and argParts[0] picks the rendering path below.
        ParseArgs(pFormatString);
        var _celem = pValue as EldalorDocQuickLink;
        // The escaped name is written back to the element, so templates that read the element see
        // the escaped form.
        _celem.Name = EscapeXml(_celem.Name);
        string _pageId = context.GetLabel(pValue);
        string _strResult = string.Empty;
        if (argParts[0].StartsWith(StringResources.GetString(47994498)))
            _strResult = RenderQuickLink(_celem, _pageId, GetSuffix(),
                new object[] { StringResources.GetString(47994523), _celem });
        else if (argParts[0].StartsWith(StringResources.GetString(47995241)))
            _strResult = RenderLinkLabel(_celem, _pageId, argParts[0]);

        // If argParts[0] matches neither prefix, the result stays an empty string.
        return _strResult;
    }

    protected string RenderLinkLabel(EldalorDocQuickLink _celem, string _pageId, string _templateType)
    {
        // The label itself is rendered with the template type taken from argParts[0]. Any padding
        // slots are appended after it.
        string _html = RenderSingle(_pageId, argParts[0]);

        _html += placeholderHandlebarTemplateWithIndexVariable(_celem.Area, argParts[0]);

        return _html;
    }
    /// <summary>
    ///     Renders a quicklink with its template and appends the remaining empty slots.
    /// </summary>
    protected string RenderQuickLink(EldalorDocQuickLink _celem, string _pageId, string _suffix,
        object[] _args)
    {
        StringTemplate _hb;
        // Two flags give four cases. The first quicklink of its area and any later one each choose
        // between a left template and a non-left template.
        bool _isLeft = _celem.Type == StringResources.GetString(47998804);
        _hb = null;
        if (isFirstQl(_celem))
        {
            if (_isLeft)
                _hb = templateStore.GetTemplateByName(StringResources.GetString(47999045));
            else
                _hb = templateStore.GetTemplateByName(StringResources.GetString(47999008));
        }
        else
        {
            if (_isLeft)
                _hb = templateStore.GetTemplateByName(StringResources.GetString(47998983));
            else
                _hb = templateStore.GetTemplateByName(StringResources.GetString(47999390));
        }

        string _html = string.Empty;
        if (_hb != null)
        {
            string quicklinkStyle;
            string quicklinkClass;
            // Style and class are computed for every quicklink, but only the non-left path passes
            // them to the template.
            getClassAndStyle(_celem, out quicklinkStyle, out quicklinkClass);

            // setSymbol must run before rendering so that the template sees the filled-in Symbol
            // of the element.
            setSymbol(_celem);
            if (_isLeft)
            {
                _hb.Add(StringResources.GetString(47988738), _pageId);
                _html += _hb.Render();
            }
            else
                _html += RenderAttributeList(_pageId, null, false, _hb, ConcatArguments(_args, new object[]
                {
                    StringResources.GetString(47999344), quicklinkStyle,
                    StringResources.GetString(47999202), quicklinkClass
                }));

            // Padding is appended only after a template was found. A missing template returns an
            // empty string.
            _html += renderRestSlots(_celem.Area);
        }
        else
            templateStore.ReportMissingTemplate(StringResources.GetString(47999390));
        return _html;
    }

    // renders remaining Quicklink slots ... makes sure there are always the same number of Quicklink slots across all our Quicklinks
    private string renderRestSlots(string _area)
    {
        // For this one area value no padding is rendered.
        if (_area == StringResources.GetString(47989501))
            return string.Empty; // align left part to the left and don't render empty rows at the end

        string _html = string.Empty;
        int _iMaxColumns = 0;
        if (_area == StringResources.GetString(47998820))
            _iMaxColumns = context.GetOptionsSource().GetSettings().MaxQuicklinkSlotsLeft;
        else
            _iMaxColumns = context.GetOptionsSource().GetSettings().MaxQuicklinkSlotsRight;

        // Padding is added only after the last quicklink. For example, a maximum of 6 slots with
        // mode 4 renders 2 empty slots, with suffixes 0 and 1. When mode is equal to or above the
        // maximum, the loop does not run.
        if (index == mode - 1) // only at last Quicklink
        {
            int _iLoops = _iMaxColumns - mode;
            for (int _x = 0; _x < _iLoops; _x++)
                _html += renderRestSlotQuicklink(_x);
        }
        return _html;
    }

    private string placeholderHandlebarTemplateWithIndexVariable(string _area, string _templateType)
    {
        if (_area == StringResources.GetString(47989501))
            return string.Empty;

        string _html = string.Empty;

        int _iMaxColumns = 0;
        if (_area == StringResources.GetString(47998820))
            _iMaxColumns = context.GetOptionsSource().GetSettings().MaxQuicklinkSlotsLeft;
        else
            _iMaxColumns = context.GetOptionsSource().GetSettings().MaxQuicklinkSlotsRight;

        if (index == mode - 1) // only at last Quicklink
        {
            // This is the same count as in renderRestSlots, but each empty slot is rendered
            // through RenderSingle with the caller's template type, not as a quicklink template.
            int _iLoops = _iMaxColumns - mode;
            for (int _x = 0; _x < _iLoops; _x++)
                _html += RenderSingle(string.Concat(StringResources.GetString(47991449), _x), _templateType);
        }
        return _html;
    }
    private string renderRestSlotQuicklink(int pSlotIndex)
    {
        // The template is fetched again for each slot, so every empty slot gets its own index
        // attribute.
        StringTemplate _handlebar = templateStore.GetTemplateByName(StringResources.GetString(47998983));
        string _html = string.Empty;
        if (_handlebar != null)
        {
            _handlebar.Add(StringResources.GetString(47988738), string.Concat(StringResources.GetString(47991449), pSlotIndex));
            _html = _handlebar.Render();
        }
        return _html;
    }

    private void setSymbol(EldalorDocQuickLink pQl)
    {
        // A symbol that is already set is kept unchanged.
        if (!string.IsNullOrEmpty(pQl.Symbol))
            return;

        if (pQl.ImageBlock != null)
        {
            // The image source has its placeholders replaced first, and is escaped afterwards.
            pQl.Symbol = PlaceholderReplacer.ApplyPlaceholder(templateStore, pQl.ImageBlock.Source);
            pQl.Symbol = EscapeXml(pQl.Symbol);
        }

        string type;
        if ((type = pQl.Type) != null)
        {
            // A matching type overwrites any symbol taken from the image block. An unmatched type
            // leaves that symbol as it is. Two of the seven types in getClassAndStyle have no
            // branch here.
            if (type == StringResources.GetString(47990122))
                pQl.Symbol = templateStore.RenderText(StringResources.GetString(47990076));
            else if (type == StringResources.GetString(47998791))
                pQl.Symbol = templateStore.RenderText(StringResources.GetString(47990133));
            else if (type == StringResources.GetString(47989490))
                pQl.Symbol = templateStore.RenderText(StringResources.GetString(47999143));
            else if (type == StringResources.GetString(47999223))
                pQl.Symbol = templateStore.RenderText(StringResources.GetString(47999167));
            else if (type == StringResources.GetString(47999183))
                pQl.Symbol = templateStore.RenderText(StringResources.GetString(47999844));
        }
    }

    private bool isFirstQl(EldalorDocQuickLink pQl)
    {
        // This is true only for the first index of one particular area. The other area never uses
        // the first-quicklink templates.
        return pQl.Area == StringResources.GetString(47998820) &&
               index == 0;
    }

    /// <summary>
    ///     Determines the style and class of the quicklink from its type.
    /// </summary>
    private void getClassAndStyle(EldalorDocQuickLink pQl, out string pQuicklinkStyle, out string pQuicklinkClass)
    {
        pQuicklinkStyle = StringResources.GetString(47999267);
        pQuicklinkClass = string.Empty;
        string type;
        if ((type = pQl.Type) != null)
        {
            // The dictionary is built on first use and kept in a static member, so later calls
            // only look up the type string.
            if (QuickLinkTypeIndex.Indexes == null)
            {
                QuickLinkTypeIndex.Indexes = new Dictionary<string, int>(7)
                {
                    {StringResources.GetString(47990122), 0},
                    {StringResources.GetString(47998791), 1},
                    {StringResources.GetString(47989490), 2},
                    {StringResources.GetString(47989575), 3},
                    {StringResources.GetString(47989627), 4},
                    {StringResources.GetString(47999223), 5},
                    {StringResources.GetString(47999183), 6}
                };
            }
            int num;
            // A type that is not in the dictionary keeps the default style and an empty class.
            if (QuickLinkTypeIndex.Indexes.TryGetValue(type, out num))
            {
                switch (num)
                {
                    case 0:
                        pQuicklinkStyle = StringResources.GetString(47999305);
                        break;
                    case 1:
                        pQuicklinkStyle = StringResources.GetString(47999817);
                        pQuicklinkClass = templateStore.RenderText(StringResources.GetString(47999781));
                        break;
                    case 2:
                        pQuicklinkStyle = StringResources.GetString(47999267);
                        // The class is the sheet prefix concatenated with the start sheet name
                        // from the settings.
                        pQuicklinkClass = string.Concat(context.GetSettings().SheetPrefix, context.GetSettings().StartSheetName);
                        break;
                    case 3:
                        pQuicklinkStyle = StringResources.GetString(47999267);
                        // Cases 3 and 4 give the same result: the default style, with the
                        // quicklink's own sheet name as the class.
                        pQuicklinkClass = context.GetSheetName(pQl);
                        break;
                    case 4:
                        pQuicklinkStyle = StringResources.GetString(47999267);
                        pQuicklinkClass = context.GetSheetName(pQl);
                        break;
                    case 5:
                        pQuicklinkStyle = StringResources.GetString(47999748);
                        break;
                    case 6:
                        pQuicklinkStyle = StringResources.GetString(47999970);
                        break;
                }
            }
        }
    }
}
