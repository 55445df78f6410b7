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
            DevicePoller curThread = new DevicePoller(theSearch);
            curThread.Start();
            this.mPollingThreads.TryAdd(theSearch.Name, curThread);
        }
    }


    internal void CancelAll()
    {
        foreach(DevicePoller curThread in this.mPollingThreads.Values)
        {
            curThread.Stop();
        }
    }
}
