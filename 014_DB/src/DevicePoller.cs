/*
 * Polls the HTTP endpoints of one ServiceDescriptor on a background task and turns each JSON
 * response into sensor updates in the gateway value store. Start launches a loop that wakes about
 * every 100 ms; Poll requests each endpoint whose PollTime has elapsed, HandleData parses the body
 * and passes each response model to DistributeValue, and one configured path also feeds
 * UpdateSaving. Each endpoint's LastPoll is updated only after its data is handled, so every step
 * measures the interval since the previous poll, and DateTime.MinValue marks a first poll, on
 * which nothing accumulates. Stop cancels the loop.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

/// <summary>
/// Klasse für die Pollingthreads zum Erzeugen der Responses.
/// </summary>
internal sealed class DevicePoller
{
    private ServiceDescriptor mSearchModel;
    private CancellationTokenSource mCancellationTokenSource;

    /// <summary>
    /// NumberFormatInfo für das Parsen von Fließkommazahlen.
    /// </summary>
    private System.Globalization.NumberFormatInfo mNumberFormatInfo;

    #region Konstruktoren

    /// <summary>
    /// Standard-Konstruktor.
    /// </summary>
    /// <param name="theSearch"></param>
    internal DevicePoller(ServiceDescriptor theSearch)
    {
        this.mSearchModel = theSearch;
        this.mCancellationTokenSource = new CancellationTokenSource();
        this.mNumberFormatInfo = new System.Globalization.NumberFormatInfo();
        this.mNumberFormatInfo.NumberDecimalSeparator = ResourceStrings.GetString(297070124);
    }
    #endregion

    internal void Start()
    {
        Task.Run(new Func<Task>(RunAsync));
    }


    internal void Stop()
    {
        // The token is checked only at the top of each loop pass, and Task.Delay does not receive
        // it, so the loop ends after the current Poll and delay finish. Nothing recreates the
        // source, so a later Start exits at once.
        this.mCancellationTokenSource.Cancel();
    }
    #region Methoden

    /// <summary>
    /// Die Methode erzeugt die Run-Methode für den Task.
    /// </summary>
    /// <param name="cancelToken"></param>
    /// <returns></returns>
    private async Task AssembleRunMethod(CancellationToken cancelToken)
    {
        while (!cancelToken.IsCancellationRequested)
        {
            // Poll decides per endpoint whether it is due; the 100 ms delay only bounds how late a
            // due endpoint is served, e.g. PollTime 1000 gives requests roughly every 1000 to 1100
            // ms plus request time.
            Poll();
            await Task.Delay(100);
        }
    }


    /// <summary>
    /// Die Methode pollt entsprechend der PollTime der Search und aktualisiert die Daten.
    /// </summary>
    private void Poll()
    {
        try
        {
            for (int i = 0; i < this.mSearchModel.Objects.Length; i++)
            {
                // Example: with PollTime 5000, an endpoint last polled 4999 ms ago is skipped and
                // one polled 5000 ms ago is requested; a LastPoll still at DateTime.MinValue gives
                // a huge elapsed time, so that endpoint is due at once.
                if ((DateTime.UtcNow - this.mSearchModel.Objects[i].LastPoll).TotalMilliseconds >= this.mSearchModel.PollTime)
                {
                    HttpResponseMessage response = AssembleRequest(this.mSearchModel.Objects[i]);
                    HandleData(response, this.mSearchModel.Objects[i]);

                    // This is set after HandleData so the update steps still see the previous poll
                    // time. If sending or handling throws, it is skipped and the endpoint is
                    // retried on the next pass, and the remaining endpoints of this pass are
                    // skipped as well.
                    this.mSearchModel.Objects[i].LastPoll = DateTime.UtcNow;
                }
            }
        }
        catch (ArgumentNullException ex)
        {
            SolarTelemetry.Log<DevicePoller>(ResourceStrings.GetString(297070116), LogLevel.Error, null, null, ex);
        }
        catch (Exception ex)
        {
            // Any other failure, such as a send exception or a body that is not JSON, sets the
            // connection status to 0; an ArgumentNullException is only logged and leaves the
            // status unchanged.
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.CONNECTION_STATUS, 0.0F);
            SolarTelemetry.Log<DevicePoller>(ex.Message, LogLevel.Error, null, null, ex);
        }
    }


    /// <summary>
    /// Die Methode handhabt die erzeugten Daten des Request.
    /// </summary>
    /// <param name="responseMessage"></param>
    /// <param name="theParent"></param>
    private void HandleData(HttpResponseMessage responseMessage, ServiceEndpoint theParent)
    {
        if (responseMessage.IsSuccessStatusCode)
        {
            string content = responseMessage.Content.ReadAsStringAsync().Result;

            JToken jsonContent = JToken.Parse(content);

            foreach(ResponseModel curModel in theParent.ResponseModels)
            {
                DistributeValue(curModel, jsonContent, theParent);
            }

            // This runs after all models are distributed and before Poll updates LastPoll, so the
            // savings use the same interval as the sensors.
            if(theParent.Path == ResourceStrings.GetString(297070313))
            {
                this.UpdateSaving(jsonContent, theParent);
            }
        }
        else
        {
            // A non-success response only logs a warning with the status code, HTTP method and
            // request URI; no sensor changes.
            SolarTelemetry.Log<DevicePoller>(ResourceStrings.GetString(297070308) + responseMessage.StatusCode, LogLevel.Warning, null, JObject.Parse(ResourceStrings.GetString(297070273) + theParent.HttpMethod + ResourceStrings.GetString(297070389) + responseMessage.RequestMessage.RequestUri.ToString() + ResourceStrings.GetString(297070374)));
        }
    }


    /// <summary>
    /// Die Methode verteilt die empfangenen Daten.
    /// </summary>
    /// <param name="curModel"></param>
    /// <param name="jsonContent"></param>
    /// <param name="theParent"></param>
    private void DistributeValue(ResponseModel curModel, JToken jsonContent, ServiceEndpoint theParent)
    {
        float updatedValue = 0.0F;

        // Each lookup resolves a datapoint GUID from the endpoint path, the model key and a fixed
        // suffix; sensors returned as null are skipped below, so one model can feed any subset of
        // these nine sensors.
        Sensor curKeyValue = GatewayHost.GetValueStore().GetEntry(EnergyHelpers.ResolveDatapointGuid(theParent.Path, curModel.Key, ResourceStrings.GetString(297070457)));
        Sensor batteryPowerFlowOut = GatewayHost.GetValueStore().GetEntry(EnergyHelpers.ResolveDatapointGuid(theParent.Path, curModel.Key, ResourceStrings.GetString(297070442)));
        Sensor batteryPowerFlowIn = GatewayHost.GetValueStore().GetEntry(EnergyHelpers.ResolveDatapointGuid(theParent.Path, curModel.Key, ResourceStrings.GetString(297070418)));
        Sensor powerToGrid = GatewayHost.GetValueStore().GetEntry(EnergyHelpers.ResolveDatapointGuid(theParent.Path, curModel.Key, ResourceStrings.GetString(297070522)));
        Sensor powerToHouse = GatewayHost.GetValueStore().GetEntry(EnergyHelpers.ResolveDatapointGuid(theParent.Path, curModel.Key, ResourceStrings.GetString(297070504)));
        Sensor powerToCharge = GatewayHost.GetValueStore().GetEntry(EnergyHelpers.ResolveDatapointGuid(theParent.Path, curModel.Key, ResourceStrings.GetString(297070485)));
        Sensor selfConsumption = GatewayHost.GetValueStore().GetEntry(EnergyHelpers.ResolveDatapointGuid(theParent.Path, curModel.Key, ResourceStrings.GetString(297070578)));
        Sensor selfConsumptionFromProduction = GatewayHost.GetValueStore().GetEntry(EnergyHelpers.ResolveDatapointGuid(theParent.Path, curModel.Key, ResourceStrings.GetString(297070561)));
        Sensor selfConsumptionFromBattery = GatewayHost.GetValueStore().GetEntry(EnergyHelpers.ResolveDatapointGuid(theParent.Path, curModel.Key, ResourceStrings.GetString(297070543)));

        updatedValue = this.GetUpdatedValue(curModel, jsonContent, theParent);
        
        // There is no previous time to measure an interval from on the first poll, so nothing
        // accumulates then; the overwriting updates after this block still run.
        if(theParent.LastPoll != DateTime.MinValue)
        {
            if (curKeyValue != null)
            {
                curKeyValue.Value = curKeyValue.Value + updatedValue;
            }
            // The sign splits the value: positive readings go to the flow-out and from-production
            // totals, negative ones are added to the flow-in and from-battery totals, and exactly
            // 0 goes to neither; the key total and selfConsumption take every value.
            if (batteryPowerFlowOut != null && updatedValue > 0.0F)
            {
                batteryPowerFlowOut.Value = batteryPowerFlowOut.Value + updatedValue;
            }
            if (batteryPowerFlowIn != null && updatedValue < 0.0F)
            {
                batteryPowerFlowIn.Value = batteryPowerFlowIn.Value + updatedValue;
            }
            if (selfConsumption != null)
            {
                selfConsumption.Value = selfConsumption.Value + updatedValue;
            }
            if (selfConsumptionFromProduction != null && updatedValue > 0.0F)
            {
                selfConsumptionFromProduction.Value = selfConsumptionFromProduction.Value + updatedValue;
            }
            if (selfConsumptionFromBattery != null && updatedValue < 0.0F)
            {
                selfConsumptionFromBattery.Value = selfConsumptionFromBattery.Value + updatedValue;
            }
        }

        // These three sensors are overwritten with the current scaled raw JSON reading, not
        // accumulated, and the time-integrated value is not used for them.
        if (powerToGrid != null)
        {
            this.UpdateRaw(powerToGrid.ID, curModel, jsonContent, theParent);
        }
        if (powerToHouse != null)
        {
            this.UpdatePowerToHouse(powerToHouse.ID, curModel, jsonContent, theParent);
        }
        if (powerToCharge != null)
        {
            this.UpdatePowerToCharge(powerToCharge.ID, curModel, jsonContent, theParent);
        }
    }


    private float GetUpdatedValue(JToken jsonContent, string curModelKey)
    {
        float updatedValue = 0.0F;
        try
        {
            // The property is parsed as a string with the invariant culture, so "1.5" gives 1.5
            // under any locale; a missing key or unparsable text is logged and yields 0, which
            // adds nothing to the accumulating sensors.
            updatedValue = float.Parse(jsonContent[curModelKey].Value<string>(), NumberStyles.Any, CultureInfo.InvariantCulture);
        }
        catch (Exception ex)
        {
            SolarTelemetry.Log<DevicePoller>(ResourceStrings.GetString(297069621) + curModelKey, LogLevel.Error, null, null, ex);
        }

        return updatedValue;
    }


    private float GetUpdatedValue(ResponseModel curModel, JToken jsonContent, ServiceEndpoint theParent)
    {
        float updatedValue = this.GetUpdatedValue(jsonContent, curModel.Key);

        // Keys flagged by IsNotKilowattHours are converted to energy over the interval since the
        // last poll; other keys, and any value on a first poll, are returned as read.
        if (EnergyHelpers.IsNotKilowattHours(curModel.Key) && theParent.LastPoll != DateTime.MinValue)
        {
            updatedValue = this.GetUpdatedValue(updatedValue, theParent.LastPoll);
        }
        return updatedValue;
    }


    private float GetUpdatedValue(float updatedValue, DateTime lastPollingTime)
    {
        // The interval is measured when this runs, after the HTTP round trip, so it includes the
        // request time; e.g. a poll 5 s ago passes 5.0 with factor 1.0 to ComputeEnergy, and that
        // result is divided by 1000.
        float timeSpanSinceLastPoll = (float)(DateTime.UtcNow - lastPollingTime).TotalSeconds;

        updatedValue = EnergyHelpers.ComputeEnergy(updatedValue, timeSpanSinceLastPoll, 1.0F) / 1000.0F;

        return updatedValue;
    }


    private void UpdateRaw(Guid keyValueGUID, ResponseModel theModel, JToken jsonContent, ServiceEndpoint theParent)
    {
        // Only models whose ValueType equals this configured string write the sensor; this check
        // recurs in the two methods below.
        if (theModel.ValueType == ResourceStrings.GetString(297069659))
        {
            float updatedValue = this.GetUpdatedValue(jsonContent, theModel.Key);

            updatedValue = EnergyHelpers.ScaleByUnit(updatedValue, theModel.Key);

            GatewayHost.GetValueStore().SetValue(keyValueGUID, updatedValue);
        }
    }


    private void UpdatePowerToHouse(Guid keyValueGUID, ResponseModel theModel, JToken jsonContent, ServiceEndpoint theParent)
    {
        if (theModel.ValueType == ResourceStrings.GetString(297069659))
        {
            float updatedValue = this.GetUpdatedValue(jsonContent, theModel.Key);

            // Only positive readings reach power to house, and UpdatePowerToCharge keeps only
            // negative ones: a reading of -300 stores 0 here and ScaleByUnit(-300) there, while 0
            // stores 0 in both.
            if (updatedValue > 0.0F)
            {
                updatedValue = EnergyHelpers.ScaleByUnit(updatedValue, theModel.Key);
            }
            else
            {
                updatedValue = 0.0F;
            }

            GatewayHost.GetValueStore().SetValue(keyValueGUID, updatedValue);
        }
    }


    private void UpdatePowerToCharge(Guid keyValueGUID, ResponseModel theModel, JToken jsonContent, ServiceEndpoint theParent)
    {
        if (theModel.ValueType == ResourceStrings.GetString(297069659))
        {
            float updatedValue = this.GetUpdatedValue(jsonContent, theModel.Key);

            if (updatedValue < 0.0F)
            {
                updatedValue = EnergyHelpers.ScaleByUnit(updatedValue, theModel.Key);
            }
            else
            {
                updatedValue = 0.0F;
            }

            GatewayHost.GetValueStore().SetValue(keyValueGUID, updatedValue);
        }
    }


    private void UpdateSaving(JToken jsonContent, ServiceEndpoint theParent)
    {
        if (theParent.LastPoll != DateTime.MinValue)
        {
            Sensor savingCost = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SAVING_COST);
            Sensor savingCO2 = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SAVING_CO2);
            Sensor costPerKWH = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.COST_PER_KWH);
            Sensor co2PerKWH = GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.CO2_PER_KWH);
            float updatedPVValue = this.GetUpdatedValue(jsonContent, ResourceStrings.GetString(297062367));
            float updatedBatValue = this.GetUpdatedValue(jsonContent, ResourceStrings.GetString(297069655));

            // A negative battery reading is treated the same as 0 before both values are converted
            // over the same interval.
            if (updatedBatValue < 0.0F)
            {
                updatedBatValue = 0.0F;
            }

            updatedPVValue = this.GetUpdatedValue(updatedPVValue, theParent.LastPoll);
            updatedBatValue = this.GetUpdatedValue(updatedBatValue, theParent.LastPoll);

            // The CO2 delta is also divided by 1000; both deltas are added to running totals that
            // only SavingsResetEventHandler sets back to 0 in the shown code.
            float savingCostDelta = EnergyHelpers.MultiplyDifference(updatedPVValue, updatedBatValue, costPerKWH.Value);
            float savingCO2Delta = EnergyHelpers.MultiplyDifference(updatedPVValue, updatedBatValue, co2PerKWH.Value) / 1000.0F;

            savingCost.Value = savingCost.Value + savingCostDelta;
            savingCO2.Value = savingCO2.Value + savingCO2Delta;
        }
    }


    private HttpResponseMessage AssembleRequest(ServiceEndpoint theObject)
    {
        HttpResponseMessage responseMsg = null;

        // The parts are joined with no separator, so the configured base URL, prefix and path must
        // carry their own slashes.
        string uriString = this.mSearchModel.BaseURL + this.mSearchModel.PathPrefix + theObject.Path;

        HttpRequestMessage requestMessage = new HttpRequestMessage(EnergyHelpers.ParseHttpMethod(theObject.HttpMethod), uriString);

        // The send is synchronous, so the polling task waits for the response; exceptions from
        // sending propagate to Poll.
        responseMsg = GatewayHost.GetCloudSync().Send(requestMessage);

        // Status codes map to registration (0 to 2) and connection (0 or 1) status, on the same
        // registration scale CheckConnection writes: OK and Accepted give 2 and 1, Unauthorized 0
        // and 1, 511 gives 1 and 1, NotFound and any other code 0 and 0. The response is returned
        // in every case, so HandleData can log failures.
        switch (responseMsg.StatusCode)
        {
            case HttpStatusCode.OK:
            case HttpStatusCode.Accepted:
                GatewayHost.GetValueStore().SetValueByTag(EnergyKey.REGISTRATION_STATUS, 2.0F);
                GatewayHost.GetValueStore().SetValueByTag(EnergyKey.CONNECTION_STATUS, 1.0F);
                break;
            case HttpStatusCode.Unauthorized:
                GatewayHost.GetValueStore().SetValueByTag(EnergyKey.REGISTRATION_STATUS, 0.0F);
                GatewayHost.GetValueStore().SetValueByTag(EnergyKey.CONNECTION_STATUS, 1.0F);
                break;
            case HttpStatusCode.NetworkAuthenticationRequired:
                GatewayHost.GetValueStore().SetValueByTag(EnergyKey.REGISTRATION_STATUS, 1.0F);
                GatewayHost.GetValueStore().SetValueByTag(EnergyKey.CONNECTION_STATUS, 1.0F);
                break;
            case HttpStatusCode.NotFound:
                GatewayHost.GetValueStore().SetValueByTag(EnergyKey.REGISTRATION_STATUS, 0.0F);
                GatewayHost.GetValueStore().SetValueByTag(EnergyKey.CONNECTION_STATUS, 0.0F);
                break;
            default:
                GatewayHost.GetValueStore().SetValueByTag(EnergyKey.REGISTRATION_STATUS, 0.0F);
                GatewayHost.GetValueStore().SetValueByTag(EnergyKey.CONNECTION_STATUS, 0.0F);
                break;
        }

        return responseMsg;
    }


    /// <summary>
    /// Die Methode startet die Polling-Schleife mit dem Abbruch-Token.
    /// </summary>
    /// <returns></returns>
    private async Task RunAsync()
    {
        // Adapts Task.Run's parameterless delegate to the loop, passing this poller's own token.
        await AssembleRunMethod(this.mCancellationTokenSource.Token);
    }
    #endregion
}
