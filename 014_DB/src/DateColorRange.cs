using System;

/// <summary>
/// Date plus the two colour thresholds for one charted day.
/// </summary>
public sealed class DateColorRange
{
	/// <summary>
	/// Aktuelles Maximum.
	/// </summary>
	public DateTime Date { get; set; }


	/// <summary>
	/// Range bis -nleerw maximum -> rot
	/// </summary>
	public float RangeRed { get; set; }


	/// <summary>
	/// Verwende eine Range wie bisher, von minvalue bis nlerw maximum -> grün
	/// </summary>
	public float RangeGreen { get; set; }
}
