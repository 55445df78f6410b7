using System;
using EsfAEventLib;
using Microsoft.Extensions.Logging;

/// <summary>
/// Klasse zur Verarbeitung des Events zum Zurücksetzen der Autarkiewerte.
/// </summary>
internal sealed class SelfSufficiencyEventHandler : EsfAEventHandler
{
    #region Konstruktoren

    /// <summary>
    /// Standard-Konstruktor.
    /// </summary>
    public SelfSufficiencyEventHandler()
    {

    }
    #endregion

    #region Methoden

    /// <summary>
    /// Die Methode setzt die Autarkiewerte zurück.
    /// </summary>
    /// <param name="eventData"></param>
    public override void HandleEsfAEvent(EsfAEvent eventData)
    {
        Guid totalGUID = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.SELF_SUFFICIENCY_TOTAL);

        GatewayHost.GetValueStore().SetValue(totalGUID, 0.0F);
        // The event's own datapoint is zeroed along with the total, and both are queued below.
        GatewayHost.GetValueStore().SetValue(eventData.ValueGUID, 0.0F);

        GatewayHost.GetDataCollector().EnqueuePendingId(totalGUID);
        GatewayHost.GetDataCollector().EnqueuePendingId(eventData.ValueGUID);

        SolarTelemetry.Log<WebSocketGateway>(ResourceStrings.GetString(297064663), LogLevel.Debug);
    }
    #endregion
}
