/*
 * Renders an EldalorDocSlatBlind through the shared template renderer and switches its suffix,
 * separator and terminator strings according to the blind's parent. The constructor installs the
 * top-level strings. Each ToString call rewrites them and the isTopLevel flag before RenderWith,
 * so the instance keeps the state of its last call.
 */
using BelviVel;
using log4net;
using System.Globalization;

sealed class SlatBlindFormatter : BaseTemplateRenderer {
    #region Attributes
    //Logger
    private static readonly ILog logger = LogManager.GetLogger(typeof(SlatBlindFormatter));
    #endregion

    #region Constructor	

    public SlatBlindFormatter(SheetDocumentBuilder builder)
        : base(builder) {
        SetPrefix(StringResources.GetString(47999936));
        SetSuffix(StringResources.GetString(47999956));
        SetSeparator(StringResources.GetString(47999911));
        SetTerminator(StringResources.GetString(47999930));
    }
    #endregion
    public override string ToString(object obj, string format, CultureInfo formatProvider) {
        var doc = (EldalorDocSlatBlind)obj;

        if (doc.Parent is EldalorDocCentralSite) {
            isTopLevel = false;
            // Nested blinds use this one resource for all three strings.
            string inVal = StringResources.GetString(47999885);
            SetSuffix(inVal);
            SetSeparator(inVal);
            SetTerminator(inVal);
        } else {
            // The constructor's values must be restored here because an earlier nested call on
            // this instance leaves its strings in place.
            isTopLevel = true;
            SetSuffix(StringResources.GetString(47999956));
            SetSeparator(StringResources.GetString(47999911));
            SetTerminator(StringResources.GetString(47999930));
        }
        return RenderWith(obj, format, formatProvider, new object[0]);
    }
}
