using System;
using System.Collections.Generic;

internal sealed class KeyTypeMap
{
	/// <summary>
	/// Only settable values and commands have handlers here; measured keys have no entry, so a
	/// lookup for them finds nothing.
	/// </summary>
	private static Dictionary<EnergyKey, Type> keyTypes = new Dictionary<EnergyKey, Type>
	{
		{ EnergyKey.COST_PER_KWH, typeof(FloatEventHandler) },
		{ EnergyKey.CO2_PER_KWH, typeof(FloatEventHandler) },
		{ EnergyKey.SAVINGS_RESET, typeof(SavingsResetEventHandler) },
		{ EnergyKey.BILLING_INTERVAL, typeof(DateTimeEventHandler) },
		{ EnergyKey.SELF_SUFFICIENCY_RESET, typeof(SelfSufficiencyEventHandler) },
		{ EnergyKey.REGISTRATION_CMD, typeof(DeviceInfoEventHandler) },
		{ EnergyKey.RESTART_CMD, typeof(ResetEventHandler) }
	};

	/// <summary>
	/// Returns the shared dictionary itself, so any change a caller makes is seen everywhere.
	/// </summary>
	internal static Dictionary<EnergyKey, Type> GetKeyTypeMap()
	{
		return keyTypes;
	}
}
