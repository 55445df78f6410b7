/*
 * Formats weather elements into markup with wrapper strings chosen by the element's kind. Binary
 * values, analog values and all other elements each get their own set. Placeholders that force a
 * height for the whole group override the set used for other elements. The symbols or icon are
 * prepared in place on the element before RenderWith is called with no extra named arguments.
 */
using System;
using System.Globalization;
using BelviVel;
using log4net;

/// <summary>
/// Converts weather elements (binary or analog values and placeholders) in ToString and returns html code
/// </summary>
internal sealed class WeatherValueFormatter : BaseTemplateRenderer
{
    public WeatherValueFormatter(SheetDocumentBuilder p) : base(p)
    {
        SetPrefix(StringResources.GetString(48000395));
        SetSuffix(StringResources.GetString(48000099));
        SetSeparator(StringResources.GetString(48000099));
        SetTerminator(StringResources.GetString(48000099));
        // isTopLevel is set only here and is never changed by ToString.
        isTopLevel = false;
    }

    private static readonly ILog log = LogManager.GetLogger(typeof (WeatherValueFormatter));
    public override String ToString(Object pValue, String pFormatString, CultureInfo pCulture)
    {
        if (pValue is EldalorDocWeatherBinaryValue)
        {
            var _elem = pValue as EldalorDocWeatherBinaryValue;
            // The wrapper strings are reset on every call because the instance keeps them between
            // elements.
            SetSuffix(StringResources.GetString(48000127));
            SetSeparator(StringResources.GetString(48000127));
            SetTerminator(StringResources.GetString(48000127));

            // Placeholders are applied to both symbols only when SymbolZero is set. Escaping runs
            // either way.
            if (!string.IsNullOrEmpty(_elem.SymbolZero))
            {
                _elem.SymbolZero = PlaceholderReplacer.ApplyPlaceholder(templateStore, _elem.SymbolZero);
                _elem.SymbolOne = PlaceholderReplacer.ApplyPlaceholder(templateStore, _elem.SymbolOne);
            }
            _elem.SymbolZero = EscapeXml(_elem.SymbolZero);
            _elem.SymbolOne = EscapeXml(_elem.SymbolOne);
        }
        else if (pValue is EldalorDocWeatherAnalogValue)
        {
            var _elem = pValue as EldalorDocWeatherAnalogValue;
            // These strings equal the constructor defaults, which restores them after a binary or
            // placeholder element.
            SetSuffix(StringResources.GetString(48000099));
            SetSeparator(StringResources.GetString(48000099));
            SetTerminator(StringResources.GetString(48000099));

            if (!string.IsNullOrEmpty(_elem.Icon))
            {
                _elem.Icon = PlaceholderReplacer.ApplyPlaceholder(templateStore, _elem.Icon);
            }
            _elem.Icon = EscapeXml(_elem.Icon);
        }
        else
        {
            SetSuffix(StringResources.GetString(48000091));
            SetSeparator(StringResources.GetString(48000091));
            SetTerminator(StringResources.GetString(48000091));

            // This overrides the three strings just set for other elements, but only for a
            // placeholder whose Force4uHeightForAllInGroup flag is true.
            if (pValue is EldalorDocWeatherPlaceholder &&
                ((EldalorDocWeatherPlaceholder) pValue).Force4uHeightForAllInGroup)
            {
                SetSuffix(StringResources.GetString(48000049));
                SetSeparator(StringResources.GetString(48000049));
                SetTerminator(StringResources.GetString(48000049));
            }
        }

        // Return html code
        return RenderWith(pValue, pFormatString, pCulture, new object[0]);
    }
}
