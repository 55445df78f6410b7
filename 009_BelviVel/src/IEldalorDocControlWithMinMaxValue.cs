/*
 * Declares numeric bound contracts: a public one for default limits, an internal one for current
 * limits.
 */
namespace BelviVel
{
    public interface IEldalorDocControlWithDefaultMinMaxValue
    {
        double DefaultMinValue { get; set; }
        double DefaultMaxValue { get; set; }
    }

    internal interface IEldalorDocControlWithMinMaxValue
    {
        double MinValue { get; set; }
        double MaxValue { get; set; }
    }
}
