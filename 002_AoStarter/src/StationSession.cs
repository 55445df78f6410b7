using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ESFCPROJECTOBJECTSLib;
using ESFCSTATIONOBJECTSLib;
using log4net;
using ESFCSTATIONLib;

/// <summary>
/// Manages the communication with the ESFC station server and its project domains
/// </summary>
public sealed partial class StationSession
{
    #region Fields - Properties

    /// <summary>
    /// Local user of the ESFC server, from which the other objects are obtained
    /// </summary>
    private IEsfAUser mLocalUser;

    /// <summary>
    /// Refers instances to stations
    /// </summary>
    private IEsfAStationsMgr mStationsMgr;

    /// <summary>
    /// Reference of the current station
    /// </summary>
    private IEsfAStation mStation;

    /// <summary>
    /// Reference of projects contained in the current station
    /// </summary>
    private IEsfAStationDomsMgr mStationDomsMgr;

    /// <summary>
    /// Reference to the log of the current station
    /// </summary>
    private IEsfAStationLog mStationLog;

    /// <summary>
    /// Reference of server access control
    /// </summary>
    private IEsfAAuthUsersDataMgr mUsrDataMgr;

    /// <summary>
    /// Attribute to know whether the communication with the ESFC server is activated
    /// </summary>
    private bool mStatus;

    /// <summary>
    /// Project’s identifier activated
    /// </summary>
    private Guid mActiveProjGuid;

    /// <summary>
    /// Interface to manage the journal of the activated project
    /// </summary>
    private IEsfALogProjectCtlr mLogProj;
    #endregion

    #region ILog declaration
    /// <summary>
    /// Generator of log files
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    #endregion
    #region Public methods

    /// <summary>
    /// Gets the status of communication with the ESFC server
    /// </summary>
    /// <returns>
    /// Returns true if there is communication
    /// </returns>
    public bool IsOpen()
    {
        return this.mStatus;
    }

