using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;
using System.Xml.Linq;
using log4net;
using System.Collections.Generic;

/// <summary>
/// Counts down from the interval given to Start. Handlers are called about once a second with the
/// seconds left, clamped at zero, until Stop.
/// </summary>
public sealed class CountdownTimer
{
    private Thread thrd = null;
    private readonly Object syncObj = new Object();
    private volatile bool isRun = false;
    private int interval = 0;
    private DateTime startDateTime;

    private CountdownHandler procedure;
    private static CountdownHandler defaultProcedure1;
    private static CountdownHandler defaultProcedure2 = null;

    public CountdownTimer()
    {
        if (defaultProcedure1 == null)
        {
            defaultProcedure1 = doNoting;
        }
            
        // procedure always starts as a no-op delegate, so OnTick never invokes null.
        procedure = defaultProcedure1;
        interval = 0;
    }

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public void AddHandler(CountdownHandler f)
    {
        var o = procedure;
        CountdownHandler current;

        // Lock-free update that retries if another thread replaced procedure between the read and
        // the swap. Delegates are immutable, so each pass publishes a new combined one.
        do
        {
            current = o;
            var lhs = (CountdownHandler)Delegate.Combine(current, f);
            o = Interlocked.CompareExchange(ref procedure, lhs, current);
        }
        while ((object)o != (object)current);
    }
	
    public void RemoveHandler(CountdownHandler f)
    {
        var o = procedure;
        CountdownHandler current;

        do
        {
            current = o;
            var lhs = (CountdownHandler)Delegate.Remove(current, f);
            o = Interlocked.CompareExchange(ref procedure, lhs, current);
        }
        while ((object)o != (object)current);
    }

    protected void OnTick(int param) {
        procedure(this, param);
    }
	
    public void Start(int timer)
    {
        log.Info("icss.spin.run: Run " + timer + " sec.");

        lock (syncObj)
        {
            // A second Start while running is ignored, including its new interval.
            if (!isRun) {
                interval = timer;
                thrd = new Thread(thEntryPoint);
                thrd.Name = "Spinning";
                isRun = true;
                thrd.Start();
            }
        }
    }

    public void Stop()
    {
        log.Info("icss.spin.halt: Halt");

        Monitor.Enter(syncObj);

        if (isRun && thrd != null)
        {
            isRun = false;
            // The lock is released before Join because the worker must reacquire it to see isRun
            // false and exit. Joining while holding it would never return.
            Monitor.Exit(syncObj);

            thrd.Join();
            thrd = null;
            if (defaultProcedure2 == null)
            {
                defaultProcedure2 = cleanProc;
            }
            // All added handlers are dropped after Stop and must be added again before the next
            // Start.
            procedure = defaultProcedure2;

            return;
        }
        Monitor.Exit(syncObj);
   }
   
    private void thEntryPoint() {
        log.Info("icss.spin.run: bgn");
// Record that a timer operation occurred
        startDateTime = DateTime.Now;
// start time since thread start in seconds
        int gctime = 0;
        
        Monitor.Enter(syncObj);

        // isRun is read under the lock, but handlers run with it released.
        while (isRun)
        {
            Monitor.Exit(syncObj);

            // Seconds elapsed, rounded to the nearest whole second.
            int ctime = Convert.ToInt32((DateTime.Now - startDateTime).TotalSeconds);

            // A tick fires only when the rounded second has advanced. With interval 10, handlers
            // get 7 at 3 s elapsed and keep getting 0 once 10 s has passed.
            if (ctime - gctime >= 1) {
                int t = interval - ctime;
                if (t <= 0) {
                    t = 0;
                }
                OnTick(t);
            }
           
            gctime = ctime;
// Pass a half of second
            Thread.Sleep(500);
            
            Monitor.Enter(syncObj);
        }

        Monitor.Exit(syncObj);

        log.Info("icss.spin.run: end");
    }
	
    private static void doNoting(Object sender, int n)
    {

    }

    private static void cleanProc(Object sender, int n)
    {

    }

}

/// <summary>
/// class for audit possibility to starting project.
/// it use a named mutex which allow only one instance of project running at most
/// </summary>
public sealed class TimeoutGuard : IDisposable
{
    public bool Acquired;
    private Mutex processLock;
    /// <summary>
    /// Should init the object that will be call in using(){} operator
    /// Do wait the mutex lock of we can capture mutex.
    /// </summary>
    /// <param name="timeout">time for waiting mutex lock. If not greater than zero wait for ever</param>
    public TimeoutGuard(int timeout)
    {
        GetMutly();
        try
        {
            // A zero or negative timeout waits without limit.
            if (timeout <= 0)
            {
                Acquired = processLock.WaitOne(-1, false);
            }
            else
            {
                Acquired = processLock.WaitOne(timeout, false);
            }

            if (Acquired == false)
            {
                // Failing to acquire within the timeout surfaces as TimeoutException, not as
                // Acquired being false.
                throw new TimeoutException("Another instance of the program holds the start lock.");
            }
        }
        catch (AbandonedMutexException)
        {
            // The previous owner exited without releasing. The wait still grants ownership, so the
            // lock counts as held.
            Acquired = true;
        }
    }

