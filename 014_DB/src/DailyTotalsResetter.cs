/*
 * Resets six daily energy totals to zero once per local calendar day, on a background loop, and
 * pushes each reset sensor to the data collector. Start launches the loop and Stop cancels it
 * through the shared token source. Every 100 ms the loop compares the date of the last reset with
 * today's date.
 */
using EsfAEventLib;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

internal sealed class DailyTotalsResetter
{
    private DateTime LastChange { get; set; }
    private List<EnergyKey> RelevantDatapoints { get; set; }
    private CancellationTokenSource cancellationTokenSource { get; set; }

    internal DailyTotalsResetter()
    {
        cancellationTokenSource = new CancellationTokenSource();
        // Starting from now means the first reset comes at the first midnight after construction,
        // not when the loop starts.
        LastChange = DateTime.Now;
        RelevantDatapoints = new List<EnergyKey>() {
            EnergyKey.HOUSECONSUMPTION_DAY,
            EnergyKey.BATTERY_CHARGEIN_DAY,
            EnergyKey.GRID_FEEDIN_DAY,
            EnergyKey.GRID_FEEDOUT_DAY,
            EnergyKey.POWER_PRODUCTION_DAY,
            EnergyKey.BATTERY_CHARGEOUT_DAY
        };

    }

    internal void Start()
    {
        _ = Task.Run(() => RunResetLoop(cancellationTokenSource.Token));
    }

    internal void Stop()
    {
        cancellationTokenSource.Cancel();
    }

    private async Task RunResetLoop(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            //When a new day has started, the daily totals are reset.
            if(LastChange.Date < DateTime.Now.Date)
            {
                // Values are zeroed before they are pushed, so the collector receives the zeros;
                // LastChange then moves to now, so the same day is not reset twice.
                ResetDatapoints(RelevantDatapoints);
                UpdateDatapoints(RelevantDatapoints);
                LastChange = DateTime.Now;
            }
            await Task.Delay(100);
        }
    }

    private void ResetDatapoints(List<EnergyKey> datapoints)
    {
        foreach (EnergyKey point in datapoints)
        {
            GatewayHost.GetValueStore().SetValueByTag(point, 0);
        }
    }

    private void UpdateDatapoints(List<EnergyKey> datapoints)
    {
        foreach (EnergyKey point in datapoints)
        {
            GatewayHost.GetDataCollector().UpdateDatapoint(GatewayHost.GetValueStore().GetEntryByTag(point));
        }
    }
}
