/*
 * Sends device data as JSON to a remote register endpoint and checks a registration status
 * endpoint, blocking on each HttpClient call until it completes. PostAndReadResponse also writes
 * the outcome into the shared value store as REGISTRATION_STATUS, 1 on success and 0 otherwise, so
 * any code reading that tag sees the last attempt.
 */
using System.Net.Http;
using System.Text;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

internal sealed class ApiClient
{
    private HttpClient _client;
    internal ApiClient(HttpClient client)
    {
        this._client = client;
    }

    internal string PostAndReadResponse(string uri, DeviceInfo sendData)
    {
        string retString = string.Empty;
        System.Net.Http.HttpResponseMessage response = null;
        string requestUri = uri + "/api/v1/accessor/register";
        HttpRequestMessage message = new HttpRequestMessage(EnergyHelpers.ParseHttpMethod(ResourceStrings.GetString(297074564)), requestUri);

        string onlySendData = JsonConvert.SerializeObject(sendData);

        message.Content = new StringContent(onlySendData, Encoding.UTF8, "application/json");

        SolarTelemetry.Log<ApiClient>(onlySendData, LogLevel.Debug, null, null, null, null);

        // .Result blocks the calling thread until the response arrives.
        response = _client.SendAsync(message).Result;

        if (response.IsSuccessStatusCode)
        {
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.REGISTRATION_STATUS, 1.0f);

            // The body is read only on a success status; all occurrences of the resource string
            // and every backslash are then removed from it.
            retString = response.Content.ReadAsStringAsync().Result;
            retString = retString.Replace(ResourceStrings.GetString(297072494), string.Empty);//dirty
            retString = retString.Replace("\\", string.Empty);//dirty
        }
        else
        {
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.REGISTRATION_STATUS, 0.0f);
        }

        // An empty string comes back on any status outside 200–299.
        return retString;
    }

    internal bool IsReachable(string uri, string token)
    {
        string requestUri = uri + "/api/v1/accessor/register" + "/status" + "/" + token;

        var requestMessage = new HttpRequestMessage(EnergyHelpers.ParseHttpMethod(ResourceStrings.GetString(297074564)), requestUri);

        var response = _client.SendAsync(requestMessage).Result;

        // Only 200 counts as reachable; any other status, including other success codes such as
        // 204, returns false.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            return true;
        }
        return false;
    }

}
