/*
 * Periodically derives self-sufficiency figures from the energy sensors in the value store and
 * writes them back to their sensors. Start launches a background loop that wakes every 100 ms.
 * Each time RefreshMilliSeconds has elapsed, it runs the daily calculation, then the total
 * calculation, then the quality rating. The order matters because the rating reads
 * AutarkyActual.Value, which the daily step has just set. Both calculations load an archive for
 * the project id from the datapoint repository, update it with the current value and attach it to
 * the matching sensor. Stop cancels the token the loop checks.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


    /// <summary>
    /// Class to calculate the self-sufficiency values and their quality
    /// </summary>
    internal sealed class SelfSufficiencyUpdater
    {
    /// <summary>
    /// Id for the Current Project/Installer
    /// </summary>
    private readonly Guid _projectGid = GatewayHost.GetSettings().Project.GID;

        /// <summary>
        /// All sensor fields are looked up by tag once in the constructor, and every later
        /// calculation cycle reuses those same objects.
        /// </summary>
        private Sensor AutarkyActual;

        private Sensor AutarkyTotal;

        private Sensor AutarkyQuality;

    private Sensor SumHouseConsumption;

    private Sensor DayHouseConsumption;

    private Sensor SumGridFeedOut;

    private Sensor DayGridFeedOut;

        /// <summary>
        /// Holds whichever archive the latest step loaded: the daily and total steps each overwrite
        /// it, so after a full cycle it refers to the total archive.
        /// </summary>
        private AutarkyValueArchive autarkyValues;


    private CancellationTokenSource _ctokenSource;

        /// <summary>
        /// Refreshrate for the calculation
        /// </summary>
        private int RefreshMilliSeconds;

        /// <summary>
        /// Constructor with int refreshrate
        /// </summary>
        /// <param name="milliSeconds"> set the refreshrate in milliseconds</param>
        internal SelfSufficiencyUpdater(int milliSeconds = 30000)
        {
        AutarkyActual = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SELF_SUFFICIENCY);
        AutarkyTotal = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SELF_SUFFICIENCY_TOTAL);
        AutarkyQuality = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SELF_SUFFICIENCY_QUALITY);

        DayHouseConsumption = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.HOUSECONSUMPTION_DAY);
        DayGridFeedOut = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.GRID_FEEDOUT_DAY);

        SumHouseConsumption = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.HOUSECONSUMPTION_SUM);
        SumGridFeedOut = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.GRID_FEEDOUT_SUM);


        _ctokenSource = new CancellationTokenSource();
            
            RefreshMilliSeconds = milliSeconds;
        }

        /// <summary>
        /// Starts the calculation loop
        /// </summary>
        /// <param name="delayedStart"> delay in milliseconds before the loop starts</param>
        internal void Start(int delayedStart)
        {
            autarkyValues = new AutarkyValueArchive();
            Task.Run(async () =>
            {
                if(delayedStart > 0)
                {
                    // The wait runs inside the background task, so Start returns immediately even
                    // with a long delayedStart.
                    Task.Delay(delayedStart).Wait();
                }
                await Loop(_ctokenSource.Token);
            });
        }

        internal void Stop()
        {
            _ctokenSource.Cancel();
        }

    /// <param name="ctoken"></param>
    /// <returns></returns>
        private async Task Loop(CancellationToken ctoken)
        {
            // Because timePoint starts at the current time, the first calculation waits one full
            // interval, for example about 30 seconds with the default 30000.
            DateTime timePoint = DateTime.UtcNow;
            while (!ctoken.IsCancellationRequested)
            {
                if ((DateTime.UtcNow - timePoint).TotalMilliseconds > RefreshMilliSeconds)
                {
                    try
                    {
                        CalculateDailyAutarky();
                        CalculateTotalAutarky();

                    CalculateQuality();
                }
                    catch (Exception ex)
                    {
                        // An exception in any step skips the remaining steps for this cycle, and
                        // timePoint is still reset below, so the next attempt waits a full
                        // interval.
                        SolarTelemetry.Log<SelfSufficiencyUpdater>(ex.Message, LogLevel.Error, null, null, ex);
                    }
                    timePoint = DateTime.UtcNow;
                }
                // This 100 ms poll sets the granularity, so a calculation can start up to about
                // 100 ms after its interval has elapsed.
                await Task.Delay(100);
            }
        }

    /// <summary>
    /// Calculate 
    /// </summary>
    /// <returns></returns>
    private float GetAutarky(float currentPower, float overallPower)
    {
        // Returns 1 minus the ratio, with a negative first argument treated as 0 and a zero second
        // argument giving 0 plus a warning; for example, 2.5 and 10 give 0.75, and -3 and 10 give
        // 1. Nothing limits the result from below, so 15 and 10 give -0.5.
        float result = 0.0f;
        if (currentPower < 0)
        {
            currentPower = 0.0f;
        }

        if (overallPower != 0)
        {
            result = ( 1 - (currentPower / overallPower));
        }
        else
        {
            SolarTelemetry.Log<SelfSufficiencyUpdater>("Power on the grid is 0 no time for dividing", LogLevel.Warning);
        }
        return result;
    }
    private void CalculateDailyAutarky()
    {
        float dailyAutarky = GetAutarky(DayGridFeedOut.Value, DayHouseConsumption.Value);
        autarkyValues = GatewayHost.GetDatapointRepository().GetArchiveValue(EnergyKey.SELF_SUFFICIENCY, this._projectGid);
        // Old entries are trimmed before today's value is added or replaced, so the average below
        // covers only the retained days.
        autarkyValues.RemoveOlderThen30DaysAutarkys();
        autarkyValues.AddAutarkyOrReplaceAutarkyFromCurrentDay(dailyAutarky, DateTime.Now);

        AutarkyActual.AutarkyValues = autarkyValues;
        // The actual value is the archive average, not today's value alone.
        AutarkyActual.Value = autarkyValues.GetAverage();
    }
    private void CalculateTotalAutarky()
    {
        float totalAutarky = GetAutarky(SumGridFeedOut.Value, SumHouseConsumption.Value);
        autarkyValues = GatewayHost.GetDatapointRepository().GetArchiveValue(EnergyKey.SELF_SUFFICIENCY_TOTAL, this._projectGid);
        autarkyValues.AddOrReplaceIfTotalAutarkyExists(totalAutarky, DateTime.Now);

        AutarkyTotal.AutarkyValues = autarkyValues;
        // The total is read from the first archive entry, which requires the add-or-replace call
        // to leave at least one entry.
        AutarkyTotal.Value = autarkyValues.Values[0].Value;
    }

    private void CalculateQuality()
    {
        // Records match on month and day only, so the same record serves that date in every year;
        // if several match, the first is used.
        DateColorRange selfSufficiencyQuality = GatewayHost.GetQualityRecords().Where(x => x.Date.Month == DateTime.Now.Month
                                    && x.Date.Day == DateTime.Now.Day).ToList().FirstOrDefault();
        // Converts the ratio to percent, for example 0.75 becomes 75.
        float valuePercent = (AutarkyActual.Value * 100);
        if (selfSufficiencyQuality != null)
        {
            // With RangeRed 30 and RangeGreen 70, a value of 20 gives 0, 75 gives 2, and 30 or 70
            // give 1, because both bounds belong to the middle band.
            if (valuePercent < selfSufficiencyQuality.RangeRed)
            {
                AutarkyQuality.Value = 0;
            }
            else if (valuePercent > selfSufficiencyQuality.RangeGreen)
            {
                AutarkyQuality.Value = 2;
            }
            else
            {
                AutarkyQuality.Value = 1;
            }
        }else
        {
            // Without a record the quality sensor keeps its previous value.
            SolarTelemetry.Log<SelfSufficiencyUpdater>("No entry in database Table Selfautarkietable", LogLevel.Error);
        }
    }
}
