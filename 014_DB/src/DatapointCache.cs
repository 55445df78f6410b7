using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Gateway.Models.DB;
using Microsoft.Extensions.Logging;

/// <summary>
/// In-memory store of the latest sensor values, keyed by GUID, with a tag-to-GUID map beside it.
/// </summary>
sealed class DatapointCache 
{
    #region Fields
    private Dictionary<EnergyKey, Guid> globalIdMap;
    private ConcurrentDictionary<Guid, Sensor> globalDatapointCollection;
    #endregion

    #region Properties
    private Dictionary<EnergyKey, Guid> GlobalIdMap{
        get { return globalIdMap; }
        set { globalIdMap = value; }
    }

    /// <summary>
    /// Creates the collection lazily. The null check and assignment are not atomic, so two threads
    /// calling this at the same moment could each create one.
    /// </summary>
    internal ConcurrentDictionary<Guid, Sensor> GetEntries()
    {
        if(globalDatapointCollection == null)
        {
            globalDatapointCollection = new ConcurrentDictionary<Guid, Sensor>();
        }
        return globalDatapointCollection;
    }
    #endregion

    /// <summary>
    /// Update the referecnes that the Project is based on.
    /// </summary>
    /// <param name="dictionary">rereferenced Datapoints of Project</param>
    internal void LoadGuids(Dictionary<EnergyKey, Guid> dictionary)
    {
        // Replaces all cached entries, so values read earlier are lost on reload.
        GetEntries().Clear();
        // Keeps a reference to the caller's dictionary rather than a copy, so later changes to it
        // change the lookups.
        GlobalIdMap = dictionary;

        foreach (Guid guid in GlobalIdMap.Values)
        {
            GetEntries().TryAdd(guid, new Sensor() { ID = guid });
            // Always true, because the GUID comes from this same dictionary.
            if (dictionary.ContainsValue(guid))
            {
                try 
                {
                    // If several tags map to the same GUID, the entry gets only the first tag
                    // found.
                    GetEntry(guid).Tag = GlobalIdMap.Where(x => x.Value == guid).First().Key;
                }
                catch (ArgumentNullException ex) 
                {
                    $"{ex.Message}".Log<GatewayHost>(LogLevel.Warning);
                }
                catch (InvalidOperationException ex) 
                {
                    $"{ex.Message}".Log<GatewayHost>(LogLevel.Warning);
                }
            }
        }
    }

    /// <summary>
    /// Get refernce to local Datapoint by DatapointID
    /// </summary>
    /// <param name="tag">DatapointID</param>
    /// <returns>Local Datapoint instance based on dictionary reference</returns>
    internal Sensor GetEntryByTag(EnergyKey tag)
    {
        Guid id = GetGuidForTag(tag);
        return GetEntry(id);
    }

    /// <summary>
    /// Get refernce to local Datapoint by GUID
    /// </summary>
    /// <param name="id">GUID of datapoint</param>
    /// <returns>Local Datapoint instance based on dictionary reference</returns>
    internal Sensor GetEntry(Guid id)
    {
        Sensor datapoint = null;
        if (GetEntries().ContainsKey(id)) 
        {
            datapoint = GetEntries()[id];
        }
        else
        {
            string.Format("NOT FOUND: Datapoint with tag: {0} in collection -> is not contained.", id).Log<DatapointCache>(LogLevel.Debug);
        }
        return datapoint;
    }

    /// <summary>
    /// Update the value of dictionary reference
    /// </summary>
    /// <param name="id">GUID of datapoint</param>
    /// <param name="value">float value of datapoint</param>
    internal void SetValue(Guid id, float value)
    {
        if (GetEntries().ContainsKey(id)) 
        {
            GetEntries()[id].Value = value;
        }
    }

    /// <summary>
    /// Update the value of dictionary based on DatapointID
    /// </summary>
    /// <param name="tag">DatapointID</param>
    /// <param name="value">new value of DatapointID</param>
    internal void SetValueByTag(EnergyKey tag, float value)
    {
        Sensor datapoint = GetEntryByTag(tag);
        if (datapoint != null) 
        {
            datapoint.Value = value;
        }
    }

    /// <summary>
    /// Search the mapped GUID for datapointID datapoints
    /// </summary>
    /// <param name="tag">DatapointID of want GUID</param>
    /// <returns>GUID of given DatapointID</returns>
    internal Guid GetGuidForTag(EnergyKey tag)
    {
        // An unknown tag yields Guid.Empty, and GetEntry then returns null unless an entry is
        // cached under Guid.Empty.
        Guid guid = Guid.Empty;
        // Throws if LoadGuids has not been called yet, since the map is still null.
        if (GlobalIdMap.ContainsKey(tag)) 
        {
            guid = GlobalIdMap[tag];
        }
        else 
        {
            ("NOT FOUND with Datapoint: " + tag.ToString()).Log<DatapointCache>(LogLevel.Debug);
        }
        return guid;
    }

    /// <summary>
    /// Returns the datapointID of given GUID
    /// </summary>
    /// <param name="guid">Identifier</param>
    /// <returns>DatapointID number of Guid</returns>
    internal EnergyKey GetTagForGuid(Guid guid)
    {
        // Throws KeyNotFoundException for a GUID that is not cached.
        return GetEntries()[guid].Tag;
    }

    /// <summary>
    /// The datapoint has no project reference and its Timestamp is now, so the caller must set the
    /// project before saving.
    /// </summary>
    internal Datapoint ToDatapoint(Sensor datapoint, SampleKind valueType)
    {
        return new Datapoint()
        {
            Tag = datapoint.Tag,
            ValueType = valueType,
            Value = datapoint.Value.ToString(),
            Timestamp = System.DateTime.UtcNow
        };
    }
}
