using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Antlr4.StringTemplate;

using BelviVel;

using log4net;

/// <summary>
/// Summary sheet generator class.
/// </summary>
sealed class SummarySheetGenerator : SheetGeneratorBase
{
    /// <summary>
    /// class logger
    /// </summary>
    static readonly ILog s_log = LogManager.GetLogger(typeof(SummarySheetGenerator));


    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="sheetIndex">index of the sheet template to use</param>
    /// <param name="context">document builder context</param>
    public SummarySheetGenerator(int sheetIndex, SheetDocumentBuilder context)
        : base(sheetIndex, context)
    {
    }

    /// <summary>
    /// Create the result file.
    /// </summary>
    /// <param name="outputPath">path where the views folder is found</param>
    /// <param name="building">building to use</param>
    /// <param name="level">level to use</param>
    /// <param name="room">room to use</param>
    /// <param name="controlGroup">control group to use</param>
    /// <param name="generateLevelSheet">if we generate a level sheet</param>
    public override void Generate(DirectoryInfo outputPath, EldalorDocBuilding building, EldalorDocLevel level, EldalorDocRoom room, EldalorDocControlGroup controlGroup, bool generateLevelSheet)
    {
        this.footer = this.context.GetFooterOne();

        string fileNameBase = this.GetFileNameBase(room, controlGroup);
        string headlineName = this.GetHeadlineName(generateLevelSheet, level, room);

        string fullname = this.BuildSheetPath(outputPath, fileNameBase);

        ConversionFileReader reader = new ConversionFileReader(this.context.GetConverterResult().Errors);

        reader.LoadFile(fullname);

        // This is the same skip rule as the notes sheet. An existing file is kept only when manual
        // changes are preserved and the reader reports IsIncomplete.
        if (!this.context.GetSettings().OverwriteManualChanges &&     // not overwriting manual changes
            reader.FileExists() &&                              // and previous report file exists
            reader.IsIncomplete())
        {
            return;                                                    // ..don't overwrite and skip generation
        }

        Template tmplShell = this.templateGroup.GetTemplate(this.sheetIndex);
        Template tmplHeadline = this.LoadTemplate(StringResources.GetString(47991860));
        Template tmplControlGroups = this.LoadTemplate(StringResources.GetString(47991820));
        Template tmplFooter = this.LoadTemplate(StringResources.GetString(47992037));
        Template tmplRooms = this.LoadTemplate(StringResources.GetString(47992061));

        if (tmplShell != null && tmplHeadline != null && tmplControlGroups != null && tmplFooter != null && tmplRooms != null)
        {
            // room is dereferenced here and in GetSheetItems on every path, so it must not be
            // null, even for level sheets.
            string headline = this.RenderHeadline(tmplHeadline, reader, room.Name, headlineName);

            string footerText = this.RenderFooter(tmplFooter, reader);

            string content = this.RenderContent(tmplControlGroups, tmplRooms, reader, building, level, room, controlGroup);

            this.WriteSheet(fullname, tmplShell, headline, content, footerText, reader);
        }
    }

    /// <summary>
    /// Render the sheet content, taking the previous content if manual changes are kept.
    /// </summary>
    private string RenderContent(Template controlGroupTemplate, Template roomTemplate, ConversionFileReader reader, EldalorDocBuilding building, EldalorDocLevel level, EldalorDocRoom room, EldalorDocControlGroup controlGroup)
    {
        Template template;
        string content = string.Empty;
        string navigationKind;

        if (!this.context.GetSettings().OverwriteManualChanges)
        {
            bool present = reader.IsKindPresent(ConversionFileReader.ElementKind.Body);
            if (present)
            {
                content = reader.GetKindInnerXml(ConversionFileReader.ElementKind.Body);
            }
        }

        if (string.IsNullOrEmpty(content))
        {
            template = controlGroupTemplate;
            if (!this.context.GetSettings().GenerateControlGroups)
            {
                template = roomTemplate;
            }

            IDictionary<string, object> attributes = template.GetAttributes();
            // StringTemplate throws when an undeclared attribute is added, so the navigation
            // values are added only if the chosen template declares them.
            if (attributes.ContainsKey(StringResources.GetString(47991969)))
            {
                template.Add(StringResources.GetString(47991969), this.GetNavigationItems(building));

                navigationKind = StringResources.GetString(47991983);
                if (this.context.GetSettings().GenerateLevelSheets)
                {
                    navigationKind = StringResources.GetString(47991949);
                }
                template.Add(StringResources.GetString(47991966), navigationKind);
            }

            // These three attributes are added unconditionally, so both the control-group template
            // and the room template must declare them.
            template.Add(StringResources.GetString(47991264), this.GetSheetItems(building, level, room));
            template.Add(StringResources.GetString(47991278), this.GetControls(room, controlGroup));
            template.Add(StringResources.GetString(47991292), this.context.GetProject().SheetConfiguartion.Favourites.Children);

            this.AddFunctionGroups(template);
            content = template.Render(CultureInfo.InvariantCulture);
        }

        return content;
    }

    /// <summary>
    /// Get the items for the navigation list.
    /// </summary>
    private object GetNavigationItems(EldalorDocBuilding building)
    {
        object items = building.Children;

        // Rooms from all levels are listed only when there is a right-side list and no level
        // sheets. Otherwise the building's direct children are used.
        if (this.context.GetOptionsSource().GetSettings().HasRightSideList && !this.context.GetSettings().GenerateLevelSheets)
        {
            items = this.CollectRooms(building.Children);
        }

        return items;
    }

