/*
 * Holds three independent helpers used when the program starts. CountdownTimer runs a background
 * thread that, about once a second, tells its subscribed handlers how many seconds of a given
 * interval remain, until Stop is called. TimeoutGuard takes a machine-wide named mutex derived
 * from the assembly's Guid attribute, so only one holder at a time can proceed, and releases it on
 * Dispose. ConfigReader reads pairs of folder GUIDs from a catalog.xml file, logging and skipping
 * whatever it cannot read.
 */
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
/// Handlers receive the timer as sender and the remaining seconds, and they are called on the
/// timer's own thread, not on the thread that called Start.
/// </summary>
public sealed class CountdownTimer
{
    private Thread thrd = null;
    private readonly Object syncObj = new Object();
    /// <summary>
    /// Read by the worker loop under syncObj; Stop clears it to end the loop.
    /// </summary>
    private volatile bool isRun = false;
    private int interval = 0;
    private DateTime startDateTime;

    private CountdownHandler procedure;
    /// <summary>
    /// Shared no-op delegate that procedure starts as, so OnTick can call procedure without a null
    /// check even when no handlers are subscribed.
    /// </summary>
    private static CountdownHandler noOpProcedure;
    private static CountdownHandler stoppedProcedure = null;

    public CountdownTimer()
    {
        if (noOpProcedure == null)
        {
            noOpProcedure = doNothing;
        }
            
        procedure = noOpProcedure;
        interval = 0;
    }

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Lock-free subscribe: combines f onto the current delegate and retries if another thread
    /// replaced procedure in between, so concurrent Add and Remove calls are not lost.
    /// </summary>
    public void AddHandler(CountdownHandler f)
    {
        var seen = procedure;
        CountdownHandler current;

        do
        {
            current = seen;
            var updated = (CountdownHandler)Delegate.Combine(current, f);
            seen = Interlocked.CompareExchange(ref procedure, updated, current);
        }
        while ((object)seen != (object)current);
    }
	
    public void RemoveHandler(CountdownHandler f)
    {
        var seen = procedure;
        CountdownHandler current;

        do
        {
            current = seen;
            var updated = (CountdownHandler)Delegate.Remove(current, f);
            seen = Interlocked.CompareExchange(ref procedure, updated, current);
        }
        while ((object)seen != (object)current);
    }

    protected void OnTick(int remaining) {
        procedure(this, remaining);
    }
	
