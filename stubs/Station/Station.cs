// Stand-in for the station runtime (a COM server that can't be had here) and its type libraries
// ESFCSTATIONLib, ESFCSTATIONOBJECTSLib, ESFCPROJECTOBJECTSLib and ESFCCLOCKOBJECTSLib: only the interfaces,
// the coclass and the members that 002 (AoStarter) and 011 (ESFCSTATIONLib) use, as managed classes.
// It is a local station whose projects ("domains") come from a small text file: the file named by the
// environment variable ESFC_STATION_PROJECTS, else station-projects.txt beside the program. One project a
// line, fields separated by '|':  id | name | folder | clock  (folder relative to the file's folder; "clock"
// marks a project that also offers the clock project interface). Empty lines and lines starting with '#'
// are skipped. Activating and deactivating a project keep its state in the station for the whole process
// and append a line "station activate|deactivate <id> <name>" to $STUBS_LOG (default /tmp/stubs-calls.log).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ESFCCLOCKOBJECTSLib;
using ESFCPROJECTOBJECTSLib;
using ESFCSTATIONOBJECTSLib;

namespace ESFCSTATIONLib
{
    /// <summary>User of the station: the entry point of the station runtime.</summary>
    public interface IEsfAUser
    {
        Guid EsfGetID();
        object EsfQueryService(ref Guid riid);
    }

    /// <summary>Events of the station user (no event is used by the callers).</summary>
    public interface _DIEsfCStationUserEvents
    {
    }

    /// <summary>Event interface of the station user (no event is used by the callers).</summary>
    public interface _DIEsfCStationUserEvents_Event
    {
    }

    /// <summary>Coclass interface of the station user.</summary>
    public interface EsfCStationUser : IEsfAUser, _DIEsfCStationUserEvents_Event
    {
    }

    /// <summary>Station user of this machine; its services are the station manager.</summary>
    public class EsfCStationUserClass : EsfCStationUser
    {
        private readonly Guid mId = Guid.NewGuid();

        public Guid EsfGetID()
        {
            return this.mId;
        }

        public object EsfQueryService(ref Guid riid)
        {
            if (riid == typeof(IEsfAStationsMgr).GUID)
            {
                return new StationsMgr();
            }
            throw new COMException("No such service.", unchecked((int)0x80004002));
        }
    }

    internal sealed class StationsMgr : IEsfAStationsMgr
    {
        public IEsfAStation EsfGetLocalStation()
        {
            // Reads the station file; without it the station is not running and this throws.
            LocalStation station = LocalStation.Current;
            return new LocalStationObject();
        }
    }

    internal sealed class LocalStationObject : IEsfAStation, IEsfAStationLog, IEsfAAuthUsersDataMgr
    {
        public IEsfAStationDomsMgr EsfGetDomsMgr()
        {
            return new StationDomsMgr();
        }

        public object EsfQueryService(ref Guid riid)
        {
            if (riid == typeof(IEsfAStationLog).GUID || riid == typeof(IEsfAAuthUsersDataMgr).GUID)
            {
                return this;
            }
            throw new COMException("No such service.", unchecked((int)0x80004002));
        }
    }

    /// <summary>Projects of the local station; each call asks the station as it is now.</summary>
    internal sealed class StationDomsMgr : IEsfAStationDomsMgr
    {
        public IEsfAPacket EsfGetDomInfos()
        {
            return new Packet(LocalStation.Current.GetDomains());
        }

        public IEsfADomCtlr EsfGetDomCtlr(Guid id)
        {
            return new DomCtlr(LocalStation.Current.Find(id));
        }

        public void EsfActivateDom(Guid id, int activate)
        {
            LocalStation station = LocalStation.Current;
            station.SetActive(station.Find(id), activate != 0);
        }
    }

    internal sealed class Packet : IEsfAPacket
    {
        private readonly IList<Domain> mItems;

        public Packet(IList<Domain> items)
        {
            this.mItems = items;
        }

        public int EsfGetCount()
        {
            return this.mItems.Count;
        }

        public object EsfGetAt(int index, ref Guid riid)
        {
            Domain domain = this.mItems[index];
            if (domain.Clock)
            {
                return new ClockDomInfo(domain);
            }
            return new DomInfo(domain);
        }
    }

    internal class DomInfo : IEsfADomInfo
    {
        private readonly Domain mDomain;

        public DomInfo(Domain domain)
        {
            this.mDomain = domain;
        }

        public Guid EsfGetID()
        {
            return this.mDomain.Id;
        }

        public string EsfGetName()
        {
            return this.mDomain.Name;
        }
    }

    internal sealed class ClockDomInfo : DomInfo, IEsfAClockProjectInfo
    {
        public ClockDomInfo(Domain domain)
            : base(domain)
        {
        }
    }

    internal sealed class DomCtlr : IEsfADomCtlr, IEsfALogProjectCtlr, IEsfADomSvcInfo
    {
        private readonly Domain mDomain;

        public DomCtlr(Domain domain)
        {
            this.mDomain = domain;
        }

        public object EsfQueryService(Guid owner, ref Guid riid)
        {
            if (riid == typeof(IEsfADomSvcInfo).GUID)
            {
                return this;
            }
            throw new COMException("No such service.", unchecked((int)0x80004002));
        }

