/*
 * Connects browser WebSocket clients to the gateway's value store. A newly connected socket is
 * registered under a fresh id and triggers sending the current values of a fixed key list.
 * Incoming text is deserialized into an EsfAEvent and passed to a handler type chosen by the key
 * behind its ValueGUID. Closed sockets are removed from the registry. Start runs the server plus a
 * background loop that dequeues OutgoingMessages and sends each one as a UTF-8 text frame to every
 * open socket. Stop halts the server, closes the registered sockets and cancels that loop.
 */
using EsfAEventLib;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

internal sealed class WebSocketGateway
{

    /// <summary>
    /// Websocket Server
    /// </summary>
    private WelviTec.Websocket.Server.WebSocketServer _webSocket;

    /// <summary>
    /// Websocket Client Collection
    /// </summary>
    private WebSocketRegistry _webSocketClientCollection;

    /// <summary>
    /// CancellationTokenSource for async Task in Method StartSendQueue
    /// </summary>
    private CancellationTokenSource _ctokenSource;

    /// <summary>
    /// Outgoing Messages as ConcurrentQueue is string
    /// </summary>
    private ConcurrentQueue<string> _outgoingMessages;

    /// <summary>
    /// Ingoing Esfa Event Messages as ConcurrentQueue is EsfAEvent
    /// </summary>
    private ConcurrentQueue<EsfAEvent> _ingoingEsfAEventMessages;


    /// <summary>
    /// constructor with port
    /// </summary>
    /// <param name="p_Port"> Port for the websocket</param>
    internal WebSocketGateway(UInt16 p_Port)
    {
        _webSocket = new WelviTec.Websocket.Server.WebSocketServer(p_Port);
        _webSocketClientCollection = new WebSocketRegistry();
        _webSocket.MessageReceived += WebSocket_OnMessage;
        _webSocket.SocketConnected += WebSocket_OnOpen;
        _webSocket.Closed += WebSocket_OnClosed;
        // Anything enqueued into OutgoingMessages is consumed by StartSendQueue.
        OutgoingMessages = new ConcurrentQueue<string>();
        IngoingEsfAEventMessages = new ConcurrentQueue<EsfAEvent>();
        SolarTelemetry.Log<WebSocketGateway>(string.Format("PrivateNetworkController set up on port:{0}", p_Port), LogLevel.Information);
    }

    /// <summary>
    /// OutGoingMessages
    /// </summary>
    public ConcurrentQueue<string> OutgoingMessages { get => _outgoingMessages; private set => _outgoingMessages = value; }

    /// <summary>
    /// IngoingEsfAEventMessages
    /// </summary>
    public ConcurrentQueue<EsfAEvent> IngoingEsfAEventMessages { get => _ingoingEsfAEventMessages; private set => _ingoingEsfAEventMessages = value; }


    /// <summary>
    /// On Open
    /// </summary>
    private void WebSocket_OnOpen(object sender, System.Net.WebSockets.WebSocket e)
    {
        SolarTelemetry.Log<WebSocketGateway>("Browser connected", LogLevel.Information);

        // The scan compares sockets by reference, so a socket already in the registry is not added
        // again and does not trigger initial values.
        bool found = false;
        foreach (var state in _webSocketClientCollection.GetSockets().Values)
        {
            if (state == e)
            {
                found = true;
                break;
            }
        }
        if (!found)
        {
            _webSocketClientCollection.TryAddSocket(e, Guid.NewGuid().ToString());
            SendInitialValues();
        }
    }

    /// <summary>
    /// starts the server and the send queue
    /// </summary>
    internal bool Start()
    {
        // Result blocks the caller until the server start completes.
        bool isstarted = _webSocket.start().Result;
        // A new token source is created on each Start before the loop task is queued, and
        // RunSendQueue reads its token when that task runs.
        _ctokenSource = new CancellationTokenSource();
        // The loop runs in the background, and Start returns without waiting for it.
        Task.Run(() => RunSendQueue());
        return isstarted;
    }
    /// <summary>
    /// cancel the Task
    /// </summary>
    internal void Stop()
    {
        _webSocket.stop();
        try
        {
            // The finally block cancels the send loop even if closing the sockets throws, and that
            // exception still reaches the caller of Stop.
            _webSocketClientCollection.CloseAllAsync(Constants.WEBSOCKETNAME).Wait();
        }
        finally
        {
            _ctokenSource.Cancel();
        }
    }

    /// <summary>
    /// when receive Event from browser
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void WebSocket_OnMessage(object sender, WelviTec.Websocket.Server.Events.MessageReceivedEventArgs e)
    {
        try
        {
            // A null result is ignored, and failures in deserializing or handling are logged here
            // instead of propagating out of the event handler.
            EsfAEvent result = EnergyHelpers.DeserializeEvent(e.Message);
            if (result != null)
                HandleEsfAEvent(result);
        }
        catch (Exception ex)
        {
            SolarTelemetry.Log<WebSocketGateway>("Error on handling message from browser: " + ex.Message, LogLevel.Error);
        }
    }

