using EsfAEventLib;

/// <summary>
/// Klasse zur Verarbeitung des Events, das einen Neustart einplant.
/// </summary>
internal sealed class ResetEventHandler : EsfAEventHandler
{
    #region Konstruktoren

    /// <summary>
    /// Standard-Konstruktor.
    /// </summary>
    public ResetEventHandler()
    {

    }
    #endregion

    public override void HandleEsfAEvent(EsfAEvent eventData)
    {
        // The restart is requested before the event id is queued for the collector.
        GatewayHost.ScheduleRestart();
        GatewayHost.GetDataCollector().EnqueuePendingId(eventData.ValueGUID);
    }
}
