/*
 * Copies a fixed set of energy values from the value store into the datapoint repository on a
 * timer, then updates the project using an access token from cloud sync. Start launches a
 * background loop that polls every 100 ms and uploads once more than the configured interval has
 * passed since the last attempt. Stop cancels the shared token source, and the loop exits at its
 * next check. The only state the loop keeps is the time of its last attempt.
 */
using System;
using Newtonsoft.Json;
using System.Net.WebSockets;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.Extensions.Logging;

internal sealed class PeriodicUploader
{
    /// <summary>
    /// Created once per instance, so after Stop a later Start runs a loop that sees cancellation at
    /// its first check and ends without uploading.
    /// </summary>
    private readonly CancellationTokenSource _cancelSrc;
    private readonly int _durationMs;

    /// <summary>
    /// Duration is in milliseconds. With zero or a negative value the elapsed-time check passes on
    /// nearly every poll, so uploads run back to back about every 100 ms.
    /// </summary>
    internal PeriodicUploader(int duration = 30000)
    {
        _cancelSrc = new CancellationTokenSource();
        _durationMs = duration;
    }

    /// <summary>
    /// Each call starts another loop on the same token, so two calls give two loops uploading the
    /// same values.
    /// </summary>
    internal void Start()
    {
        // The task is not awaited or stored; the loop logs a failed upload itself.
        Task.Run(RunLoop);
    }

    internal void Stop()
    {
        _cancelSrc.Cancel();
    }

    async private Task UploadLoop(CancellationToken cancellationToken)
    {
        // Backdating the timestamp by one interval makes the elapsed time already equal the
        // interval, so the first upload runs at once or, if the clock has not yet advanced, after
        // one poll.
        var time = DateTime.UtcNow.AddMilliseconds(-_durationMs);

        while (!cancellationToken.IsCancellationRequested)
        {

            // The comparison is strict. With the default 30000 ms, an upload runs on the first
            // poll after more than 30000 ms have elapsed since the previous attempt ended.
            if ((DateTime.UtcNow - time).TotalMilliseconds > _durationMs)
            {                    
                try
                {
                    // The project GID is read once per cycle and passed to every update below. The
                    // updates run one after another, and a throw from any of them skips the rest.
                    var gid = GatewayHost.GetSettings().Project.GID;
                    // The two self-sufficiency keys send their AutarkyValues through the archive
                    // update. The other keys send a single float Value, and the billing interval
                    // sends its Date.
                    GatewayHost.GetDatapointRepository().UpdateArchiveValue(EnergyKey.SELF_SUFFICIENCY, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SELF_SUFFICIENCY).AutarkyValues, gid);
                    GatewayHost.GetDatapointRepository().UpdateArchiveValue(EnergyKey.SELF_SUFFICIENCY_TOTAL, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SELF_SUFFICIENCY_TOTAL).AutarkyValues, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.SELF_SUFFICIENCY_QUALITY, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SELF_SUFFICIENCY_QUALITY).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateDateTimeValue(EnergyKey.BILLING_INTERVAL, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BILLING_INTERVAL).Date, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.BATTERY_CHARGEIN_DAY, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BATTERY_CHARGEIN_DAY).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.BATTERY_CHARGEOUT_DAY, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BATTERY_CHARGEOUT_DAY).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.GRID_FEEDIN_DAY, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.GRID_FEEDIN_DAY).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.GRID_FEEDOUT_DAY, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.GRID_FEEDOUT_DAY).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.HOUSECONSUMPTION_DAY, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.HOUSECONSUMPTION_DAY).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.POWER_PRODUCTION_DAY, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.POWER_PRODUCTION_DAY).Value, gid);                    
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.HOUSECONSUMPTION_SUM, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.HOUSECONSUMPTION_SUM).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.BATTERY_CHARGEIN_SUM, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BATTERY_CHARGEIN_SUM).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.GRID_FEEDIN_SUM, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.GRID_FEEDIN_SUM).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.POWER_PRODUCTION_SUM, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.POWER_PRODUCTION_SUM).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.BATTERY_CHARGEOUT_SUM, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BATTERY_CHARGEOUT_SUM).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.GRID_FEEDOUT_SUM, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.GRID_FEEDOUT_SUM).Value, gid);                    
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.SAVING_COST, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SAVING_COST).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.SAVING_CO2, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SAVING_CO2).Value, gid);                    
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.COST_PER_KWH, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.COST_PER_KWH).Value, gid);
                    GatewayHost.GetDatapointRepository().UpdateFloatValue(EnergyKey.CO2_PER_KWH, GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.CO2_PER_KWH).Value, gid);

                    // Aggregated values go after the per-key posts, so a throw in those skips them
                    // for this cycle.
                    GatewayHost.GetDatapointRepository().UpdateProject(GatewayHost.GetSettings().Project, GatewayHost.GetCloudSync().GetAccessToken());
                }
                catch (Exception ex)
                {
                    // A failed upload is logged and tried again on the next cycle.
                    SolarTelemetry.Log<PeriodicUploader>(ex.Message, LogLevel.Error, null, null, ex);
                }
                // This is set after the try/catch, so a failed attempt also waits a full interval
                // before the next one. Because it is taken after the upload, the gap between
                // attempts is the interval plus upload time plus up to one poll.
                time = DateTime.UtcNow;
            }

            // The delay ignores the token, so Stop takes effect only after the current delay and
            // any running upload have finished.
            await Task.Delay(100);
        }
    }

    async private Task RunLoop()
    {
        // Passes the instance's token so the loop and Stop share one cancellation source.
        await UploadLoop(_cancelSrc.Token);
    }
}
