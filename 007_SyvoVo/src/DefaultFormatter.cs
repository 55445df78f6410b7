/*
 * Renders any object by passing it, the format string and the culture to the base class's
 * RenderWith with an empty argument array. The constructor sets the prefix, suffix, separator and
 * terminator first.
 */
using System;
using System.Globalization;
using log4net;

using Antlr4.StringTemplate;
using BelviVel;


internal sealed class DefaultFormatter : BaseTemplateRenderer
{
  ///<summary>
  /// log4net logging system.
  ///</summary>
  private static readonly ILog _logger = LogManager.GetLogger(typeof(DefaultFormatter));
  /// <summary>
  /// Public Constructor
  /// </summary>
  public DefaultFormatter(SheetDocumentBuilder builder) : base(builder) 
  {
    // These four setters run in the constructor, so the values are set before ToString can be
    // called.
    SetPrefix(LOTSE_Page);
    SetSuffix(LOTSE_Page_inseatchrange);
    SetSeparator(LOTSE_TimeSwitchPage);
    SetTerminator(LOTSE_MessageBoardPage);
  }

  public override String ToString(Object o, string formatString, CultureInfo formatProvider)
  {
    return RenderWith(o, formatString, formatProvider, new object[0]);
  }
}
