/// <summary>
/// Fixed names the gateway uses: the close reason of its websockets, the keys of a connect
/// message, the unit names of energy values and the folders of the data path.
/// </summary>
internal static class Constants
{
	/// <summary>
	/// Close description sent to the browsers when the websocket server stops.
	/// </summary>
	internal const string WEBSOCKETNAME = "Gateway";

	/// <summary>
	/// Keys of a connect message: its command, its data object and the token inside that object.
	/// </summary>
	internal const string CMD = "cmd";
	internal const string D = "d";
	internal const string Token = "token";

	/// <summary>
	/// Unit names of values that are already energy in kilowatt hours and are not scaled.
	/// </summary>
	internal const string KILOWATTHOUR = "kWh";
	internal const string KILOWATTPERHOUR = "kW/h";
	internal const string KILO_WATT_HOUR = "KWH";

	/// <summary>
	/// Folders below the install path that hold the gateway's data (database, quality CSV).
	/// </summary>
	internal const string QuaneTec = "QuaneTec";
	internal const string esfms = "esfms";
	internal const string Etc = "etc";
}
