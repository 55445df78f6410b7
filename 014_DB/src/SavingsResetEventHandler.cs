using System;
using EsfAEventLib;
using Microsoft.Extensions.Logging;

/// <summary>
/// Klasse zur Verarbeitung des Nachrichtentypes ResetSavingAndSSSValuesPtoPEvent im Erzeuger Modus.
/// </summary>
internal sealed class SavingsResetEventHandler : EsfAEventHandler
{
    #region Konstruktoren

    /// <summary>
    /// Standard-Konstruktor.
    /// </summary>
    public SavingsResetEventHandler()
    {

    }
    #endregion

    #region Methoden

    /// <summary>
    /// Die Methode setzt die Einsparungswerte für Kosten und CO2 zurück.
    /// </summary>
    /// <param name="eventData"></param>
    public override void HandleEsfAEvent(EsfAEvent eventData)
    {
        Guid costGUID = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.SAVING_COST);
        Guid co2GUID = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.SAVING_CO2);

        // Zeroing these restarts the totals to which DevicePoller.UpdateSaving keeps adding
        // deltas.
        GatewayHost.GetValueStore().SetValue(costGUID, 0.0F);
        GatewayHost.GetValueStore().SetValue(co2GUID, 0.0F);

        // Both reset datapoints and the event id are queued so the collector picks up the new zero
        // values.
        GatewayHost.GetDataCollector().EnqueuePendingId(costGUID);
        GatewayHost.GetDataCollector().EnqueuePendingId(co2GUID);
        GatewayHost.GetDataCollector().EnqueuePendingId(eventData.ValueGUID);

        SolarTelemetry.Log<WebSocketGateway>(ResourceStrings.GetString(297064569), LogLevel.Debug);
    }
    #endregion
}