    private void GetMutly()
    {
        // Requires a GuidAttribute on the executing assembly; without one GetValue(0) throws.
        string eq = ((GuidAttribute)System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value.ToString();

// Нет необходимости выбирать GUID только для текущей сессии.
        string mutexName = string.Format("Global\\{{{0}}}", eq);
        
        // The Global prefix makes the name visible across all sessions, so only one instance runs
        // per machine. The doubled braces yield literal braces around the GUID.
        processLock = new Mutex(false, mutexName);

        // Every account gets full rights, so processes running under other users can open and wait
        // on the same mutex.
        MutexAccessRule allowEveryoneRule = new MutexAccessRule(
               new SecurityIdentifier(WellKnownSidType.WorldSid, null),
               MutexRights.FullControl, AccessControlType.Allow);

        MutexSecurity mutexSecurity = new MutexSecurity();
        mutexSecurity.AddAccessRule(allowEveryoneRule);

        processLock.SetAccessControl(mutexSecurity);
    }

    /// <summary>
    /// its like finalize it call in using(){} operator
    /// </summary>
    public void Dispose()
    {
        if (processLock != null)
        {
            if (Acquired)
            {
                // Release only when owned, since a mutex must be released on the thread that
                // acquired it.
                processLock.ReleaseMutex();
            }
            processLock.Close();
        }
    }
}

public sealed class ConfigReader
{
    public ConfigReader()
    {
    }
	
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Reads the folder pairs listed in the catalog file.
    /// </summary>
    /// <param name="path">where we lookup for our catalog file</param>
    /// <returns></returns>
    static public IList<GuidPair> LoadEntries(string path)
    {

        IList<GuidPair> files = new List<GuidPair>();

        // Never throws. Any failure is logged and the list gathered so far, possibly empty, is
        // returned.
        try
        {
            string catalogFile = Path.Combine(path, "catalog.xml");
            // ReadWrite sharing lets the catalog be read while another process has it open for
            // writing.
            FileStream catalogFileStream = new FileStream(catalogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            XmlReader reader = XmlReader.Create(catalogFileStream);
            XDocument document = XDocument.Load(reader);
            catalogFileStream.Close();

            _analyzeCatalogFileaData(document, files);
        }
        catch (System.IO.FileNotFoundException fne)
        {
            log.Error("Emergency stop: We are can't find Catalog File by this path " + path + ".", fne);

        }
        catch (System.Xml.XmlException xmle)
        {
            log.Error("Emergency stop: Bad Formated Catalog File " + path + ".", xmle);
        }
        catch (System.Exception ex)
        {
            log.Error("Emergency stop: We are do Bad While processing " + path + ".", ex);
        }
        return files;
    }
	
    static private void _analyzeCatalogFileaData(XDocument document, IList<GuidPair> files)
    {
        var ctlg = document.Element("catalog");
        if (ctlg != null)
        {
            var cfg_cmd = ctlg.Element("cfg");
            if (cfg_cmd != null)
            {
                // Every sh element under catalog/cfg is read in document order, and duplicates are
                // kept.
                var opssh_cmd = cfg_cmd.Elements("sh");
                foreach (var el in opssh_cmd)
                {
                    _analyzeAoHForFileaData(el, files);
                }
            }
            else
            {
                log.Error("icss.core.sysutils: We dont fount <cfg> tag parsing Catalog file.");
                return;
            }
        }
        else
        {
            log.Error("icss.core.sysutils: We dont fount <catalog> root element parsing Catalog file.");
        }
    }
	
    static private void _analyzeAoHForFileaData(XElement sh_el, IList<GuidPair> files)
    {
        string localFolderUid;
        XAttribute A0 = sh_el.Attribute("parentFolder");
        XAttribute A1 = sh_el.Attribute("remoteFolder");
        // Elements missing either attribute, or with an empty value, are skipped without logging.
        if (A0 != null && A1 != null)
        {

            localFolderUid = A0.Value;
            string remoteFolderUidTmp = A1.Value;
            if (!string.IsNullOrEmpty(localFolderUid) && !string.IsNullOrEmpty(remoteFolderUidTmp))
            {
                try
                {
                    Guid parentFolder = new Guid(localFolderUid);
                    Guid remoteFolder = new Guid(remoteFolderUidTmp);
                    files.Add(new GuidPair(parentFolder, remoteFolder));
                }
                catch (Exception ex)
                {
                    log.Error("icss.core.sysutils: bad folder identifiers " + localFolderUid + " and " + A1, ex);
                }
            }
        }
    }

}
