using System;
using EsfAEventLib;
using Microsoft.Extensions.Logging;

/// <summary>
/// Klasse zur Verarbeitung eines Events mit einem Stichtagsdatum.
/// </summary>
internal sealed class DateTimeEventHandler : EsfAEventHandler
{
    #region Konstruktoren

    /// <summary>
    /// Standard-Konstruktor.
    /// </summary>
    public DateTimeEventHandler()
    {

    }
    #endregion

    #region Methoden

    /// <summary>
    /// Die Methode behandelt das Event und schreibt das empfangene Datum in den zugehörigen Datenkanal.
    /// </summary>
    /// <param name="eventData"></param>
    public override void HandleEsfAEvent(EsfAEvent eventData)
    {
        // Only the first value variant is used.
        this.UpdateCalenderDates(eventData.ValueGUID, eventData.ValueVariants[0].Value);
        // The id is queued even when the date fails to parse, because UpdateCalenderDates only
        // logs that case.
        GatewayHost.GetDataCollector().EnqueuePendingId(eventData.ValueGUID);
    }


    /// <summary>
    /// Die Methode setzt die Stichtagsdaten.
    /// </summary>
    /// <param name="theGuid"></param>
    /// <param name="theUpdateDate"></param>
    private void UpdateCalenderDates(Guid theGuid, string theUpdateDate)
    {
        // TryParse uses the current culture, so the accepted date formats depend on the host's
        // settings.
        if (DateTime.TryParse(theUpdateDate, out DateTime newDate))
        {
            GatewayHost.GetValueStore().GetEntry(theGuid).Date = newDate;
        }
        else
        {
            SolarTelemetry.Log<WebSocketGateway>(ResourceStrings.GetString(297065151), LogLevel.Error);
        }
    }
    #endregion
}
