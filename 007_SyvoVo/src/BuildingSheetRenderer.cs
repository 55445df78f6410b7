/*
 * Renders a building by casting the value to EldalorDocBuilding and setting the render state from
 * the page counter when level sheets are generated, or from the room counter otherwise. It then
 * renders the building's label, name and sheet name as attributes; any other value type throws
 * InvalidCastException at the cast.
 */
using System.Globalization;

using BelviVel;

using log4net;

internal sealed class BuildingSheetRenderer : RendererBase
{
	public BuildingSheetRenderer(SheetDocumentBuilder context)
		: base(context)
	{
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(BuildingSheetRenderer));

	public override string ToString(object value, string formatString, CultureInfo culture)
	{
		EldalorDocBuilding building = (EldalorDocBuilding)value;
		if (context.GetSettings().GenerateLevelSheets)
		{
			SetRenderState(context.GetPageCounter());
		}
		else
		{
			SetRenderState(context.GetRoomCounter());
		}
		string result = RenderAttribute(value, formatString, context.GetLabel(building), building.Name, context.GetSheetName(building));
		return result;
	}
}
