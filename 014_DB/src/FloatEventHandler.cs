using EsfAEventLib;
using Microsoft.Extensions.Logging;
using System.Globalization;

/// <summary>
/// Klasse zur Verarbeitung eines Events mit einem Fließkommawert.
/// </summary>
internal sealed class FloatEventHandler : EsfAEventHandler
{
    #region Konstruktoren

    /// <summary>
    /// Standard-Konstruktor.
    /// </summary>
    public FloatEventHandler()
    {

    }
    #endregion

    #region Methoden

    /// <summary>
    /// Die Methode behandelt das Event und schreibt den empfangenen Wert in den zugehörigen Datenkanal.
    /// </summary>
    /// <param name="eventData"></param>
    public override void HandleEsfAEvent(EsfAEvent eventData)
    {
        float receivedValue = 0.0F;
        // Invariant culture with thousands groups allowed: "1,234.5" parses as 1234.5. On failure
        // nothing is stored, logged or queued.
        if (float.TryParse(eventData.ValueVariants[0].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out receivedValue))
        {
            GatewayHost.GetValueStore().SetValue(eventData.ValueGUID, receivedValue);
            SolarTelemetry.Log<WebSocketGateway>(ResourceStrings.GetString(297065281), LogLevel.Debug);
            GatewayHost.GetDataCollector().EnqueuePendingId(eventData.ValueGUID);
        }
    }
    #endregion
}
