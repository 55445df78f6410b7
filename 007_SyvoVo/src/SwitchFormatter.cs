/*
 * Formats a switch element into markup. ToString sets the wrapper strings and isTopLevel again on
 * every call, chosen by the element's parent. It then fills in the element's two symbols and
 * escapes its two labels, and passes both symbols to RenderWith as named arguments.
 */
using System;
using System.Globalization;
using BelviVel;
using log4net;

/// <summary>
/// Converts EldalorDocSwitch to a handlebar (switch)
/// </summary>
internal sealed class SwitchFormatter : BaseTemplateRenderer
{
    public SwitchFormatter(SheetDocumentBuilder p) : base(p)
    {
        SetPrefix(StringResources.GetString(47999544));
        SetSuffix(StringResources.GetString(47999497));
        SetSeparator(StringResources.GetString(47999513));
        SetTerminator(StringResources.GetString(47999721));
    }

    private static readonly ILog log = LogManager.GetLogger(typeof (SwitchFormatter));
    public override String ToString(Object pValue, String pFormatString, CultureInfo pCulture)
    {
        // Any element other than a EldalorDocSwitch throws an InvalidCastException here.
        var _celem = (EldalorDocSwitch) pValue;

        // The else branch restores the constructor's wrapper strings after an earlier element
        // under a central site has replaced them.
        if (_celem.Parent is EldalorDocCentralSite)
        {
            isTopLevel = false;
            string tileString = StringResources.GetString(47999737);
            SetSuffix(tileString);
            SetSeparator(tileString);
            SetTerminator(tileString);
        }
        else
        {
            isTopLevel = true;
            SetSuffix(StringResources.GetString(47999497));
            SetSeparator(StringResources.GetString(47999513));
            SetTerminator(StringResources.GetString(47999721));
        }

        // Make sure we have a ZERO and ONE symbol
        if (string.IsNullOrEmpty(_celem.SymbolZero))
        {
            // Only SymbolZero decides which path is taken. An empty SymbolZero replaces both
            // symbols, and a set SymbolZero applies placeholders to both.
            string _connectionName = ExtractSymConValue(_celem.ConnectionName);

            if (!string.IsNullOrEmpty(_connectionName))
            {
                // The value is lower-cased before it is joined between a shared prefix and a
                // suffix for each state. For example, "Fan" becomes prefix + "fan" + suffix.
                string symbolZeroText = StringResources.GetString(47995461) + _connectionName.ToLowerInvariant() +
                                        StringResources.GetString(47999696);
                string symbolOneText = StringResources.GetString(47995461) + _connectionName.ToLowerInvariant() +
                                       StringResources.GetString(47999656);

                _celem.SymbolZero = templateStore.RenderText(symbolZeroText);
                _celem.SymbolOne = templateStore.RenderText(symbolOneText);
            }
        }
        else
        {
            _celem.SymbolZero = PlaceholderReplacer.ApplyPlaceholder(templateStore, _celem.SymbolZero);
            _celem.SymbolOne = PlaceholderReplacer.ApplyPlaceholder(templateStore, _celem.SymbolOne);
        }

        _celem.SymbolZero = EscapeXml(_celem.SymbolZero);
        _celem.SymbolOne = EscapeXml(_celem.SymbolOne);

        // Fallbacks are inserted after escaping, so a symbol that is still empty receives the raw
        // default string.
        _celem.SymbolZero = ValueOrDefault(_celem.SymbolZero, StringResources.GetString(47999679));
        _celem.SymbolOne = ValueOrDefault(_celem.SymbolOne, StringResources.GetString(47999638));
        
        _celem.LabelZero = EscapeXml(_celem.LabelZero);
        _celem.LabelOne = EscapeXml(_celem.LabelOne);
        
        // Return html code
        return RenderWith(pValue, pFormatString, pCulture, new object[]
        {
            StringResources.GetString(47995562), _celem.SymbolZero,
            StringResources.GetString(47995579), _celem.SymbolOne
        });
    }
}