    /// <summary>
    /// Gets the current user's identifier
    /// </summary>
    /// <returns> Returns the user‘
    /// current identifier</returns>
    public Guid GetUserId()
    {
        Guid currentidGuid = Guid.Empty;
        if (this.mLocalUser != null)
        {
            currentidGuid = this.mLocalUser.EsfGetID();
        }
        return currentidGuid;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Initialize the communication with the ESFC server
    /// </summary>
    public void Open()
    {
        try
        {
            if (!this.mStatus)
            {
                if (log.IsInfoEnabled)
                {
                    log.Info(StringDecoder.Lookup(-222779861));
                }
                // The objects depend on each other in this order: each one is obtained from the
                // one before it.
                this.instantiateLocalUser();
                this.instantiateStationMgr();
                this.instantiateLocalStation();
                this.instantiateStationDomsMgr();
                this.instantiateStationLog();
                this.instantiateUserDataMgr();
                this.mStatus = true;
                if (log.IsInfoEnabled)
                {
                    log.Info(StringDecoder.Lookup(-222779894));
                }
            }
        }
        catch (Exception error)
        {
            // A partial open releases whatever was already obtained, so a failed Open leaves the
            // session closed and can be retried.
            unsetInstancesOfObjects();
            throw new AppException(AppException.SessionOpenError, false, error, new string[0]);
        }
    }

    /// <summary>
    /// Gets the list of the projects of the station
    /// </summary>
    /// <returns>List of the projects</returns>
    public IList<DomainItem> GetDomains()
    {
        var domains = new List<DomainItem>();
        try
        {
            // Both lists return empty when the session is not open, and errors are logged as
            // warnings instead of thrown.
            if (this.mLocalUser != null && this.mStationDomsMgr != null)
            {
                IEsfAPacket domInfoPacket = this.mStationDomsMgr.EsfGetDomInfos();
                extractAllProjects(domains, domInfoPacket);
            }
        }
        catch (Exception exception)
        {
            log.Warn(StringDecoder.Lookup(-222779799), exception);
        }
        return domains;
    }

    /// <summary>
    /// Gets the list of the projects of the station that offer the clock project interface
    /// </summary>
    /// <returns>List of the clock projects</returns>
    public IList<DomainItem> GetClockDomains()
    {
        var domains = new List<DomainItem>();
        try
        {
            if (this.mLocalUser != null && this.mStationDomsMgr != null)
            {
                IEsfAPacket domInfoPacket = this.mStationDomsMgr.EsfGetDomInfos();
                extractClockProjects(domains, domInfoPacket);
            }
        }
        catch (Exception exception)
        {
            log.Warn(StringDecoder.Lookup(-222779799), exception);
        }
        return domains;
    }

    /// <summary>
    /// Selects projects contained in the package
    /// </summary>
    /// <param name="domains">List of projects</param>
    /// <param name="domInfoPacket">Package of projects</param>
    private static void extractClockProjects(List<DomainItem> domains,
        IEsfAPacket domInfoPacket)
    {
        int index;
        IEsfADomInfo objDomInfo;
        int nbProject;
        ESFCCLOCKOBJECTSLib.IEsfAClockProjectInfo objClockProjInfo;
        Guid temporaryGuid;

        Guid myiid = typeof(IEsfADomInfo).GUID;
        nbProject = domInfoPacket.EsfGetCount();
        for (index = 0; index < nbProject; index++)
        {
            objDomInfo =
                domInfoPacket.EsfGetAt(index, ref myiid) as IEsfADomInfo;
            if (objDomInfo != null)
            {
                // Only projects that also expose the clock project interface are kept; other
                // entries in the packet are skipped.
                objClockProjInfo =
                    objDomInfo as ESFCCLOCKOBJECTSLib.IEsfAClockProjectInfo;
                if (objClockProjInfo != null)
                {
                    temporaryGuid = objDomInfo.EsfGetID();
                    string prjName = objDomInfo.EsfGetName();
                    domains.Add(new DomainItem(prjName, temporaryGuid));
                }
            }
        }
    }

    /// <summary>
    /// Selects every project contained in the package, with its name and identifier
    /// </summary>
    /// <param name="domains">List of projects</param>
    /// <param name="domInfoPacket">Package of projects</param>
    private static void extractAllProjects(List<DomainItem> domains,
        IEsfAPacket domInfoPacket)
    {
        Guid myiid = typeof(IEsfADomInfo).GUID;
        int nbProject = domInfoPacket.EsfGetCount();
        for (int index = 0; index < nbProject; index++)
        {
            IEsfADomInfo objDomInfo = domInfoPacket.EsfGetAt(index, ref myiid) as IEsfADomInfo;
            if (objDomInfo != null)
            {
                domains.Add(new DomainItem(objDomInfo.EsfGetName(), objDomInfo.EsfGetID()));
            }
        }
    }

    /// <summary>
    /// Gives the folder of the project associated with the identifier
    /// </summary>
    /// <param name="guidProj">project’s Id</param>
    /// <returns>Folder of the project, empty if not found</returns>
    public string GetDomainPathById(Guid guidProj)
    {
        var projPath = string.Empty;
        try
        {
            // An empty string is returned when the session is closed, the project is unknown or
            // the user identifier is empty.
            if (this.mLocalUser != null && this.mStationDomsMgr != null)
            {
                IEsfADomCtlr domCtlr = getDomCtlrByGuidProj(guidProj);
                if (domCtlr != null)
                {
                    projPath = extractedFolderName(this.GetUserId(), domCtlr);
                    // The controller obtained for the lookup is released here because it is not
                    // kept.
                    unsetInstanceOfCom(domCtlr);
                }
            }
        }
        catch (Exception exception)
        {
            log.Error(StringDecoder.Lookup(-222779814) + guidProj.ToString(),
                exception);
        }
        return projPath;
    }

    /// <summary>
    /// Extract the folder where are project file
    /// </summary>
    /// <param name="guidOwnerId">User's identifier</param>
    /// <param name="domCtlr">Controller of the project</param>
    /// <returns>Folder of the project</returns>
    private string extractedFolderName(Guid guidOwnerId, IEsfADomCtlr domCtlr)
    {
        string projPath = string.Empty;
        IEsfADomSvcInfo infolocalDomSvcInfo = returnsTheDomSvcInfo(guidOwnerId, domCtlr);
        if (infolocalDomSvcInfo != null)
        {
            projPath = infolocalDomSvcInfo.EsfGetDomPath();
        }
        return projPath;
    }
    /// <summary>
    /// Provide information about the services of the project
    /// </summary>
    /// <param name="guidOwnerId">User's identifier</param>
    /// <param name="domCtlr">Controller of the project</param>
    /// <returns>IEsfADomSvcInfo</returns>
    private IEsfADomSvcInfo returnsTheDomSvcInfo(Guid guidOwnerId, IEsfADomCtlr domCtlr)
    {
        IEsfADomSvcInfo infolocalDomSvcInfo = null;
        // An empty user identifier means the session is not open, so the service is not queried.
        if (guidOwnerId != Guid.Empty)
        {
            Guid idDomSvcInfo = typeof(IEsfADomSvcInfo).GUID;
            infolocalDomSvcInfo =
                domCtlr.EsfQueryService(guidOwnerId, ref idDomSvcInfo) as IEsfADomSvcInfo;
        }
        return infolocalDomSvcInfo;
    }

    /// <summary>
    /// Create the objects necessary for the communication with the ESFC server
    /// </summary>
    private void instantiateLocalUser()
    {
        // The interop class is created directly, so a failure throws rather than gives null.
        mLocalUser = new EsfCStationUserClass();
        if (this.mLocalUser == null)
        {
            throw new Exception(StringDecoder.Lookup(-222779765));
        }
    }

    /// <summary>
    /// Create the objects necessary for managing stations
    /// </summary>
    private void instantiateStationMgr()
    {
        System.Guid idStationMgr = typeof(IEsfAStationsMgr).GUID;
        mStationsMgr = (IEsfAStationsMgr)this.mLocalUser.EsfQueryService(ref idStationMgr);
        if (this.mStationsMgr == null)
        {
            throw new Exception(StringDecoder.Lookup(-222779676));
        }

    }

    /// <summary>
    /// Create the objects necessary to manage the local station
    /// </summary>
    private void instantiateLocalStation()
    {
        this.mStation = this.mStationsMgr.EsfGetLocalStation();
        if (this.mStation == null)
        {
            throw new Exception(StringDecoder.Lookup(-222779684));
        }

    }

    /// <summary>
    /// Create the objects necessary for the projects that are part of the station
    /// </summary>
    private void instantiateStationDomsMgr()
    {
        this.mStationDomsMgr = this.mStation.EsfGetDomsMgr();
        if (this.mStationDomsMgr == null)
        {
            throw new Exception(StringDecoder.Lookup(-222779594));
        }

    }

    /// <summary>
    /// Create the object necessary for the current station’s record 
    /// </summary>
    private void instantiateStationLog()
    {
        System.Guid idStationLog = typeof(IEsfAStationLog).GUID;
        this.mStationLog =
            (IEsfAStationLog)this.mStation.EsfQueryService(ref idStationLog);
        if (this.mStationLog == null)
        {
            throw new Exception(StringDecoder.Lookup(-222779538));
        }
    }

    /// <summary>
    /// Create the accessors to control the access from user identifiers
    /// </summary>
    private void instantiateUserDataMgr()
    {
        System.Guid idAuthUsers = typeof(IEsfAAuthUsersDataMgr).GUID;
        this.mUsrDataMgr = (IEsfAAuthUsersDataMgr)this.mStation.EsfQueryService(ref idAuthUsers);
        if (this.mUsrDataMgr == null)
        {
            throw new Exception(StringDecoder.Lookup(-222779574));
        }
    }

    /// <summary>
    /// Closes the communication with the ESFC server
    /// </summary>
    public void Close()
    {
        try
        {
            if (this.mStatus)
            {
                unsetInstancesOfObjects();
                this.mStatus = false;
                if (log.IsInfoEnabled)
                {
                    log.Info(StringDecoder.Lookup(-222779483));
                }
            }
        }
        catch (Exception error)
        {
            throw new AppException(AppException.SessionCloseError, false, error, new string[0]);
        }
    }

    /// <summary>
    /// Release all opened features
    /// </summary>
    private void unsetInstancesOfObjects()
    {
        // Objects are released in the reverse order of their creation, dependents before the
        // objects they came from.
        unsetInstanceOfCom(mUsrDataMgr);
        mUsrDataMgr = null;
        unsetInstanceOfCom(mStationLog);
        mStationLog = null;
        unsetInstanceOfCom(mStationDomsMgr);
        mStationDomsMgr = null;
        unsetInstanceOfCom(mStation);
        mStation = null;
        unsetInstanceOfCom(mStationsMgr);
        mStationsMgr = null;
        unsetInstanceOfCom(mLocalUser);
        mLocalUser = null;
    }

    /// <summary>
    /// Releases the instance of a COM object
    /// </summary>
    /// <param name="comObject">COM object to release</param>
    private void unsetInstanceOfCom(Object comObject)
    {
        if (comObject != null && Marshal.IsComObject(comObject))
        {
            // Releasing decrements the runtime callable wrapper count; the field must then be
            // cleared so it is not used or released again.
            Marshal.ReleaseComObject(comObject);
        }
    }

    /// <summary>
    /// Provides pointer interface controller logging of a project
    /// </summary>
    /// <param name="guidPrjCtlr">Project’s identifier</param>
    /// <returns>Point to project’s control</returns>
    public IEsfALogProjectCtlr GetProjectController(Guid guidPrjCtlr)
    {
        IEsfALogProjectCtlr localLogProj = null;
        try
        {
            // A closed session returns null instead of throwing.
            if (this.mStatus)
            {
                IEsfADomCtlr localDomCtrlPrj = getDomCtlrByGuidProj(guidPrjCtlr);
                localLogProj = getLogProjCtlByGuidDomCrlPrj(localDomCtrlPrj, guidPrjCtlr);
            }
            return localLogProj;
        }
        catch (Exception error)
        {
            throw new AppException(AppException.ControllerError, false, error, new string[0]);
        }
    }

    /// <summary>
    /// Return information relevant to the domain Ctrl from a GuidPrj
    /// </summary>
    /// <param name="guidPrjCtlr">Project’s identifier</param>
    /// <returns>IEsfADomCtlr</returns>
    private IEsfADomCtlr getDomCtlrByGuidProj(Guid guidPrjCtlr)
    {
        IEsfADomCtlr localDomCtrlPrj = null;
        if (this.mStationDomsMgr != null)
        {
            localDomCtrlPrj = this.mStationDomsMgr.EsfGetDomCtlr(guidPrjCtlr);
        }
        return localDomCtrlPrj;
    }

    /// <summary>
    /// Returns the logging controller of the project
    /// </summary>
    /// <param name="localDomCtlrPrj">Controller of the project</param>
    /// <param name="guidIdCtlr">Project’s identifier</param>
    /// <returns>IEsfALogProjectCtlr</returns>
    private IEsfALogProjectCtlr getLogProjCtlByGuidDomCrlPrj(IEsfADomCtlr localDomCtlrPrj, Guid guidIdCtlr)
    {
        IEsfALogProjectCtlr localLogProj = null;
        //get the project's logger
        if (localDomCtlrPrj != null)
        {
            if (localDomCtlrPrj is IEsfALogProjectCtlr)
            {
                localLogProj = localDomCtlrPrj as IEsfALogProjectCtlr;
                log.Info(StringDecoder.Lookup(-222779516) + guidIdCtlr + StringDecoder.Lookup(-222779504));
            }
            else
            {
                // A controller without the logging interface is released before the error so its
                // reference does not leak.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(localDomCtlrPrj);
                throw new AppException(AppException.NoLogControllerError, false, new string[0]);
            }
        }
        else
        {
            log.Warn(StringDecoder.Lookup(-222779516) + guidIdCtlr + StringDecoder.Lookup(-222779422));
        }
        return localLogProj;
    }

    /// <summary>
    /// Activates the project : if error raises , it will propagate it
    /// </summary>
    /// <param name="guidIdCtlrLog">Project’s identifier</param>
    public void ActivateDomain(Guid guidIdCtlrLog)
    {
        try
        {
            // Activating the project that is already active does nothing; only one activated
            // project is tracked at a time.
            if (this.mActiveProjGuid != guidIdCtlrLog)
            {
                if (this.mStationDomsMgr != null)
                {
                    this.mLogProj = GetProjectController(guidIdCtlrLog);
                    if (this.mLogProj != null)
                    {
                        // The activation flag 1 activates and 0 deactivates; the controller must
                        // be found first, otherwise nothing is activated.
                        this.mStationDomsMgr.EsfActivateDom(guidIdCtlrLog, 1);
                        if (log.IsInfoEnabled)
                        {
                            log.Info(StringDecoder.Lookup(-222779408));
                        }
                        // The identifier is recorded only after a successful activation, so a
                        // failure allows another attempt.
                        mActiveProjGuid = guidIdCtlrLog;
                    }
                }
            }
        }
        catch (Exception error)
        {
            throw new AppException(AppException.ActivateError, false, error, new string[0]);
        }
    }

    /// <summary>
    /// Deactivates the project : if error raises , it will propagate it
    /// </summary>
    /// <param name="guidIdCtlrLog">Project’s identifier</param>
    public void DeactivateDomain(Guid guidIdCtlrLog)
    {
        try
        {
            // Only the project activated through this session can be deactivated; other
            // identifiers are ignored.
            if (this.mActiveProjGuid == guidIdCtlrLog)
            {
                if (this.mStationDomsMgr != null)
                {
                    this.mStationDomsMgr.EsfActivateDom(guidIdCtlrLog, 0);
                    unsetInstanceOfCom(this.mLogProj);
                    this.mLogProj = null;
                    if (log.IsInfoEnabled)
                    {
                        log.Info(StringDecoder.Lookup(-222779438));
                    }
                    // Resetting to the empty identifier lets the same project be activated again
                    // later.
                    mActiveProjGuid = Guid.Empty;
                }
            }
        }
        catch (Exception error)
        {
            throw new AppException(AppException.DeactivateError, false, error, new string[0]);
        }
    }
    #endregion


}
