using EsfAEventLib;

/// <summary>
/// Klasse zur Verarbeitung des Events zur erneuten Anmeldung am Gerät.
/// </summary>
internal sealed class DeviceInfoEventHandler : EsfAEventHandler
{
    #region Konstruktoren

    /// <summary>
    /// Standard-Konstruktor.
    /// </summary>
    public DeviceInfoEventHandler()
    {

    }
    #endregion

    #region Methoden

    /// <summary>
    /// Die Methode meldet den Web-Service-Client mit den Geräteinformationen erneut am Gerät an.
    /// </summary>
    /// <param name="eventData"></param>
    public override void HandleEsfAEvent(EsfAEvent eventData)
    {
        // Register catches its own exceptions, so the id below is queued even when re-registration
        // fails.
        GatewayHost.GetCloudSync().Register(GatewayHost.GetSettings().SenecDevice.BaseUri, GatewayHost.GetSettings().DeviceInfo);
        GatewayHost.GetDataCollector().EnqueuePendingId(eventData.ValueGUID);
    }
    #endregion
}
