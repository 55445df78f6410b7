/*
 * Reads a gateway configuration from an XML file. It picks a reader from a table keyed by the
 * value of a root attribute and lets that reader map the document. Read turns every failure into a
 * logged null result. The base XmlConfigReader fills and returns the one GatewayConfiguration
 * created in its constructor, so repeated reads through it return the same instance.
 */
using System;
using System.Xml;
using Microsoft.Extensions.Logging;

/// <summary>
/// Klasse für das Erzeuger-Lesemodel.
/// </summary>
internal sealed class ConfigurationLoader
{
    /// <summary>
    /// Backing-Field für den Namen des Konfigurationsprofils.
    /// </summary>

    internal string profileName = ResourceStrings.GetString(297069959);

    /// <summary>
    /// Backing-Field für Serializer.
    /// </summary>

    private System.Collections.Generic.IDictionary<string, XmlConfigReader> mSerializers = new System.Collections.Generic.Dictionary<string, XmlConfigReader>();
    
    #region Konstruktoren

    /// <summary>
    /// Standard-Konstruktor.
    /// </summary>
    internal ConfigurationLoader()
    {
        // The key used as profileName's default and as Read's fallback maps to a plain
        // XmlConfigReader, so files without the root attribute use it; a DocumentReader is
        // registered under a second key.
        XmlConfigReader pribetorSerializer = new XmlConfigReader();
        this.mSerializers[ResourceStrings.GetString(297069959)] = pribetorSerializer;
        this.mSerializers[ResourceStrings.GetString(297070079)] = new DocumentReader();
    }
    #endregion

    #region Methoden

    /// <summary>
    /// Die Methode liest die Konfiguration aus der XML-Datei im übergebenen Pfad; bei einem Fehler wird null geliefert.
    /// </summary>
    public GatewayConfiguration Read(string path)
    {
        GatewayConfiguration reading;
        try
        {
            // FileShare.ReadWrite allows opening a file that another process holds open for
            // writing; the stream can be closed right after Load because the whole document is
            // then in memory.
            System.IO.FileStream f = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            System.Xml.Linq.XDocument xDocument = System.Xml.Linq.XDocument.Load(System.Xml.XmlReader.Create(f));
            f.Close();

            
            // find serializer for correct namespace
            System.Xml.Linq.XAttribute xmlns = xDocument.Root.Attribute(ResourceStrings.GetString(297070071));
            // profileName changes only when the attribute exists, and it takes that value even
            // when no reader matches it afterwards.
            string senecName = ResourceStrings.GetString(297069959);
            if (xmlns != null)
            {
                senecName = xmlns.Value;
                this.profileName = senecName;
            }
            else
            {
                SolarTelemetry.Log<ConfigurationLoader>(ResourceStrings.GetString(297070049), LogLevel.Information);
            }
            XmlConfigReader serializer;
            if (this.mSerializers.TryGetValue(senecName, out serializer))
            {
                SolarTelemetry.Log<ConfigurationLoader>(ResourceStrings.GetString(297069221) + senecName + ResourceStrings.GetString(297069189), LogLevel.Debug);
                var localConfig = serializer.Read(xDocument);
                SolarTelemetry.Log<ConfigurationLoader>(ResourceStrings.GetString(297069292), LogLevel.Debug);
                reading = localConfig;
            }
            else
            {
                SolarTelemetry.Log<ConfigurationLoader>(ResourceStrings.GetString(297069251), LogLevel.Critical);
                reading = null;
            }
        }
        catch (System.IO.FileNotFoundException fileNotFoundEx)
        {
            // All three handlers log at Critical and return null, so callers must check for null;
            // errors raised inside a reader's mapping, such as a missing element, land in the
            // general handler.
            SolarTelemetry.Log<ConfigurationLoader>(fileNotFoundEx.Message, LogLevel.Critical);
            reading = null;
        }
        catch (XmlException xmlParseEx)
        {
            SolarTelemetry.Log<ConfigurationLoader>(xmlParseEx.Message, LogLevel.Critical);
            reading = null;
        }
        catch (Exception loadEx)
        {
            SolarTelemetry.Log<ConfigurationLoader>(loadEx.Message, LogLevel.Critical);
            reading = null;
        }
        return reading;
    }
    #endregion
}
