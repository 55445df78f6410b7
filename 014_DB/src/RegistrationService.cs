using System;
using System.Net.Http;
using System.Security.Authentication;
using Microsoft.Extensions.Logging;

/// <summary>
/// Klasse für das Web-Service-Client.
/// </summary>
internal sealed class RegistrationService
{
    /// <summary>
    /// Web-Client für die Kommunikation mit dem SENEC-Device.
    /// </summary>
    private ApiClient mWebClient;


    /// <summary>
    /// HTTP-Client für die Web-Client-Session.
    /// </summary>
    private HttpClient mHttpClient;


    /// <summary>
    /// Session Token für die Web-Client-Session.
    /// </summary>
    private string mSessionToken;

    #region Konstruktoren

    /// <summary>
    /// Standard-Konstruktor.
    /// </summary>
    internal RegistrationService()
    {
        HttpClientHandler httpClientHandler = new HttpClientHandler
        {
            SslProtocols = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12
        };

        httpClientHandler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
        {
            if (errors == System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch ||
                errors == System.Net.Security.SslPolicyErrors.None)
            {
                return true;
            }
            else
            {
                return false;
            }
        };

        // ApiClient receives this same HttpClient instance, whose DefaultRequestHeaders are
        // changed later by Register.
        this.SetHttpClient(new HttpClient(httpClientHandler));

        mWebClient = new ApiClient(this.GetHttpClient());
        // This default header is set once for the client's lifetime; only the token header is
        // replaced later.
        this.GetHttpClient().DefaultRequestHeaders.Add(ResourceStrings.GetString(297070738), ResourceStrings.GetString(297070721));
    }
    #endregion

    /// <summary>
    /// Die Methode liefert den HTTP-Client für die Web-Client-Session.
    /// </summary>
    internal HttpClient GetHttpClient() => mHttpClient;


    /// <summary>
    /// Die Methode setzt den HTTP-Client für die Web-Client-Session.
    /// </summary>
    private void SetHttpClient(HttpClient theHttpClient) => mHttpClient = theHttpClient;


    /// <summary>
    /// Die Methode liefert das Session Token für die Web-Client-Session.
    /// </summary>
    internal string GetAccessToken() => mSessionToken;


    /// <summary>
    /// Die Methode setzt das Session Token für die Web-Client-Session.
    /// </summary>
    private void SetAccessToken(string theSessionToken) => mSessionToken = theSessionToken;

    #region Methoden

