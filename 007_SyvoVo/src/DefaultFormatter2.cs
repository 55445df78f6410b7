using System;
using System.Globalization;
using log4net;

/// <summary>
/// Renders an element with the default wrapper strings and returns html code
/// </summary>
internal sealed class DefaultFormatter2 : BaseTemplateRenderer
{
    /// <summary>
    /// Uses its own fixed wrapper strings and adds no extra template arguments.
    /// </summary>
    public DefaultFormatter2(SheetDocumentBuilder p) : base(p)
    {
        SetPrefix(StringResources.GetString(47998232));
        SetSuffix(StringResources.GetString(47998442));
        SetSeparator(StringResources.GetString(47998459));
        SetTerminator(StringResources.GetString(47998412));
    }

    private static readonly ILog log = LogManager.GetLogger(typeof (DefaultFormatter2));
    public override String ToString(Object p1, String p2, CultureInfo p3)
    {
        return RenderWith(p1, p2, p3, new object[0]);
    }
}