    /// <summary>
    /// Does nothing if the timer is already running, so a second Start neither restarts the
    /// countdown nor changes the interval.
    /// </summary>
    public void Start(int seconds)
    {
        log.Info("icss.spin.run: Run " + seconds + " sec.");

        lock (syncObj)
        {
            if (!isRun) {
                interval = seconds;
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
            // The lock is released before Join because the worker needs syncObj to see isRun as
            // false and leave its loop; keeping the lock would block both threads.
            Monitor.Exit(syncObj);

            thrd.Join();
            thrd = null;
            if (stoppedProcedure == null)
            {
                stoppedProcedure = cleanProc;
            }
            // After a stop, all subscribed handlers are discarded, so a later Start reports to
            // nobody until handlers are added again.
            procedure = stoppedProcedure;

            return;
        }
        Monitor.Exit(syncObj);
   }
   
    private void thEntryPoint() {
        log.Info("icss.spin.run: bgn");
// Record that a timer operation occurred
        startDateTime = DateTime.Now;
// start time since thread start in seconds
        int lastElapsed = 0;
        
        Monitor.Enter(syncObj);

        while (isRun)
        {
            Monitor.Exit(syncObj);

            // Convert.ToInt32 rounds the seconds to the nearest whole number, and halves go to the
            // even number.
            int elapsed = Convert.ToInt32((DateTime.Now - startDateTime).TotalSeconds);

            // Because lastElapsed is updated on every pass, a tick fires once whenever the rounded
            // count moves on, even if it jumps by more than one. Example with interval 10: at 3 s
            // elapsed the handlers get 7, and after 10 s they keep getting 0 every second until
            // Stop.
            if (elapsed - lastElapsed >= 1) {
                int remaining = interval - elapsed;
                if (remaining <= 0) {
                    remaining = 0;
                }
                OnTick(remaining);
            }
           
            lastElapsed = elapsed;
// Pass a half of second
            Thread.Sleep(500);
            
            Monitor.Enter(syncObj);
        }

        Monitor.Exit(syncObj);

        log.Info("icss.spin.run: end");
    }
	
    private static void doNothing(Object sender, int n)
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
    /// <summary>
    /// True once the mutex is owned, including when it was taken over from an abandoned owner;
    /// Dispose releases the mutex only then.
    /// </summary>
    public bool Acquired;
    private Mutex processLock;
    /// <summary>
    /// Should init the object that will be call in using(){} operator
    /// Do wait the mutex lock of we can capture mutex.
    /// </summary>
    /// <param name="timeout">time for waiting mutex lock. If not greater than zero wait for ever</param>
    public TimeoutGuard(int timeout)
    {
        CreateMutex();
        try
        {
            if (timeout <= 0)
            {
                // A timeout of -1 means an infinite wait.
                Acquired = processLock.WaitOne(-1, false);
            }
            else
            {
                Acquired = processLock.WaitOne(timeout, false);
            }

            if (Acquired == false)
            {
                // Callers see this exception instead of a false Acquired.
                throw new TimeoutException("Another instance of the program holds the start lock.");
            }
        }
        catch (AbandonedMutexException)
        {
            // An abandoned mutex means the previous owner ended without releasing it; the wait
            // still grants ownership, so the guard counts as acquired.
            Acquired = true;
        }
    }

    private void CreateMutex()
    {
        // Takes the first GuidAttribute of the executing assembly, so every process of that
        // assembly derives the same mutex name.
        string assemblyGuid = ((GuidAttribute)System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value.ToString();

// Нет необходимости выбирать GUID только для текущей сессии.
        string mutexName = string.Format("Global\\{{{0}}}", assemblyGuid);
        
        processLock = new Mutex(false, mutexName);

        // Everyone gets full control so that processes running under other accounts can open and
        // wait on the same mutex.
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

        // The list is returned even after an error, holding whatever was added before it, possibly
        // nothing, but never null.
        IList<GuidPair> files = new List<GuidPair>();

        try
        {
            string catalogFile = Path.Combine(path, "catalog.xml");
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing.
            FileStream catalogFileStream = new FileStream(catalogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            XmlReader reader = XmlReader.Create(catalogFileStream);
            XDocument document = XDocument.Load(reader);
            catalogFileStream.Close();

            readCatalog(document, files);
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
	
    /// <summary>
    /// Expected shape: a catalog root holding a cfg element whose sh children carry parentFolder
    /// and remoteFolder attributes.
    /// </summary>
    static private void readCatalog(XDocument document, IList<GuidPair> files)
    {
        var catalog = document.Element("catalog");
        if (catalog != null)
        {
            var cfg = catalog.Element("cfg");
            if (cfg != null)
            {
                foreach (var el in cfg.Elements("sh"))
                {
                    readFolderPair(el, files);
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
	
    static private void readFolderPair(XElement shElement, IList<GuidPair> files)
    {
        string parentFolderUid;
        XAttribute parentAttribute = shElement.Attribute("parentFolder");
        XAttribute remoteAttribute = shElement.Attribute("remoteFolder");
        // Elements missing either attribute, or with an empty value, are skipped without a log
        // entry.
        if (parentAttribute != null && remoteAttribute != null)
        {

            parentFolderUid = parentAttribute.Value;
            string remoteFolderUid = remoteAttribute.Value;
            if (!string.IsNullOrEmpty(parentFolderUid) && !string.IsNullOrEmpty(remoteFolderUid))
            {
                try
                {
                    // A value that is not a valid Guid throws an exception, which is logged and
                    // skips only this element.
                    Guid parentFolder = new Guid(parentFolderUid);
                    Guid remoteFolder = new Guid(remoteFolderUid);
                    files.Add(new GuidPair(parentFolder, remoteFolder));
                }
                catch (Exception ex)
                {
                    log.Error("icss.core.sysutils: bad folder identifiers " + parentFolderUid + " and " + remoteAttribute, ex);
                }
            }
        }
    }

}
