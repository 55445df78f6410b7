using System;

/// <summary>
/// Names shared by the converter and its generators: the output folders and the keys of the
/// attribute lists handed to the pair renderer.
/// </summary>
internal static class EldalorDocRenderBase
{
	/// <summary>
	/// Folder below the output directory that holds one folder per sheet (the one BuildSheetPath writes to).
	/// </summary>
	public static readonly string C_DIR_OUTPUT_SHEETS = StringResources.GetString(47989092);

	/// <summary>
	/// Folder in the sheets folder that the user keeps own sheets in; clearing the output keeps it.
	/// </summary>
	public const string C_DIR_OUTPUT_CUSTOM = "custom";

	/// <summary>
	/// Attribute keys of a GenericRendererInfo.
	/// </summary>
	public const string C_KEY_FILENAME = "fileName";
	public const string C_KEY_SHEET_OUTPUT = "sheetOutput";

	/// <summary>
	/// Templates of the store scene dialog and of its connection.
	/// </summary>
	public const string C_KEY_MODEL_SETSCENE = "StoreSceneDialog";
	public const string C_KEY_CONNECTION_STORESCENE = "StoreSceneConnection";
}