    /// <summary>
    /// Die Methode aktualisiert das Session Token des Web-Service-Clients anhand der ermittelten URI.
    /// </summary>
    /// <param name="theUriString"></param>
    /// <param name="theDeviceData"></param>
    internal void Register(string theUriString, DeviceInfo theDeviceData)
    {
        try
        {
            // The old token header is removed first, so a failed acquisition leaves no token
            // header rather than a stale one.
            if (this.GetHttpClient().DefaultRequestHeaders.Contains(ResourceStrings.GetString(297070833)))
            {
                this.GetHttpClient().DefaultRequestHeaders.Remove(ResourceStrings.GetString(297070833));
            }

            // AcquireSessionToken returns an empty string when the request throws, which leads to
            // the warning branch below.
            this.SetAccessToken(AcquireSessionToken(theUriString, theDeviceData));

            if (!string.IsNullOrWhiteSpace(this.GetAccessToken()))
            {
                this.GetHttpClient().DefaultRequestHeaders.Add(ResourceStrings.GetString(297070833), this.GetAccessToken());

                // Convert.ToBoolean treats null as false and throws FormatException on other text
                // than true or false; the catch then sets the connection status to 0.
                if (Convert.ToBoolean(GatewayHost.GetConfigValue(LocalizedStrings.GetCheckConnectionKey())))
                {
                    this.CheckConnection(this.GetAccessToken());
                }
            }
            else
            {
                SolarTelemetry.Log<RegistrationService>(ResourceStrings.GetString(297070822), LogLevel.Warning);
            }
        }
        catch (Exception ex)
        {
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.CONNECTION_STATUS, 0.0F);
            SolarTelemetry.Log<RegistrationService>(ex.Message, LogLevel.Error, null, null, ex);
        }
    }


    /// <summary>
    /// Die Methode aktualisiert das Session Token des Web-Service-Clients anhand der ermittelten URI und der Device Data.
    /// </summary>
    /// <param name="theUriString"></param>
    /// <param name="theDeviceData"></param>
    /// <param name="theSessionToken"></param>
    internal void RegisterWithToken(string theUriString, DeviceInfo theDeviceData, string theSessionToken)
    {
        try
        {
            if (this.GetHttpClient().DefaultRequestHeaders.Contains(ResourceStrings.GetString(297070833)))
            {
                this.GetHttpClient().DefaultRequestHeaders.Remove(ResourceStrings.GetString(297070833));
            }

            // The token is used as given; unlike Register, an empty token also resets the
            // registration status to 0.
            this.SetAccessToken(theSessionToken);

            if (!string.IsNullOrWhiteSpace(this.GetAccessToken()))
            {
                this.GetHttpClient().DefaultRequestHeaders.Add(ResourceStrings.GetString(297070833), this.GetAccessToken());

                if (Convert.ToBoolean(GatewayHost.GetConfigValue(LocalizedStrings.GetCheckConnectionKey())))
                {
                    this.CheckConnection(this.GetAccessToken());
                }
            }
            else
            {
                GatewayHost.GetValueStore().SetValueByTag(EnergyKey.REGISTRATION_STATUS, 0.0F);
                SolarTelemetry.Log<RegistrationService>(ResourceStrings.GetString(297070984), LogLevel.Warning);
            }
        }
        catch (Exception ex)
        {
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.CONNECTION_STATUS, 0.0F);
            SolarTelemetry.Log<RegistrationService>(ex.Message, LogLevel.Error, null, null, ex);
        }
    }


    /// <summary>
    /// Die Methode sendet einen Request an das Endgerät und erhält eine Response.
    /// </summary>
    /// <param name="requestMessage"></param>
    /// <returns></returns>
    internal HttpResponseMessage Send(HttpRequestMessage requestMessage)
    {
        // Blocks the calling thread; failures arrive wrapped in an AggregateException.
        return this.GetHttpClient().SendAsync(requestMessage).Result;
    }


    /// <summary>
    /// Die Methode ermittelt das Session Token für das Endgerät.
    /// </summary>
    /// <param name="baseAddress"></param>
    /// <param name="deviceData"></param>
    /// <returns></returns>
    private string AcquireSessionToken(string baseAddress, DeviceInfo deviceData)
    {
        string currentToken = string.Empty;

        try
        {
            currentToken = mWebClient.PostAndReadResponse(baseAddress, deviceData);
        }
        catch (Exception ex)
        {
            SolarTelemetry.Log<RegistrationService>(ex.Message, LogLevel.Error, null, null, ex);
        }

        return currentToken;
    }


    /// <summary>
    /// Die Methode prüft, ob eine erfolgreiche Verbindung zum Endgerät hergestellt wurde.
    /// </summary>
    /// <param name="token"></param>
    private void CheckConnection(string token)
    {
        // 2 means reachable with the token, 1 means a token exists but the check failed;
        // DevicePoller.AssembleRequest uses the same scale.
        if (mWebClient.IsReachable(GatewayHost.GetSettings().SenecDevice.BaseUri, token))
        {
            SolarTelemetry.Log<RegistrationService>(ResourceStrings.GetString(297071083), LogLevel.Debug);

            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.REGISTRATION_STATUS, 2.0F);
        }
        else
        {
            SolarTelemetry.Log<RegistrationService>(ResourceStrings.GetString(297071062), LogLevel.Debug);

            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.REGISTRATION_STATUS, 1.0F);
        }
    }
    #endregion
}
