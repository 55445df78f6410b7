using System;

/// <summary>
/// Klasse für das Erzeuger-Reading-Model.
/// </summary>
internal sealed class GatewayConfiguration
{
    /// <summary>
    /// Backing-Field für Project.
    /// </summary>

    private PluginManifest mProducer;

    /// <summary>
    /// Backing-Field für DataPointGUIDs.
    /// </summary>

    private System.Collections.Generic.Dictionary<EnergyKey, Guid> mDataPointGUIDs;

    /// <summary>
    /// Backing-Field für Device.
    /// </summary>

    private ServerAddress mDevice;

    /// <summary>
    /// Backing-Field für SenecDevice.
    /// </summary>

    private ConnectionConfig mSenecDevice;

    /// <summary>
    /// Backing-Field für CostPerKWH.
    /// </summary>
    private System.Nullable<float> mCostPerKWH;

    /// <summary>
    /// Backing-Field für CO2PerKWH.
    /// </summary>

    private System.Nullable<float> mCO2PerKWH;

    /// <summary>
    /// Backing-Field für DeviceInfo.
    /// </summary>
    private DeviceInfo mDeviceInfo;
    
    #region Konstruktoren

    /// <summary>
    /// Standard-Konstruktor.
    /// </summary>
    public GatewayConfiguration()
    {
    }
    #endregion

    #region Eigenschaften

    /// <summary>
    /// Die Eigenschaft liefert oder setzt eine Erzeuger-Referenz.
    /// </summary>
    public PluginManifest Project { get => mProducer; set => mProducer = value; }


    /// <summary>
    /// Die Eigenschaft liefert oder setzt eine Senec-DataPoint-ItemGUID.
    /// </summary>
    public System.Collections.Generic.Dictionary<EnergyKey, Guid> DataPointGUIDs { get => mDataPointGUIDs; set => mDataPointGUIDs = value; }


    /// <summary>
    /// Die Eigenschaft liefert oder setzt eine Senec-Device-Information.
    /// </summary>
    public ServerAddress Device { get => mDevice; set => mDevice = value; }


    /// <summary>
    /// Die Eigenschaft liefert oder setzt eine Senec-Config.
    /// </summary>
    public ConnectionConfig SenecDevice { get => mSenecDevice; set => mSenecDevice = value; }


    /// <summary>
    /// Die Eigenschaft liefert oder setzt die Energie-Kosten pro kWh.
    /// </summary>
    public System.Nullable<float> CostPerKWH { get => mCostPerKWH; set => mCostPerKWH = value; }


    /// <summary>
    /// Die Eigenschaft liefert oder setzt die CO2-Kosten pro kWh.
    /// </summary>
    public System.Nullable<float> CO2PerKWH { get => mCO2PerKWH; set => mCO2PerKWH = value; }


    /// <summary>
    /// Die Eigenschaft liefert oder setzt die Hardware-Geräteinformationen.
    /// </summary>
    public DeviceInfo DeviceInfo { get => mDeviceInfo; set => mDeviceInfo = value; }
    #endregion
}
