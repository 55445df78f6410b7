/*
 * Renders an EldalorDocColourControl through the shared template renderer and picks its suffix,
 * separator and terminator strings from the control's parent. The constructor installs defaults.
 * Each ToString call then overwrites those strings and the isTopLevel flag before calling
 * RenderWith, so these settings stay on the instance until the next call.
 */
using BelviVel;
using log4net;
using System.Globalization;

sealed class ColourControlFormatter : BaseTemplateRenderer {
    #region Attributes
    //Logger
    private static readonly ILog logger = LogManager.GetLogger(typeof(ColourControlFormatter));
    #endregion

    #region Constructor	

    public ColourControlFormatter(SheetDocumentBuilder builder)
        : base(builder) {
        SetPrefix(StringResources.GetString(47996161));
        SetSuffix(StringResources.GetString(47996185));
        SetSeparator(StringResources.GetString(47996185));
        SetTerminator(StringResources.GetString(47996185));
    }
    #endregion
    public override string ToString(object obj, string format, CultureInfo formatProvider) {
        // The cast throws InvalidCastException for any object that is not an
        // EldalorDocColourControl.
        var doc = (EldalorDocColourControl)obj;

        // A null parent fails this test and takes the top-level branch.
        if (doc.Parent is EldalorDocCentralSite) {
            isTopLevel = false;
            string centralSiteValue = StringResources.GetString(47996400);
            SetSuffix(centralSiteValue);
            SetSeparator(centralSiteValue);
            SetTerminator(centralSiteValue);
        } else {
            isTopLevel = true;
            SetSuffix(StringResources.GetString(47996185));
            SetSeparator(StringResources.GetString(47996185));
            SetTerminator(StringResources.GetString(47996185));
        }
        return RenderWith(obj, format, formatProvider, new object[0]);
    }
}