    /// <summary>
    /// Get the items listed on the sheet.
    /// </summary>
    private object GetSheetItems(EldalorDocBuilding building, EldalorDocLevel level, EldalorDocRoom room)
    {
        object items = room.Children;

        // Without control groups, the sheet lists the level's children for level sheets, and level
        // must then be set. Otherwise it lists every room of the building.
        if (!this.context.GetSettings().GenerateControlGroups)
        {
            if (this.context.GetSettings().GenerateLevelSheets)
            {
                items = level.Children;
            }
            else
            {
                items = this.CollectRooms(building.Children);
            }
        }

        return items;
    }

    /// <summary>
    /// Get the controls of the sheet.
    /// </summary>
    private object GetControls(EldalorDocRoom room, EldalorDocControlGroup controlGroup)
    {
        object controls = null;

        if (this.context.GetSettings().GenerateControlGroups)
        {
            if (this.templateGroup.GetSettings().SupportsOption_GenerateControlGroupList)
            {
                bool forced = this.HasForcedHeight(controlGroup.Children);
                if (forced)
                {
                    this.ForceHeight(controlGroup.Children);
                }
                controls = controlGroup.Children;
            }
            else
            {
                IList<NamedControlList> groups = this.GroupChildren(room.Children);
                this.ApplyForcedHeight(groups);
                controls = groups;
            }
        }
        else
        {
            // Without control groups, the controls of all the room's children form one list, so a
            // single forced control forces the whole room.
            IList<EldalorDocBase> roomControls = this.CollectControls(room.Children);
            bool forced = this.HasForcedHeight(roomControls);
            if (forced)
            {
                this.ForceHeight(roomControls);
            }
            controls = roomControls;
        }

        return controls;
    }

    /// <summary>
    /// Apply the forced height to every group that requests it.
    /// </summary>
    private void ApplyForcedHeight(IList<NamedControlList> groups)
    {
        bool forced;
        // Each group is checked separately, so a forced control only affects its own group.
        foreach (NamedControlList group in groups)
        {
            forced = this.HasForcedHeight(group.Controls);
            if (forced)
            {
                this.ForceHeight(group.Controls);
            }
        }
    }

    /// <summary>
    /// Check if any control requests the forced height for the whole group.
    /// </summary>
    private bool HasForcedHeight(IList<EldalorDocBase> items)
    {
        bool forced = false;
        // Every item must be a EldalorDocControl, because any other type becomes null through the
        // as-cast and the property access then throws. An empty list returns false.
        for (int i = 0; i < items.Count; i++)
        {
            EldalorDocControl control = items[i] as EldalorDocControl;
            if (control.Force4uHeightForAllInGroup)
            {
                forced = true;
                break;
            }
        }
        return forced;
    }

    /// <summary>
    /// Force the height for all controls.
    /// </summary>
    private void ForceHeight(IList<EldalorDocBase> items)
    {
        // The flag of one control spreads to its whole list. In a list of three where only the
        // second is set, all three end up set. The flag stays set on these model objects after
        // this sheet is written.
        for (int i = 0; i < items.Count; i++)
        {
            EldalorDocControl control = items[i] as EldalorDocControl;
            control.Force4uHeightForAllInGroup = true;
        }
    }

    /// <summary>
    /// Get the base of the file name.
    /// </summary>
    private string GetFileNameBase(EldalorDocRoom room, EldalorDocControlGroup controlGroup)
    {
        string name = string.Empty;

        if (this.context.GetSettings().GenerateControlGroups && this.context.GetOptionsSource().GetSettings().SupportsOption_GenerateControlGroupList)
        {
            name = this.context.GetSheetName(controlGroup);
        }
        else
        {
            name = this.context.GetSheetName(room);
        }

        return name;
    }

    /// <summary>
    /// Get the name shown in the headline.
    /// </summary>
    private string GetHeadlineName(bool generateLevelSheet, EldalorDocLevel level, EldalorDocRoom room)
    {
        // The order of checks matters. The control-group list case wins, then the case with
        // neither room nor level sheets. Past those two checks, level must be non-null.
        if (this.context.GetSettings().GenerateControlGroups && this.context.GetOptionsSource().GetSettings().SupportsOption_GenerateControlGroupList)
        {
            return this.context.GetSheetName(room);
        }

        if (!this.context.GetSettings().GetNamingEnabled() && !this.context.GetSettings().GenerateLevelSheets)
        {
            return this.GetSheetName();
        }

        if (generateLevelSheet)
        {
            return this.context.GetSheetName(level);
        }

        return this.context.GetSheetName(level.Parent);
    }

    private IList<EldalorDocBase> CollectControls(List<EldalorDocBase> items)
    {
        return this.CollectGrandChildren(items);
    }

    private IList<EldalorDocBase> CollectRooms(List<EldalorDocBase> items)
    {
        return this.CollectGrandChildren(items);
    }

    /// <summary>
    /// Collect the children of all containers in the list.
    /// </summary>
    private IList<EldalorDocBase> CollectGrandChildren(List<EldalorDocBase> items)
    {
        IList<EldalorDocBase> result = new List<EldalorDocBase>();
        EldalorDocContainer container;

        // Only one level is flattened, non-container items are skipped, and source order is kept.
        // For example, levels L1 {R1, R2} and L2 {R3} give R1, R2, R3.
        foreach (EldalorDocBase item in items)
        {
            container = item as EldalorDocContainer;
            if (container != null)
            {
                foreach (EldalorDocBase child in container.Children)
                {
                    result.Add(child);
                }
            }
        }

        return result;
    }
}
