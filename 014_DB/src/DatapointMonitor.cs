/*
 * Forwards sensor values as JSON events to the HTTP server's outgoing queue along two paths. Ids
 * given to EnqueuePendingId are drained and sent on every 100 ms pass. Sensors whose ValueChanged
 * fires, or that are passed to UpdateDatapoint, are flagged in Tasks and sent as one batch once
 * more than msToTransmit ms have passed, together with the registration and connection status. Loc
 * guards Tasks, which the event handlers write and the loop reads. Start subscribes the handlers
 * and starts the loop; Stop unsubscribes them and cancels it.
 */
using EsfAEventLib;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

internal sealed class DatapointMonitor
{

    /// <summary>
    /// Holds at most one entry per sensor id, because the handler removes an id before adding it
    /// again. True means the value waits for the next batch and false means it was already sent.
    /// </summary>
    private List<ValueTuple<Guid, bool>> Tasks { get; set; }
    private ConcurrentQueue<Guid> ObservedGatewayChanges { get; set; }
    private object Loc { get; set; }
    private CancellationTokenSource cancellationTokenSource { get; set; }
    private int msToTransmit { get; set; }

    /// <summary>
    /// The default of 30000 ms makes the flagged values and the status go out about every 30
    /// seconds.
    /// </summary>
    internal DatapointMonitor(int msToTransmit = 30000)
    {
        Tasks = new List<ValueTuple<Guid, bool>>();
        ObservedGatewayChanges = new ConcurrentQueue<Guid>();
        Loc = new object();
        cancellationTokenSource = new CancellationTokenSource();
        this.msToTransmit = msToTransmit;
    }

    internal void Start()
    {
        AddObservers();
        _ = Task.Run(() => MonitorQueue(cancellationTokenSource.Token));

    }

    internal void Stop()
    {
        RemoveObservers();
        cancellationTokenSource.Cancel();
    }

    private void AddObservers()
    {
        // Only sensors in the value store at Start get the handler; sensors added later are not
        // watched.
        foreach (Sensor valueDatapoint in GatewayHost.GetValueStore().GetEntries().Values)
        {
            valueDatapoint.ValueChanged += DatapointValueChanged;
        }
    }

    private void RemoveObservers()
    {
        foreach (Sensor valueDatapoint in GatewayHost.GetValueStore().GetEntries().Values)
        {
            valueDatapoint.ValueChanged -= DatapointValueChanged;
        }
    }

    /// <summary>
    /// The event args are not read, so UpdateDatapoint can pass null; re-adding resets the flag to
    /// true and moves the entry to the end of the list.
    /// </summary>
    private void DatapointValueChanged(object sender, ValueChangedEventArgs e)
    {
        lock (Loc)
        {
            if (sender is Sensor valueDatapoint)
            {
                Tasks.RemoveAll(t => t.Item1 == valueDatapoint.ID);
                Tasks.Add(new ValueTuple<Guid, bool>(valueDatapoint.ID, true));
            }
        }
    }

