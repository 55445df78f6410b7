/*
 * Renders any document object through the shared template renderer with one fixed set of prefix,
 * suffix, separator and terminator strings, set once in the constructor.
 */
using log4net;
using System.Globalization;

sealed class GenericDocFormatter : BaseTemplateRenderer {
    #region Attributes
    //Logger
    private static readonly ILog logger = LogManager.GetLogger(typeof(GenericDocFormatter));
    #endregion

    #region Constructor	

    public GenericDocFormatter(SheetDocumentBuilder builder)
        : base(builder) {
        SetPrefix(StringResources.GetString(48000347));
        SetSuffix(StringResources.GetString(48000304));
        SetSeparator(StringResources.GetString(48000260));
        SetTerminator(StringResources.GetString(48000280));
    }
    #endregion
    public override string ToString(object obj, string format, CultureInfo formatProvider) {
        // There is no cast or per-call change here, so every call renders with the constructor's
        // strings.
        return RenderWith(obj, format, formatProvider, new object[0]);
    }
}
