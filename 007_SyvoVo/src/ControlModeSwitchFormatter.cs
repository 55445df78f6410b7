/*
 * Formats a control-mode switchover element into markup by passing four labels, four colours and
 * four icons as named arguments to the base renderer's RenderWith. The wrapper strings and
 * isTopLevel are instance state, so ToString sets them again on every call, choosing them by the
 * element's parent. Formatting also writes UseKnxStandard onto the element itself.
 */
using System;
using System.Globalization;
using BelviVel;
using log4net;

/// <summary>
/// CONVERTS EldalorDocControlModeSwitchOver to a Handlebar for Control with a switchover (control)
/// </summary>
internal sealed class ControlModeSwitchFormatter : BaseTemplateRenderer
{
    public ControlModeSwitchFormatter(SheetDocumentBuilder p) : base(p)
    {
        // These suffix, separator and terminator values are the same ones the else branch of
        // ToString sets again.
        SetPrefix(StringResources.GetString(47997699));
        SetSuffix(StringResources.GetString(47997923));
        SetSeparator(StringResources.GetString(47997890));
        SetTerminator(StringResources.GetString(47997857));
    }

    private static readonly ILog log = LogManager.GetLogger(typeof (ControlModeSwitchFormatter));
    public override String ToString(Object pValue, String pFormatString, CultureInfo pCulture)
    {
        // Any element other than a EldalorDocControlModeSwitchOver throws an InvalidCastException
        // here.
        var _celem = (EldalorDocControlModeSwitchOver) pValue;

        // Under a central site, one tile string is used as suffix, separator and terminator. A
        // formatter that has handled such an element would otherwise keep that string for the next
        // element.
        if (_celem.Parent is EldalorDocCentralSite)
        {
            isTopLevel = false;
            string tileString = StringResources.GetString(47997824);
            SetSuffix(tileString);
            SetSeparator(tileString);
            SetTerminator(tileString);
        }
        else
        {
            // This restores the constructor's wrapper strings after an earlier element under a
            // central site has replaced them.
            isTopLevel = true;
            SetSuffix(StringResources.GetString(47997923));
            SetSeparator(StringResources.GetString(47997890));
            SetTerminator(StringResources.GetString(47997857));
        }

        // The result is stored on the element, not in a local variable, so it changes the element
        // for every later reader.
        _celem.UseKnxStandard = _celem.EvaluationType == EldalorDocControlMode.s_TypeKnx
            ? StringResources.GetString(47997731)
            : StringResources.GetString(47994985);

        // The labels are XML-escaped. The colours below are passed through unescaped.
        string textZero = EscapeXml(_celem.GetValueLabel(StringResources.GetString(47997542)));
        string textOne = EscapeXml(_celem.GetValueLabel(StringResources.GetString(47997556)));
        string textTwo = EscapeXml(_celem.GetValueLabel(StringResources.GetString(47997506)));
        string textThree = EscapeXml(_celem.GetValueLabel(StringResources.GetString(47997518)));

        string colorZero = _celem.GetValueColor(StringResources.GetString(47997542));
        string colorOne = _celem.GetValueColor(StringResources.GetString(47997556));
        string colorTwo = _celem.GetValueColor(StringResources.GetString(47997506));
        string colorThree = _celem.GetValueColor(StringResources.GetString(47997518));

        // The icons come from fixed resource keys rendered by the template store, so they do not
        // depend on the element. The twelve values below go to RenderWith as alternating name and
        // value pairs.
        string iconZero = templateStore.RenderText(StringResources.GetString(47997535));
        string iconOne = templateStore.RenderText(StringResources.GetString(47997499));
        string iconTwo = templateStore.RenderText(StringResources.GetString(47997463));
        string iconThree = templateStore.RenderText(StringResources.GetString(47997681));

        // Return html code
        return RenderWith(pValue, pFormatString, pCulture, new object[]
        {
            StringResources.GetString(47997648), textZero,
            StringResources.GetString(47997602), textOne,
            StringResources.GetString(47997620), textTwo,
            StringResources.GetString(47997574), textThree,
            StringResources.GetString(47997592), colorZero,
            StringResources.GetString(47998314), colorOne,
            StringResources.GetString(47998332), colorTwo,
            StringResources.GetString(47998286), colorThree,
            StringResources.GetString(47998240), iconZero,
            StringResources.GetString(47998254), iconOne,
            StringResources.GetString(47998268), iconTwo,
            StringResources.GetString(47998218), iconThree
        });
    }
}
