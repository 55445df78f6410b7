using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

/// <summary>
/// Klasse für das Einlesen der Xml-Konfigurationsdaten für den Erzeugerbetrieb.
/// </summary>
internal class XmlConfigReader
{
    /// <summary>
    /// Backing-Field für reading.
    /// </summary>

    protected GatewayConfiguration config;

    #region Konstruktoren

    /// <summary>
    /// Standard-Konstruktor.
    /// </summary>
    internal XmlConfigReader()
    {
        // Read fills and returns this one instance, so repeated calls on the same reader return
        // the same object with its fields overwritten.
        config = new GatewayConfiguration();
    }
    #endregion

    #region Methoden

    /// <summary>
    /// Die Methode sortiert aus der angegebenen decodierten XMLReading-Instanz die benötigten ConfigElement-Felder heraus.
    /// </summary>
    public virtual GatewayConfiguration Read(XDocument document)
    {
        // Every element and attribute read here is required; a missing one throws
        // NullReferenceException, which ConfigurationLoader.Read turns into a null result.
        XElement root = document.Root;
        XElement senecConfig = root.Element(ResourceStrings.GetString(297069639));
        XElement dataPointGUIDsElement = senecConfig.Element(ResourceStrings.GetString(297069716));
        XElement configElement = senecConfig.Element(ResourceStrings.GetString(297069750));

        // The project reference is read from the root, not from the inner configuration element.
        this.config.Project = this.ReadProducerReference(root.Element(ResourceStrings.GetString(297069722)));
        this.config.DataPointGUIDs = this.ReadDataPoints(dataPointGUIDsElement);
        this.config.Device = this.ReadDeviceAdress(senecConfig.Element(ResourceStrings.GetString(297069816)));
        this.config.CostPerKWH = this.ReadCostPerKWh(configElement.Element(ResourceStrings.GetString(297069803)));
        this.config.CO2PerKWH = this.ReadCo2PerKWh(configElement.Element(ResourceStrings.GetString(297069784)));
        // Both calls read the same child element.
        this.config.SenecDevice = this.ReadSenecDevice(senecConfig.Element(ResourceStrings.GetString(297069774)));
        this.config.DeviceInfo = this.ReadDeviceInfo(senecConfig.Element(ResourceStrings.GetString(297069774)));
        return this.config;
    }


    /// <summary>
    /// Die Methode liest die Zuordnung der Datenkanalreferenz aus der XML-Datei aus.
    /// </summary>
    /// <param name="producerConfig"></param>
    /// <returns></returns>
    protected virtual PluginManifest ReadProducerReference(XElement producerConfig)
    {
        return new PluginManifest()
        {
            Name = producerConfig.Attribute(ResourceStrings.GetString(297069884)).Value,
            Author = producerConfig.Attribute(ResourceStrings.GetString(297069865)).Value,
            Description = producerConfig.Attribute(ResourceStrings.GetString(297069860)).Value,
            GID = new Guid(producerConfig.Attribute(ResourceStrings.GetString(297069834)).Value)
        };
    }


    /// <summary>
    /// Die Methode liest die DatenpunkteKeys und die zugehörige GUIDs aus der XML-Datei aus.
    /// </summary>
    /// <param name="dataPointGUIDs"></param>
    /// <returns></returns>
    protected virtual Dictionary<EnergyKey, Guid> ReadDataPoints(XElement dataPointGUIDs)
    {
        Dictionary<EnergyKey, Guid> dataPoint = new Dictionary<EnergyKey, Guid>();
        foreach (XElement dataPointGUID in dataPointGUIDs.Elements())
        {
            string dataKeyString = dataPointGUID.Name.LocalName;
            // Element names must match an EnergyKey member exactly, case included; an unknown name
            // throws ArgumentException.
            EnergyKey dataPointKey = (EnergyKey)Enum.Parse(typeof(EnergyKey), dataKeyString);

            string valueString = dataPointGUID.Attribute(ResourceStrings.GetString(297069834)).Value;
            // A malformed GUID throws FormatException.
            Guid valueGUID = new Guid(valueString);

            // A repeated element name throws ArgumentException from Add.
            dataPoint.Add(dataPointKey, valueGUID);
        }
        return dataPoint;
    }


    /// <summary>
    /// Die Methode liest die Geräteadresse aus dem Datenkanalelement ein.
    /// </summary>
    /// <param name="deviceConfig"></param>
    /// <returns></returns>
    protected virtual ServerAddress ReadDeviceAdress(XElement deviceConfig)
    {
        return new ServerAddress()
        {
            IPAdress = deviceConfig.Attribute(ResourceStrings.GetString(297069824)).Value,
            Port = deviceConfig.Attribute(ResourceStrings.GetString(297069936)).Value
        };
    }


    /// <summary>
    /// Die Methode liest die Kosten des Energiebezugs in Cent / kWh aus dem Datenkanalelement aus.
    /// </summary>
    /// <param name="priceConfig"></param>
    /// <returns></returns>
    protected virtual float ReadCostPerKWh(XElement priceConfig)
    {
        // With invariant culture the decimal separator must be a point, e.g. "0.32". Cost and CO2
        // read the same attribute name from different elements.
        return float.Parse(priceConfig.Attribute(ResourceStrings.GetString(297069933)).Value, CultureInfo.InvariantCulture);
    }


    /// <summary>
    /// Die Methode liest die Gewichtskosten der CO2-Emission in g/kWh aus dem Datenkanalelement aus.
    /// </summary>
    /// <param name="co2Config"></param>
    /// <returns></returns>
    protected virtual float ReadCo2PerKWh(XElement co2Config)
    {
        return float.Parse(co2Config.Attribute(ResourceStrings.GetString(297069933)).Value, CultureInfo.InvariantCulture);
    }


    /// <summary>
    /// Die Methode liest die Geräteinformationen aus dem Datenkanalelement aus.
    /// </summary>
    /// <param name="senecDeviceConfig"></param>
    /// <returns></returns>
    protected virtual ConnectionConfig ReadSenecDevice(XElement senecDeviceConfig)
    {
        return new ConnectionConfig()
        {
            IPAdress = senecDeviceConfig.Attribute(ResourceStrings.GetString(297069824)).Value,
            Port = senecDeviceConfig.Attribute(ResourceStrings.GetString(297069936)).Value,
            PollInterval = Int32.Parse(senecDeviceConfig.Attribute(ResourceStrings.GetString(297069913)).Value),
            AccessData = senecDeviceConfig.Attribute(ResourceStrings.GetString(297069902)).Value
        };
    }


    /// <summary>
    /// Die Methode liefert den Hersteller sowie die Geräteinformationen.
    /// </summary>
    /// <param name="senecDeviceConfig"></param>
    /// <returns></returns>
    protected virtual DeviceInfo ReadDeviceInfo(XElement senecDeviceConfig)
    {
        // The element is not read; name and manufacturer always come from fixed resource strings.
        return new DeviceInfo()
        {
            DeviceName = ResourceStrings.GetString(297070013),
            ManufacturerName = ResourceStrings.GetString(297069985)
        };
    }
    #endregion
}
