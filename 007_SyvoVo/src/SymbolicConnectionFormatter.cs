/*
 * Renders a symbolic connection as connection-attribute template text and counts it in the
 * converter result as resolved or not resolved. ToString checks for a content source and a schema
 * pool, and then Handle_Device picks one path by the connection name: time switch, store scene,
 * chart, group address, or the schema's matching configurations. Each path finds an item in the
 * content source, fills a template through AddConnectionAttributes and renders it. An item that is
 * not found adds error text to the output and a ConverterError to the result. When several items
 * are rendered in a row, the template is fetched again by name before the next one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Antlr4.StringTemplate;
using BelviVel;
using log4net;
using log4net.Repository;
using Vis.Lotse.SymConSchemas;
using SyvoVo.Converter;

/// <summary>
/// The inherited context and templateStore give access to the content source, project, schema pool,
/// converter result and templates used by every path below.
/// </summary>
internal sealed class SymbolicConnectionFormatter : RendererBase
{
  ///<summary>
  /// log4net logging system.
  ///</summary>
  private static readonly ILog _logger = LogManager.GetLogger(typeof(SymbolicConnectionFormatter));

  public SymbolicConnectionFormatter(SheetDocumentBuilder builder) : base(builder) { }

  /// <summary>
  /// Only whether formatString is null is passed on, as the forShc flag of Handle_Device.
  /// </summary>
  public override string ToString(Object o, string formatString, CultureInfo formatProvider)
  {
    string content = string.Empty;

    // With no content source no item can be looked up, so the connection counts as not resolved
    // and empty text is returned before any template is fetched.
    if (context.GetContentSource() == null)
    {
      context.GetConverterResult().SymbolicConnectionsNotResolved++;
      return content;
    }

    Template t = templateStore.GetTemplateByName("ConnectionAttributeDevice");

    if (t != null)
    {
      // The argument must be a EldalorDocConnection; any other type makes this cast throw
      // InvalidCastException.
      EldalorDocConnection fdc = (EldalorDocConnection)o;

      // With no schema pool the fixed text from Handle_NoSchemaManager is output and the
      // connection counts as not resolved.
      if (context.GetSchemaPool() == null)
      {
        content = Handle_NoSchemaManager(t);
        context.GetConverterResult().SymbolicConnectionsNotResolved++;
      }
      else
        content = Handle_Device(t, fdc, formatString != null);
    }
    else
    {
      // A missing template is reported, but the connection is then counted neither as resolved nor
      // as not resolved, and the result is empty.
      templateStore.ReportMissingTemplate("ConnectionAttributeDevice");
    }

    return content;
  }
  /// <summary>
  /// Exports device symbolic connection only if schema manager is defined. 
  /// (For backward compatibility with schema manager not installed).
  /// </summary>
  private string Handle_NoSchemaManager(Template t)
  {
    return LOTSE_NoSch;
  }

  /// <summary>
  /// The order of checks sets priority. Time switch and store scene names are handled before any
  /// schema lookup, and a chart connection is handled before the group address and default paths.
  /// An empty name returns empty text and changes no counter.
  /// </summary>
  private string Handle_Device(Template t, EldalorDocConnection fdc, bool forShc)
  {
    string content = string.Empty;

    // does this connection have a name?
    if (fdc.Name == String.Empty)
      return content;

    if (IsTimeSwitchConn(fdc.Name))
      return Handle_TimeSwitchChannel(t, fdc);
    if (IsStoreSceneConn(fdc.Name))
      return Handle_StoreSceneChannel(t, fdc);

    // The schema may be null. The chart check and Handle_DefaultDevice both test for null, and
    // without a schema the default path reports an unknown name.
    ISymConSchema schema = context.GetSchemaPool().GetSchemaForSymCon(ConverterUtils.TYPE_DEVICE, fdc.Name);

    int index = 0;
    string localizedSubType = String.Empty;
    // On success, index and localizedSubType hold the number and name of the matching chart
    // configuration in the project.
    if (TryParseCSChartConn(schema, fdc.Name, out index, out localizedSubType))
      return Handle_CSChartDevice(schema, t, fdc, index, localizedSubType);

    // Only an EldalorDocKnxGaConnection goes to Handle_KnxGat. Every other connection takes the
    // schema's matching configurations.
    EldalorDocKnxGaConnection kga = (fdc as EldalorDocKnxGaConnection);

    // A group address connection nested under another EldalorDocConnection falls through both branches
    // and yields empty content without being counted.
    if (kga == null)
      content = Handle_DefaultDevice(t, fdc, schema);
    else if (!(kga.Parent is EldalorDocConnection))
    {
      // backward compatibility workaround for status connections which contain a KnxGat
      content = Handle_KnxGat(t, kga, schema);
    }

    return content;
  }

  /// <summary>
  /// The connection counts as resolved only if the schema has matching configurations and every
  /// processed configuration finds its item. All configurations are processed either way, so one
  /// missing item still leaves the other items rendered.
  /// </summary>
  private string Handle_DefaultDevice(Template t, EldalorDocConnection fdc, ISymConSchema schema)
  {
    IList<MatchingConf> matchingConfs = null;

    if (schema != null)
      matchingConfs = schema.GetMatchingConf(fdc.Name);

    bool done = false;
    string result = String.Empty;

    bool statusConnectionNeeded = ShcHasStatusOrValueConn(fdc);

    // The schema test comes first because matchingConfs is still null when there is no schema. The
    // short-circuit keeps Count from being read on null.
    if (schema != null && matchingConfs.Count > 0)
    {
      done = true;
      var resultBuilder = new System.Text.StringBuilder();
      foreach (MatchingConf item in matchingConfs)
      {
        // Under a status site the configuration's status attribute name is used, and otherwise its
        // ordinary connection attribute.
        var conAttrname = statusConnectionNeeded ? item.StatusConnectionAttribute : item.ConnectionAttribute;
        // process conn attribute if shc doesn't need a status connection or
        // a status connection is needed and this conn attribute is responsible for the status connection.
        if (!statusConnectionNeeded || item.UseForStatus)
        {
          var success = Handle_Default(resultBuilder, t, schema, item, fdc.Name, conAttrname);
          // Once done is false it stays false. For example, calls returning true, false, true
          // leave done at true, then false, then false.
          done = !done ? false : success;
          // Template.Add adds to an attribute that already has a value, so a template is fetched
          // again before the next configuration is filled.
          t = templateStore.GetTemplateByName("ConnectionAttributeDevice");
        }
      }
      result = resultBuilder.ToString();
      if (done)
        context.GetConverterResult().SymbolicConnectionsResolved++;
      else
        context.GetConverterResult().SymbolicConnectionsNotResolved++;
    }
    else
    {
      // unknown sym con name
      _logger.ErrorFormat("Handle_DefaultDevice: Unknown  symbolic connection name: {0}", fdc.Name);
      // The same warning is raised whether the name is unknown to the schema or there is no schema
      // at all.
      context.GetConverterResult().Errors.Add(new ConverterError(ConverterError.WARNING_SYM_CON_NOT_FOUND_ARG0_NAME, new string[] { fdc.Name }));
      context.GetConverterResult().SymbolicConnectionsNotResolved++;
    }

    return result;
  }

  /// <summary>
  /// True only when the connection's great-grandparent (fdc.Parent.Parent.Parent) is a
  /// EldalorDocStatusSite.
  /// </summary>
  private bool ShcHasStatusOrValueConn(EldalorDocConnection fdc)
  {
    var result = false;
    var parent = fdc.Parent;
    if (parent != null)
    {
      var channel = parent.Parent;
      // The chain is connection, parent, channel, then a status site three levels up. Any missing
      // link gives false.
      if (channel != null && channel.Parent is EldalorDocStatusSite)
      {
        result = true;
      }
    }

    return result;
  }

  /// <summary>
  /// Renders one group address connection. It looks up the item for the connection's address info
  /// and fills the template with the item's id and a real name made of the address info, the
  /// SEMIKOLON separator, the item's name, the COMMA separator and its title. Neither branch
  /// changes the resolved or not-resolved counters.
  /// </summary>
  private string Handle_KnxGat(Antlr4.StringTemplate.Template template, EldalorDocKnxGaConnection fdkGa, ISymConSchema schema)
  {
    bool forShc = ShcHasStatusOrValueConn(fdkGa);

    string content = string.Empty;

    _logger.InfoFormat("Handle_KnxGa: MainGroup: {0} MiddleGroup: {1} SubGroup: {2} Address: {3}", fdkGa.MainGroup, fdkGa.MiddleGroup, fdkGa.SubGroup, ConverterUtils.GetAddressInfo(fdkGa));

    string addressInfo = ConverterUtils.GetAddressInfo(fdkGa);
    DocumentReference dummyGa = context.GetContentSource().FindPrimaryItem(addressInfo);

    if (dummyGa != null)
    {
      Func<ConAttributeInfo, bool> matchingConAttr = null; ;
      var connAttribute = fdkGa.ConnectionAttribute;
      // Under a status site the attribute is swapped for the schema's status attribute. The swap
      // happens only when the schema's info list for the owning control has an entry with the same
      // connection attribute and a non-empty status attribute. Otherwise the connection's own
      // attribute is kept.
      if (forShc && schema != null)
      {
        var schemaCons = GetSchemaConnections(schema, fdkGa);
        matchingConAttr = delegate(ConAttributeInfo x) { return x.ConnectionAttribute == connAttribute; };
        var matchingSchemaCon = schemaCons.FirstOrDefault(matchingConAttr);
        if (matchingSchemaCon != null && !string.IsNullOrEmpty(matchingSchemaCon.StatusConnectionAttribute))
        {
          connAttribute = matchingSchemaCon.StatusConnectionAttribute;
        }
      }

      AddConnectionAttributes(template, dummyGa.GetId().ToString(), connAttribute, String.Concat(addressInfo, SEMIKOLON, dummyGa.GetName(), COMMA, dummyGa.GetTitle()));

      content = template.Render();
    }
    else
    {
      // The formatted message is written to the log and added to the output between the start and
      // end markers. The same three values go into a ConverterError.
      var error = string.Format(
        LOTSE_AddrInfoNotFoundShort,
        addressInfo,
        fdkGa.ConnectionAttribute,
        fdkGa.Name
      );

      _logger.ErrorFormat(error);

      content += LOTSE_GA_With_ErrorMessage;
      content += error;
      content += LOTSE_EndGaMessageTag;

      context.GetConverterResult().Errors.Add(new ConverterError(ConverterError.WARNING_ADDRESS_INFO_NOT_FOUND_ARG0_ADDRESSINFO_ARG1_CONATTR_ARG2_SYMCONNAME,
        new string[] { addressInfo, fdkGa.ConnectionAttribute, fdkGa.Name }));
    }

    return content;

  }

  /// <summary>
  /// Returns the schema's attribute infos for the control that owns the connection. The list is
  /// empty when the connection is not two levels below a EldalorDocControl.
  /// </summary>
  private IList<ConAttributeInfo> GetSchemaConnections(ISymConSchema schema, EldalorDocKnxGaConnection kga)
  {
    IList<ConAttributeInfo> result = new List<ConAttributeInfo>();
    var typeAttribute = String.Empty;

    var control = GetControlOfKga(kga);
    if (control != null)
    {
      var controlType = control.GetType();
      // Attributes with these prefixes are looked up under the XML name of another control type
      // instead of the owning control's own type. The last prefix comes from the string resources.
      if (kga.ConnectionAttribute.StartsWith("ShcButtonTransitionTime") || kga.ConnectionAttribute.StartsWith("ShcButtonColor"))
        controlType = typeof(EldalorDocTunableWhiteControl);
      else if (kga.ConnectionAttribute.StartsWith("ShcLedColor") ||
        kga.ConnectionAttribute.StartsWith("ShcLedTransitionTime") ||
        kga.ConnectionAttribute.StartsWith("ShcStatusRed") ||
        kga.ConnectionAttribute.StartsWith("ShcStatusGreen") ||
        kga.ConnectionAttribute.StartsWith("ShcStatusYellow") ||
        kga.ConnectionAttribute.StartsWith(StringResources.GetString(47996908)))
        controlType = typeof(EldalorDocColourControl);

      typeAttribute = EldalorDocControlFactory.Instance.GetXmlNameForControlType(controlType);
    }

    // With no owning control the type attribute stays empty and an empty list is returned, so the
    // caller's FirstOrDefault finds nothing.
    if (typeAttribute != String.Empty)
      result = schema.GetConnectionAttributeInfos(typeAttribute);

    return result;
  }

  /// <summary>
  /// Returns the grandparent when it is an EldalorDocControl, and null when a parent is missing or
  /// the grandparent is some other type.
  /// </summary>
  private EldalorDocControl GetControlOfKga(EldalorDocKnxGaConnection kga)
  {
    EldalorDocControl control = null;
    EldalorDocBase parent = kga.Parent;
    if (parent != null)
    {
      EldalorDocBase grandParent = parent.Parent;
      if (grandParent != null)
        control = grandParent as EldalorDocControl;
    }
    return control;
  }

  /// <summary>
  /// A name counts as a time switch connection only if it starts with "DEVICE TS" and also equals,
  /// exactly and case-sensitively, the Connection of a time switch configuration in the project.
  /// Children of other types are skipped.
  /// </summary>
  private bool IsTimeSwitchConn(string symConnName)
  {
    var isTimerConn = false;
    if (symConnName.StartsWith("DEVICE TS"))
    {
      foreach (EldalorDocBase container in context.GetProject().TimeSwitchConfigurations.Children)
      {
        var fdctsc = container as EldalorDocTimeSwitchConfiguration;
        if (fdctsc != null)
        {
          if (fdctsc.Connection == symConnName)
          {
            isTimerConn = true;
            break;
          }
        }
      }
    }
    return isTimerConn;
  }

  /// <summary>
  /// Follows the same rule as IsTimeSwitchConn, with a prefix from the string resources and the
  /// project's store scene configurations.
  /// </summary>
  private bool IsStoreSceneConn(string symConnName)
  {
    var isStoreSceneConn = false;
    if (symConnName.StartsWith(StringResources.GetString(47996872)))
    {
      foreach (EldalorDocBase container in context.GetProject().StoreSceneConfigurations.Children)
      {
        var fdctsc = container as EldalorDocStoreSceneConfiguration;
        if (fdctsc != null)
        {
          if (fdctsc.Connection == symConnName)
          {
            isStoreSceneConn = true;
            break;
          }
        }
      }
    }
    return isStoreSceneConn;
  }

  /// <summary>
  /// There are two ways to recognise a chart connection. With a schema, ParseSymCon must succeed
  /// and yield the chart category. Without a schema, the name must start with the DEVICE prefix and
  /// be marked as used in the project's chart configurations. The else is attached to the schema
  /// test, so with a schema the project check is not used.
  /// </summary>
  private bool TryParseCSChartConn(ISymConSchema schema, string name, out int index, out string localizedSubType)
  {
    var result = false;
    index = 0;
    localizedSubType = string.Empty;

    // is old csc symcon used
    if (schema != null)
    {
      string category;
      string realName;
      int parsedIndex;
      string subTypeXmlName;

      if (schema.ParseSymCon(name, out category, out realName, out parsedIndex, out subTypeXmlName))
      {
        if (category == ConverterUtils.TYPE_STRCHART)
          result = true;
      }
    }

    // is new csc symcon used
    else if (name.StartsWith(ConverterUtils.DEVICE) && context.GetProject().CsChartsConfigurations.IsConnectionUsed(name))
      result = true;

    if(result)
    {
      // The first chart configuration whose ConnectionName equals the name supplies the index and
      // sub type. If none matches, the method still returns true with index 0 and an empty sub
      // type.
      foreach (EldalorDocBase container in context.GetProject().CsChartsConfigurations.Children)
      {
        var csChart = container as EldalorDocCsChartConfiguration;
        if(csChart != null && csChart.ConnectionName == name)
        {
          index = csChart.Number;
          localizedSubType = csChart.Name;
          break;
        }
      }
    }
    return result;
  }

  private string Handle_TimeSwitchChannel(Template t, EldalorDocConnection fdc)
  {
    string content = String.Empty;

    // The connection name without its first word is turned into a service address, for example
    // "DEVICE TS 7" becomes "1.07". An unparsable name gives an empty address.
    DocumentReference ts = context.GetContentSource().FindSecondaryItem(FormatCSChartAddress(fdc.Name.Substring("DEVICE ".Length)));

    if (ts != null)
    {
      // The attribute is the fixed "Short" and the real name is a resource prefix followed by the
      // item's name. Only a found item counts as resolved.
      AddConnectionAttributes(t, ts.GetId().ToString(), "Short", StringResources.GetString(47996519) + ts.GetName());

      content = t.Render();
      context.GetConverterResult().SymbolicConnectionsResolved++;
    }
    else
    {
      context.GetConverterResult().SymbolicConnectionsNotResolved++;
    }

    return content;
  }

  private string Handle_StoreSceneChannel(Template t, EldalorDocConnection fdc)
  {
    string content = String.Empty;

    // The full connection name is converted here, not a shortened one. A name of exactly two
    // space-separated words whose second word is 5 gives "2.05", and any other word count gives an
    // empty address.
    DocumentReference ss = context.GetContentSource().FindTertiaryItem(FormatStoreSceneAddress(fdc.Name));

    if (ss != null)
    {
      AddConnectionAttributes(t, ss.GetId().ToString(), StringResources.GetString(47996872), StringResources.GetString(47996519) + ss.GetName());

      content = t.Render();
      context.GetConverterResult().SymbolicConnectionsResolved++;
    }
    else
    {
      context.GetConverterResult().SymbolicConnectionsNotResolved++;
    }

    return content;
  }

  /// <summary>
  /// The group key is built from the chart index, so index 3 looks up the resource prefix followed
  /// by "03". The output is a first line, a tab, one rendered template per labelled child, and a
  /// last line. If no group is found the result is empty, and no path here changes the counters.
  /// </summary>
  private string Handle_CSChartDevice(ISymConSchema schema, Template t, EldalorDocConnection fdc, int index, string localizedSubType)
  {
    var resultBuilder = new System.Text.StringBuilder();

    ControlNode csChart = context.GetContentSource().FindGroup(FormatCSChartKey(index));

    if (csChart != null)
    {
      // render the first line of the two lines of the address information (service, init time)
      Handle_CSChart_FirstLine(resultBuilder, csChart.GetId().ToString(), localizedSubType, GetColorByConnectionString(fdc));

      resultBuilder.Append('\t');

      // render the connection attributes
      foreach (DocumentReference item in csChart.GetChildren())
      {
        // Children whose label is not one of the five known labels give null and are left out of
        // the output.
        string connAttribute = GetCSChartConnectionAttribute(item);
        if (connAttribute != null)
        {
          AddConnectionAttributes(t, item.GetId().ToString(), connAttribute, String.Empty);
          resultBuilder.Append(t.Render());
          t = templateStore.GetTemplateByName("ConnectionAttributeDevice");
        }
      }

      Handle_CSChart_LastLine(resultBuilder);
    }

    return resultBuilder.ToString();
  }

  /// <summary>
  /// Maps five resource labels to five resource attribute names. A null label or any other label
  /// returns null.
  /// </summary>
  private string GetCSChartConnectionAttribute(DocumentReference item)
  {
    string connAttribute = null;
    string label = item.GetLabel();
    if (label != null)
    {
      if (label == StringResources.GetString(47996536))
        connAttribute = StringResources.GetString(47996437);
      else if (label == StringResources.GetString(47996491))
        connAttribute = StringResources.GetString(47996642);
      else if (label == StringResources.GetString(47996511))
        connAttribute = StringResources.GetString(47996656);
      else if (label == StringResources.GetString(47996465))
        connAttribute = StringResources.GetString(47996668);
      else if (label == StringResources.GetString(47996420))
        connAttribute = StringResources.GetString(47996617);
    }
    return connAttribute;
  }

  /// <summary>
  /// The match names are used only when AddressInfo is null and at least one match name exists.
  /// Otherwise the item is looked up by AddressInfo. The return value tells Handle_DefaultDevice
  /// whether the item was found.
  /// </summary>
  private bool Handle_Default(System.Text.StringBuilder result, Template t, ISymConSchema schema, MatchingConf matchingConf, string symConName, string ConAttrName)
  {
    DocumentReference dummyGa = null;
    if (matchingConf.AddressInfo == null && matchingConf.MatchNames != null && matchingConf.MatchNames.Count > 0)
    {
      dummyGa = FindDummyGaFromMatchNames(matchingConf);
    }
    else
      dummyGa = context.GetContentSource().FindPrimaryItem(matchingConf.AddressInfo);

    if (dummyGa != null)
    {
      // String.Concat treats a null AddressInfo as empty, so an item found through match names
      // gives a real name that begins with the separator.
      AddConnectionAttributes(t, dummyGa.GetId().ToString(), ConAttrName, String.Concat(matchingConf.AddressInfo, SEMIKOLON, dummyGa.GetName(), COMMA, dummyGa.GetTitle()));

      result.Append(t.Render());
    }
    else
    {
      // The schema is not null here because Handle_DefaultDevice calls this method only when a
      // schema exists. The error text goes into the same builder as the successful renders.
      var error = string.Format(
        LOTSE_AddrInfoNotFoundLong,
        matchingConf.AddressInfo, 
        matchingConf.ConnectionAttribute, 
        schema.GetLocalizedSymCon(symConName)
      );

      _logger.ErrorFormat(error);
      result.Append(LOTSE_GA_With_ErrorMessage);
      result.Append(error);
      result.Append(LOTSE_EndGaMessageTag);

      context.GetConverterResult().Errors.Add(new ConverterError(ConverterError.WARNING_ADDRESS_INFO_NOT_FOUND_ARG0_ADDRESSINFO_ARG1_CONATTR_ARG2_SYMCONNAME,
        new string[] { matchingConf.AddressInfo, matchingConf.ConnectionAttribute, schema.GetLocalizedSymCon(symConName) }));
    }

    return dummyGa != null;
  }

  /// <summary>
  /// Each non-empty match name is looked up in turn, and each found item replaces the previous
  /// one, so the result is the item of the last name that is found.
  /// </summary>
  private DocumentReference FindDummyGaFromMatchNames(MatchingConf matchingConf)
  {
    DocumentReference dummyGa = null;
    foreach (var matchName in matchingConf.MatchNames)
    {
      if (matchName.Length > 0)
      {
        var matchNameWorkString = matchName;
        if (matchName.IndexOf(MatchingConfVal.CHANNEL_IDENTIFIER) >= 0)
        {
          // The channel placeholder is replaced by the two-digit index, so index 4 puts "04" in
          // its place.
          matchNameWorkString = matchNameWorkString.Replace(MatchingConfVal.CHANNEL_IDENTIFIER, FormatDeviceIndex(matchingConf.Index));
        }

        // The ?? keeps an earlier hit when a later name finds nothing.
        dummyGa = context.GetContentSource().FindLowerCaseItem(matchNameWorkString) ?? dummyGa;
      }
    }
    return dummyGa;
  }

  /// <summary>
  /// Pads one-digit values to two characters: 7 gives "07", while 12 gives "12".
  /// </summary>
  private string FormatDeviceIndex(int value)
  {
    if (value > 9)
      return value.ToString();
    return "0" + value.ToString();
  }

  /// <summary>
  /// The entry count and the entry id are each wrapped in tab characters. The count is read from
  /// the content source every time this method is called.
  /// </summary>
  private void AddConnectionAttributes(Template t, string entry, string connAttribute, string realName)
  {
    t.Add("symbolicConnectionsCount", "\t" + context.GetContentSource().GetEntryCount().ToString() + "\t");
    t.Add("dummyGaEntry", "\t" + entry + "\t");
    t.Add("connAttribute", connAttribute);
    t.Add("realName", realName);
  }

  private void Handle_CSChart_FirstLine(System.Text.StringBuilder result, string entry, string subType, string color)
  {
    // Both lines use templates named by resource strings. A missing template silently adds nothing
    // to the output.
    Template t = templateStore.GetTemplateByName(StringResources.GetString(47997154));
    if (t != null)
    {
      t.Add("symbolicConnectionsCount", "\t" + context.GetContentSource().GetEntryCount().ToString() + "\t");
      t.Add("dummyGaEntry", "\t" + entry + "\t");
      t.Add("connAttribute", StringResources.GetString(47997182));
      t.Add(StringResources.GetString(47988738), subType);
      // The connection string colour goes into the tabLevels attribute.
      t.Add("tabLevels", color);

      result.Append(t.Render());
    }
  }

  private void Handle_CSChart_LastLine(System.Text.StringBuilder result)
  {
    Template t = templateStore.GetTemplateByName(StringResources.GetString(47997144));
    if (t != null)
    {
      result.Append(t.Render());
    }
  }

  /// <summary>
  /// The colour depends on the connection's position among its siblings. Positions 0 to 3 map to
  /// the first to fourth colour; a later position, or a connection not under EldalorDocConnections
  /// inside a EldalorDocCsChart, keeps the default.
  /// </summary>
  private string GetColorByConnectionString(EldalorDocConnection fdc)
  {
    string color = StringResources.GetString(47996632);

    EldalorDocConnections csChartConnections = (fdc.Parent as EldalorDocConnections);
    if (csChartConnections != null)
    {
      EldalorDocCsChart csChart = (csChartConnections.Parent as EldalorDocCsChart);
      if (csChart != null)
      {
        int i = 0;

        // determine position of connection string
        foreach (EldalorDocBase item in csChartConnections.Children)
        {
          // The position is found by reference equality. For example, a connection that is the
          // third child gives i = 2, which picks ThirdConnStrColor.
          if (item == fdc)
            break;
          i++;
        }

        // get color of connection string
        switch (i)
        {
          case 0:
            color = csChart.FirstConnStrColor;
            break;
          case 1:
            color = csChart.SecondConnStrColor;
            break;
          case 2:
            color = csChart.ThirdConnStrColor;
            break;
          case 3:
            color = csChart.FourthConnStrColor;
            break;
        }
      }
    }
    return color;
  }

  private string FormatCSChartKey(int index)
  {
    return StringResources.GetString(47996582) + FormatDeviceIndex(index);
  }

  /// <summary>
  /// The value must split on single spaces into exactly two parts, and the second part must convert
  /// to an int. The second part's original text is appended after "1." when the number is above 9,
  /// or after "1.0" otherwise, so "TS 7" gives "1.07" and "TS 12" gives "1.12".
  /// </summary>
  private string FormatCSChartAddress(string value)
  {
    string[] result = value.Split(' ');
    string retVal = String.Empty;

    if (result.Length == 2)
    {
      try
      {
        int conv = Convert.ToInt32(result[1]);

        if (conv > 9)
          retVal = "1." + result[1];
        else
          retVal = "1.0" + result[1];

      }
      catch (Exception ex)
      {
        _logger.Error("EldalorDocConnectionAttributeTemplateRenderer::FormatCSChartAddress: error while getting cs chart service address: " + value, ex);
      }
    }
    else
    {
      _logger.Error("EldalorDocConnectionAttributeTemplateRenderer::FormatCSChartAddress: error while getting cs chart service address: " + value);
    }

    return retVal;

  }

  /// <summary>
  /// Follows the same rule as FormatCSChartAddress, with the prefix "2." or "2.0" instead of "1."
  /// or "1.0".
  /// </summary>
  private string FormatStoreSceneAddress(string value)
  {
    string[] result = value.Split(' ');
    string retVal = String.Empty;

    if (result.Length == 2)
    {
      try
      {
        int conv = Convert.ToInt32(result[1]);

        if (conv > 9)
          retVal = "2." + result[1];
        else
          retVal = "2.0" + result[1];

      }
      catch (Exception ex)
      {
        _logger.Error("EldalorDocConnectionAttributeTemplateRenderer::FormatCSChartAddress: error while getting cs chart service address: " + value, ex);
      }
    }
    else
    {
      _logger.Error("EldalorDocConnectionAttributeTemplateRenderer::FormatCSChartAddress: error while getting cs chart service address: " + value);
    }

    return retVal;

  }
}