    /// <param name="esfAEvent"></param>
    private void HandleEsfAEvent(EsfAEvent esfAEvent)
    {
        // Events with an empty ValueGUID are dropped without logging.
        if (esfAEvent.ValueGUID != Guid.Empty)
        {
            SolarTelemetry.Log<WebSocketGateway>("Handle Parameter Value stored in esfAEvent.ValueGUID with Key Parameter.GUID in Dictionary", LogLevel.Debug);
            EnergyKey parameter = GatewayHost.GetValueStore().GetTagForGuid(esfAEvent.ValueGUID);
            // The key map links a key to a handler type, and a fresh handler instance is created
            // through its parameterless constructor for every event.
            if (KeyTypeMap.GetKeyTypeMap().ContainsKey(parameter))
            {
                (Activator.CreateInstance(KeyTypeMap.GetKeyTypeMap()[parameter]) as IEsfEventHandler).HandleEsfAEvent(esfAEvent);
            }
            else
                SolarTelemetry.Log<WebSocketGateway>("Parameter GUID arrived from Browser is not handled. ValueGUID:", LogLevel.Warning);
        }
    }

    /// <summary>
    /// on closed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void WebSocket_OnClosed(object sender, WelviTec.Websocket.Server.Events.ClosedEventArgs e)
    {
        SolarTelemetry.Log<WebSocketGateway>("Connection Closed: " + e.ClosedWebSocket.CloseStatusDescription, LogLevel.Information);
        // The registry id of the closed socket is looked up first and then used to remove it.
        await _webSocketClientCollection.RemoveSocketAsync(_webSocketClientCollection.FindId(e.ClosedWebSocket));
    }

    private void SendInitialValues()
    {
        // The values are sent in the order of this list.
        List<EnergyKey> initialParameters = new List<EnergyKey>
        {
            EnergyKey.HOUSECONSUMPTION_ACTUAL,
            EnergyKey.HOUSECONSUMPTION_DAY,
            EnergyKey.HOUSECONSUMPTION_SUM,
            EnergyKey.BATTERY_CHARGEIN_ACTUAL,
            EnergyKey.BATTERY_CHARGEIN_DAY,
            EnergyKey.BATTERY_CHARGEIN_SUM,
            EnergyKey.BATTERY_CHARGEOUT_ACTUAL,
            EnergyKey.BATTERY_CHARGEOUT_DAY,
            EnergyKey.BATTERY_CHARGEOUT_SUM,
            EnergyKey.GRID_FEEDIN_ACTUAL,
            EnergyKey.GRID_FEEDIN_DAY,
            EnergyKey.GRID_FEEDIN_SUM,
            EnergyKey.GRID_FEEDIN_SUM,
            EnergyKey.GRID_FEEDOUT_SUM,
            EnergyKey.GRID_FEEDOUT_DAY,
            EnergyKey.GRID_FEEDOUT_ACTUAL,
            EnergyKey.POWER_PRODUCTION_ACTUAL,
            EnergyKey.POWER_PRODUCTION_DAY,
            EnergyKey.POWER_PRODUCTION_SUM,
            EnergyKey.POWER_SURPLUS_ACTUAL,
            EnergyKey.BATTERY_VOLTAGE_ACTUAL,
            EnergyKey.BATTERY_CURRENT_ACTUAL,
            EnergyKey.BATTERY_LEVEL_ACTUAL,
            EnergyKey.SAVING_COST,
            EnergyKey.SAVING_CO2,
            EnergyKey.COST_PER_KWH,
            EnergyKey.CO2_PER_KWH,
            EnergyKey.SELF_SUFFICIENCY,
            EnergyKey.SELF_SUFFICIENCY_TOTAL,
            EnergyKey.SELF_SUFFICIENCY_QUALITY,
            EnergyKey.CONNECTION_STATUS,
            EnergyKey.REGISTRATION_STATUS,
        };
        foreach (var parameter in initialParameters)
        {
            // Each key is resolved to its value store entry and handed to the data collector.
            GatewayHost.GetDataCollector().SendParameterValueToBrowser(GatewayHost.GetValueStore().GetEntryByTag(parameter));
        }
    }

    private async Task RunSendQueue()
    {
        await StartSendQueue(_ctokenSource.Token);
    }

    private async Task StartSendQueue(CancellationToken cancellationToken)
    {
        string messageToSend;
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                messageToSend = null;

                // Only one message is taken per iteration, so with the 50 ms pause below the queue
                // drains at roughly 20 messages per second.
                if (_outgoingMessages.TryDequeue(out messageToSend))
                {
                    // Distribute Messages in Queue to all Wsockets 
                    foreach (var ws in _webSocketClientCollection.GetSockets().Values)
                    {
                        // Sockets that are not open are skipped for this message, and it is not
                        // retried for them later.
                        if (ws.State == System.Net.WebSockets.WebSocketState.Open)
                        {
                            // Sends are awaited one after another, so an exception on one socket
                            // skips the remaining sockets for this message, which is then lost.
                            await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(messageToSend)),
                                       System.Net.WebSockets.WebSocketMessageType.Text,
                                       true,
                                       cancellationToken);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The loop continues after logging, so one failed send does not stop later
                // messages.
                SolarTelemetry.Log<WebSocketGateway>(ex.Message, LogLevel.Error);
            }
            // The pause ignores the token, so cancellation is noticed at the next loop check, up
            // to about 50 ms later.
            await Task.Delay(50);

        }
    }
}