        public string EsfGetDomPath()
        {
            return this.mDomain.Folder;
        }
    }

    /// <summary>A project of the station.</summary>
    public sealed class Domain
    {
        public Guid Id;
        public string Name;
        public string Folder;
        public bool Clock;
        public bool Active;
    }

    /// <summary>The local station: its projects read from the station file, and their activation state.</summary>
    public sealed class LocalStation
    {
        private static LocalStation current;
        private static readonly object sync = new object();
        private readonly List<Domain> mDomains = new List<Domain>();

        /// <summary>The station of this process, read from the station file on first use.</summary>
        public static LocalStation Current
        {
            get
            {
                lock (sync)
                {
                    if (current == null)
                    {
                        current = new LocalStation(GetFileName());
                    }
                    return current;
                }
            }
        }

        /// <summary>Forgets the station so that the next use reads the station file again (its projects may have
        /// changed; activation state starts anew).</summary>
        public static void Reset()
        {
            lock (sync)
            {
                current = null;
            }
        }

        private static string GetFileName()
        {
            string file = Environment.GetEnvironmentVariable("ESFC_STATION_PROJECTS");
            if (string.IsNullOrEmpty(file))
            {
                file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "station-projects.txt");
            }
            return file;
        }

        private LocalStation(string file)
        {
            if (!File.Exists(file))
            {
                throw new COMException("The station is not running: no station file " + file + ".", unchecked((int)0x800706BA));
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(file));
            foreach (string line in File.ReadAllLines(file))
            {
                string text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#"))
                {
                    continue;
                }
                string[] fields = text.Split('|');
                Domain domain = new Domain();
                domain.Id = new Guid(fields[0].Trim());
                domain.Name = fields.Length > 1 ? fields[1].Trim() : string.Empty;
                domain.Folder = fields.Length > 2 ? Path.Combine(folder, fields[2].Trim()) : string.Empty;
                domain.Clock = fields.Length > 3 && fields[3].Trim() == "clock";
                this.mDomains.Add(domain);
            }
        }

        public IList<Domain> GetDomains()
        {
            lock (sync)
            {
                return this.mDomains.ToArray();
            }
        }

        /// <summary>Tells whether the project is active.</summary>
        public bool IsActive(Guid id)
        {
            lock (sync)
            {
                Domain domain = this.mDomains.Find(d => d.Id == id);
                return domain != null && domain.Active;
            }
        }

        internal Domain Find(Guid id)
        {
            Domain domain = this.mDomains.Find(d => d.Id == id);
            if (domain == null)
            {
                throw new COMException("Unknown project " + id + ".", unchecked((int)0x80070057));
            }
            return domain;
        }

        internal void SetActive(Domain domain, bool active)
        {
            lock (sync)
            {
                domain.Active = active;
            }
            string log = Environment.GetEnvironmentVariable("STUBS_LOG");
            if (string.IsNullOrEmpty(log))
            {
                log = "/tmp/stubs-calls.log";
            }
            try
            {
                File.AppendAllText(log, "station " + (active ? "activate " : "deactivate ") + domain.Id + " " + domain.Name + Environment.NewLine);
            }
            catch (IOException)
            {
            }
        }
    }
}

namespace ESFCSTATIONOBJECTSLib
{
    /// <summary>Manager of the stations.</summary>
    public interface IEsfAStationsMgr
    {
        IEsfAStation EsfGetLocalStation();
    }

    /// <summary>A station.</summary>
    public interface IEsfAStation
    {
        IEsfAStationDomsMgr EsfGetDomsMgr();
        object EsfQueryService(ref Guid riid);
    }

    /// <summary>Projects of a station.</summary>
    public interface IEsfAStationDomsMgr
    {
        IEsfAPacket EsfGetDomInfos();
        IEsfADomCtlr EsfGetDomCtlr(Guid id);
        void EsfActivateDom(Guid id, int activate);
    }

    /// <summary>Log of a station (no member is used by the callers).</summary>
    public interface IEsfAStationLog
    {
    }

    /// <summary>Access control of a station (no member is used by the callers).</summary>
    public interface IEsfAAuthUsersDataMgr
    {
    }
}

namespace ESFCPROJECTOBJECTSLib
{
    /// <summary>A list of objects.</summary>
    public interface IEsfAPacket
    {
        int EsfGetCount();
        object EsfGetAt(int index, ref Guid riid);
    }

    /// <summary>Name and identifier of a project.</summary>
    public interface IEsfADomInfo
    {
        Guid EsfGetID();
        string EsfGetName();
    }

    /// <summary>Controller of a project.</summary>
    public interface IEsfADomCtlr
    {
        object EsfQueryService(Guid owner, ref Guid riid);
    }

    /// <summary>Services of a project.</summary>
    public interface IEsfADomSvcInfo
    {
        string EsfGetDomPath();
    }

    /// <summary>Log controller of a project (no member is used by the callers).</summary>
    public interface IEsfALogProjectCtlr
    {
    }
}

namespace ESFCCLOCKOBJECTSLib
{
    /// <summary>Clock information of a project (no member is used by the callers).</summary>
    public interface IEsfAClockProjectInfo
    {
    }
}
