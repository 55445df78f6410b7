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
        Guid costGUID = GatewayHost.GetValueStore().SearchByKey(EnergyKey.SAVING_COST);
        Guid co2GUID = GatewayHost.GetValueStore().SearchByKey(EnergyKey.SAVING_CO2);

        GatewayHost.GetValueStore().UpdateValue(costGUID, 0.0F);
        GatewayHost.GetValueStore().UpdateValue(co2GUID, 0.0F);

        GatewayHost.GetDataCollector().Enqueue(costGUID);
        GatewayHost.GetDataCollector().Enqueue(co2GUID);
        GatewayHost.GetDataCollector().Enqueue(eventData.ValueGUID);

        SolarTelemetry.Log<WebSocketGateway>(ResourceStrings.GetString(297064569), LogLevel.Debug);
    }
    #endregion
}
