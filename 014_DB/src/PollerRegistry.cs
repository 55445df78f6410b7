/*
 * Tracks DevicePoller instances by ServiceDescriptor name. AddPoller starts and stores a poller
 * only for a name not yet present, and CancelAll stops every stored poller without removing it, so
 * adding the same name later starts nothing.
 */
using System.Collections.Concurrent;

internal sealed class PollerRegistry
{
    private ConcurrentDictionary<string, DevicePoller> mPollingThreads;

    #region Konstruktoren

    internal PollerRegistry()
    {
        this.mPollingThreads = new ConcurrentDictionary<string, DevicePoller>();
    }
    #endregion

    internal void AddPoller(ServiceDescriptor theSearch)
    {
        if (!this.mPollingThreads.ContainsKey(theSearch.Name))
        {
            DevicePoller poller = new DevicePoller(theSearch);
            poller.Start();
            this.mPollingThreads.TryAdd(theSearch.Name, poller);
        }
    }


    internal void CancelAll()
    {
        foreach(DevicePoller poller in this.mPollingThreads.Values)
        {
            poller.Stop();
        }
    }
}
