using System;

/// <summary>
/// Quick link type whose target sheet the function generator makes (a link with its own sheet).
/// </summary>
internal static class ControlSheetGenerator
{
	public static readonly string C_CONTROL_PAGE = StringResources.GetString(47989627);
}

/// <summary>
/// Quick link type that links to the sheet of a function.
/// </summary>
internal static class FuncOverviewGenerator
{
	public static readonly string C_FuncOverview_PAGE = StringResources.GetString(47989575);
}
