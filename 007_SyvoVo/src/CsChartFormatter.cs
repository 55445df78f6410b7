/*
 * Renders a chart element with fixed wrapper strings that are set once in the constructor and
 * never changed.
 */
using System;
using System.Globalization;
using log4net;

/// <summary>
/// Renders an element with the default wrapper strings and returns html code
/// </summary>
internal sealed class CsChartFormatter : BaseTemplateRenderer
{
    public CsChartFormatter(SheetDocumentBuilder p) : base(p)
    {
        SetPrefix(StringResources.GetString(47998232));
        SetSuffix(StringResources.GetString(47998442));
        SetSeparator(StringResources.GetString(47998459));
        SetTerminator(StringResources.GetString(47998412));
    }

    private static readonly ILog log = LogManager.GetLogger(typeof (CsChartFormatter));
    public override String ToString(Object pValue, String pFormatString, CultureInfo pCulture)
    {
        // The empty array passes no named arguments beyond what RenderWith takes from the element
        // itself.
        return RenderWith(pValue, pFormatString, pCulture, new object[0]);
    }
}
