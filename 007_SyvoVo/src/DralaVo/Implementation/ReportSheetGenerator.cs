/*
 * Produces one report sheet for a room or level by merging templates with project data and with
 * any sheet file already on disk. Generate reads the existing file first and leaves a file judged
 * incomplete alone unless settings allow overwriting manual changes. It renders the header, footer
 * and panel body separately, then passes them to WriteSheet with the sheet template chosen by
 * sheet index. BuildPanelSheet keeps the existing file's Body content while manual changes are
 * protected, and renders fresh panels only when that content is missing or empty.
 */
using System.Globalization;
using System.IO;
using Antlr4.StringTemplate;
using BelviVel;
using log4net;

namespace DralaVo.Implementation
{
    internal sealed class ReportSheetGenerator : SheetGeneratorBase
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(ReportSheetGenerator));

        public ReportSheetGenerator(int sheetIndex, SheetDocumentBuilder context)
            : base(sheetIndex, context)
        {
        }

        public override void Generate(DirectoryInfo outputDir, EldalorDocBuilding parent, EldalorDocLevel level, EldalorDocRoom myRoom, bool isRoomSheet)
        {
            // The footer field is set before any early return, so it is updated even when no file
            // is written.
            footer = context.GetFooterOne();

            string spreadsheetId = context.GetSheetName(myRoom);
            string sheetPath, containerPath = GetDevicesContainerPath(isRoomSheet, level, myRoom);
            sheetPath = BuildSheetPath(outputDir, spreadsheetId);
            ConversionFileReader reader = new ConversionFileReader(context.GetConverterResult().Errors);
            // The file is loaded first because the overwrite check and all three render steps read
            // from this same reader.
            reader.LoadFile(sheetPath);
            if (!context.GetSettings().OverwriteManualChanges && reader.FileExists() && reader.IsIncomplete())
            {
                return;
            }

            var tmpl = templateGroup.GetTemplate(sheetIndex);
            var headerTmpl = LoadTemplate(StringResources.GetString(47990427));
            var panelTmpl = LoadTemplate(StringResources.GetString(47991111));
            var footerTmpl = LoadTemplate(StringResources.GetString(47991092));

            // If any of the four templates is missing, no sheet is written and no message is
            // logged.
            if (tmpl != null && headerTmpl != null && panelTmpl != null && footerTmpl != null)
            {
                var header = RenderHeadline(headerTmpl, reader, myRoom.Name, containerPath);
                var footerText = RenderFooter(footerTmpl, reader);
                var panelSheet = BuildPanelSheet(panelTmpl, reader, level.Children, myRoom.Children);
                WriteSheet(sheetPath, tmpl, header, panelSheet, footerText, reader);
            }
        }

        /// <summary>
        /// Returns the sheet's own name when naming is off and level sheets are not generated;
        /// otherwise it returns the level's name for a room sheet, or the name of the level's
        /// parent for any other sheet.
        /// </summary>
        private string GetDevicesContainerPath(bool isRoomSheet, EldalorDocLevel level, EldalorDocRoom room)
        {
            if (!context.GetSettings().GetNamingEnabled() && !context.GetSettings().GenerateLevelSheets)
            {
                return GetSheetName();
            }
            if (isRoomSheet)
            {
                return context.GetSheetName(level);
            }
            else
            {
                return context.GetSheetName(level.Parent);
            }
        }

        private string BuildPanelSheet(Template panelsTmpl, ConversionFileReader reader, System.Collections.Generic.List<EldalorDocBase> myDevices, System.Collections.Generic.List<EldalorDocBase> myRoomDevices)
        {
            string panelSheet = string.Empty;
            if (!context.GetSettings().OverwriteManualChanges)
            {
                bool wasFound = reader.IsKindPresent(ConversionFileReader.ElementKind.Body);
                if (wasFound)
                {
                    panelSheet = reader.GetKindInnerXml(ConversionFileReader.ElementKind.Body);
                }
            }
            // This branch also runs when overwriting is allowed, or when a stored Body exists but
            // is empty.
            if (string.IsNullOrEmpty(panelSheet))
            {
                panelsTmpl.Add(StringResources.GetString(47991264), myDevices);
                panelsTmpl.Add(StringResources.GetString(47991278), myRoomDevices);
                panelsTmpl.Add(StringResources.GetString(47991292), context.GetProject().SheetConfiguartion.Favourites.Children);
                AddFunctionGroups(panelsTmpl);
                panelSheet = panelsTmpl.Render(CultureInfo.InvariantCulture);
            }

            return panelSheet;
        }
    }
}
