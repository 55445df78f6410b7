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
    public override String ToString(Object pValue, String pFormatString, CultureInfo pCulture)
    {
        // Any element other than a EldalorDocLevel throws an InvalidCastException here.
        var _level = (EldalorDocLevel) pValue;

        // The level counter is set before rendering so the attribute renderer sees this level's
        // position.
        SetRenderState(context.GetLevelCounter());
        string strResult = RenderAttribute(pValue, pFormatString, context.GetLabel(_level), _level.Name, context.GetSheetName(_level));

        return strResult;
    }
}
