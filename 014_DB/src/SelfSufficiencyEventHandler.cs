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
        Guid sssGUID = GatewayHost.GetValueStore().SearchByKey(EnergyKey.SELF_SUFFICIENCY_TOTAL);

        GatewayHost.GetValueStore().UpdateValue(sssGUID, 0.0F);
        GatewayHost.GetValueStore().UpdateValue(eventData.ValueGUID, 0.0F);

        GatewayHost.GetDataCollector().Enqueue(sssGUID);
        GatewayHost.GetDataCollector().Enqueue(eventData.ValueGUID);

        SolarTelemetry.Log<WebSocketGateway>(ResourceStrings.GetString(297064663), LogLevel.Debug);
    }
    #endregion
}
