using System;
using System.Globalization;
using BelviVel;
using log4net;

/// <summary>
/// CONVERTS EldalorDocLevel to a handlebar for Level navigation (level)
/// </summary>
internal sealed class LevelNameFormatter : RendererBase
{
    public LevelNameFormatter(SheetDocumentBuilder p)
        : base(p)
    {
    }

    private static readonly ILog log = LogManager.GetLogger(typeof (LevelNameFormatter));
    public override String ToString(Object p1, String p2, CultureInfo p3)
    {
        // Any element other than a EldalorDocLevel throws an InvalidCastException here.
        var _level = (EldalorDocLevel) p1;

        // The level counter is set before rendering so the attribute renderer sees this level's
        // position.
        SetRenderState(context.GetLevelCounter());
        string strResult = RenderAttribute(p1, p2, context.GetLabel(_level), _level.Name, context.GetSheetName(_level));

        return strResult;
    }
}