    private async Task MonitorQueue(CancellationToken cancellationToken)
    {
        // Starting one interval in the past makes the first batch go out on the first pass: after
        // the 100 ms delay the gap is msToTransmit+100, which is greater than msToTransmit.
        DateTime lastSend = DateTime.UtcNow.AddMilliseconds(-msToTransmit);
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                SendEvents(PrepareStatusUpdates());
                await Task.Delay(100);
                if ((DateTime.UtcNow - lastSend).TotalMilliseconds > msToTransmit)
                {
                    SendEvents(PrepareMsToTransmitUpdates());
                    lastSend = DateTime.UtcNow;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and the loop goes on to its next pass.
                SolarTelemetry.Log<DatapointMonitor>(ex.Message, LogLevel.Error, null, null, ex);
            }
        }
    }

    private List<EsfAEvent> PrepareStatusUpdates()
    {
        List<EsfAEvent> esfAEvents = new List<EsfAEvent>();
        while (!ObservedGatewayChanges.IsEmpty)
        {
            Guid id = Guid.Empty;
            if (ObservedGatewayChanges.TryDequeue(out id))
            {
                Sensor valueDatapoint = GatewayHost.GetValueStore().GetEntry(id);
                // Self-sufficiency values are scaled by 100 and clamped to 0..100: 0.734 becomes
                // 73.4, 1.2 becomes 100 and -0.1 becomes 0; all other values are sent as absolute
                // values, so -350 becomes 350.
                if (GatewayHost.GetValueStore().GetEntry(id).Tag == EnergyKey.SELF_SUFFICIENCY || GatewayHost.GetValueStore().GetEntry(id).Tag == EnergyKey.SELF_SUFFICIENCY_TOTAL)
                {
                    float value = valueDatapoint.Value * 100;
                    if (value > 100)
                        value = 100;
                    if (value < 0)
                        value = 0;
                    esfAEvents.Add(EnergyHelpers.CreateEvent(id, value));
                }
                else
                {
                    esfAEvents.Add(EnergyHelpers.CreateEvent(id, Math.Abs(valueDatapoint.Value)));
                }
            }
        }
        return esfAEvents;

    }

    private List<EsfAEvent> PrepareMsToTransmitUpdates()
    {
        List<EsfAEvent> esfAEvents = new List<EsfAEvent>();
        // Building the batch under the lock keeps handlers from changing flags mid-loop; each sent
        // entry is reset to false, so it is resent only after a new change.
        lock (Loc)
        {
            for (int idx = 0; idx < Tasks.Count; idx++)
            {
                if (Tasks[idx].Item2)
                {
                    Sensor valueDatapoint = GatewayHost.GetValueStore().GetEntry(Tasks[idx].Item1);
                    if (GatewayHost.GetValueStore().GetEntry(Tasks[idx].Item1).Tag == EnergyKey.SELF_SUFFICIENCY || GatewayHost.GetValueStore().GetEntry(Tasks[idx].Item1).Tag == EnergyKey.SELF_SUFFICIENCY_TOTAL)
                    {
                        float value = valueDatapoint.Value * 100;
                        if (value > 100)
                            value = 100;
                        if (value < 0)
                            value = 0;
                        esfAEvents.Add(EnergyHelpers.CreateEvent(Tasks[idx].Item1, value));

                        Tasks[idx] = new ValueTuple<Guid, bool>(Tasks[idx].Item1, false);
                    }
                    else
                    {
                        esfAEvents.Add(EnergyHelpers.CreateEvent(Tasks[idx].Item1, Math.Abs(valueDatapoint.Value)));

                        Tasks[idx] = new ValueTuple<Guid, bool>(Tasks[idx].Item1, false);
                    }
                }
            }
        }
        // Both status values go out with every batch whether or not they changed, but only when
        // their ids are not already in it, so each appears once.
        foreach (EsfAEvent esfAEvent in PrepareGatewayUpdates())
        {
            if (!esfAEvents.Exists(e => e.ValueGUID == esfAEvent.ValueGUID))
            {
                esfAEvents.Add(esfAEvent);
            }
        }

        return esfAEvents;
    }

    private List<EsfAEvent> PrepareGatewayUpdates()
    {
        List<EsfAEvent> esfAEvents = new List<EsfAEvent>();

        Sensor regStatus = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.REGISTRATION_STATUS);
        Sensor connStatus = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.CONNECTION_STATUS);
        esfAEvents.Add(EnergyHelpers.CreateEvent(regStatus.ID, regStatus.Value));
        esfAEvents.Add(EnergyHelpers.CreateEvent(connStatus.ID, connStatus.Value));

        return esfAEvents;
    }

    /// <summary>
    /// The queue does not remove duplicates, so an id enqueued twice before a pass yields two
    /// events.
    /// </summary>
    internal void EnqueuePendingId(Guid id)
    {
        ObservedGatewayChanges.Enqueue(id);
    }

    /// <summary>
    /// Marks the sensor's value for the next periodic send, as a change of its value does.
    /// </summary>
    internal void UpdateDatapoint(Sensor datapoint)
    {
        DatapointValueChanged(datapoint, null);
    }

    /// <summary>
    /// Queues the sensor's current value to go to the browsers on the next 100 ms pass.
    /// </summary>
    internal void SendParameterValueToBrowser(Sensor datapoint)
    {
        EnqueuePendingId(datapoint.ID);
    }

    /// <summary>
    /// Null events are logged as warnings and skipped; each other event is serialized on its own
    /// and queued as a separate message.
    /// </summary>
    private void SendEvents(List<EsfAEvent> esfAEvents)
    {
        foreach (EsfAEvent esfAEvent in esfAEvents)
        {
            if (esfAEvent is null)
            {
                SolarTelemetry.Log<DatapointMonitor>("esfAEvent was null.", LogLevel.Warning);
            }
            else
            {
                string answer = EsfAEventLib.EsfAEventJSONReader.CreateJson(esfAEvent);
                GatewayHost.GetHttpServer().OutgoingMessages.Enqueue(answer);
            }
        }
    }
}
