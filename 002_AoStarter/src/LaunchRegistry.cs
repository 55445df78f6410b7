using System;
using System.Collections.Generic;
using System.Diagnostics;
using log4net;

/// <summary>
/// Starts the companion programs
/// </summary>
internal sealed class LaunchRegistry
{
    #region ILog declaration
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    #endregion

    #region Provide path for starting programs

    /// <summary>
    /// Describes how to start a program
    /// </summary>
    private sealed class LaunchTarget
    {
        #region Fields - Properties
        /// <summary>
        /// Registry name of the program to execute
        /// </summary>
        private string mExecutableKey;
        /// <summary>
        /// Format of the arguments of the program
        /// </summary>
        private string mArgumentFormat;
        #endregion
        #region Accessors and mutators
        /// <summary>
        /// Gets the registry name of the program to execute
        /// </summary>
        /// <returns>Registry name of the program</returns>
        public string GetExecutableKey()
        {
            return this.mExecutableKey;
        }

        /// <summary>
        /// Defines the registry name of the program to execute
        /// </summary>
        /// <param name="executableKey">Registry name of the program</param>
        public void SetExecutableKey(string executableKey)
        {
            this.mExecutableKey = executableKey;
        }

        /// <summary>
        /// Gets the format of the arguments
        /// </summary>
        /// <returns>Format of the arguments</returns>
        public string GetArgumentFormat()
        {
            return this.mArgumentFormat;
        }

        /// <summary>
        /// Defines the format of the arguments
        /// </summary>
        /// <param name="argumentFormat">Format of the arguments</param>
        public void SetArgumentFormat(string argumentFormat)
        {
            this.mArgumentFormat = argumentFormat;
        }
        #endregion
    }

    /// <summary>
    /// Contains the programs which can be started, by identifier
    /// </summary>
    private static IDictionary<Guid, LaunchTarget> mTargetsByProgramId;
    #endregion


    #region Ctor
    /// <summary>
    /// Initialize the table of the programs
    /// </summary>
    static LaunchRegistry()
    {
        mTargetsByProgramId = new Dictionary<Guid, LaunchTarget>();

        LaunchTarget serviceTarget = new LaunchTarget();
        serviceTarget.SetExecutableKey(StringDecoder.Lookup(-222787607));
        serviceTarget.SetArgumentFormat(StringDecoder.Lookup(-222787594));
        // Each identifier maps to a registry program name and an argument format; the service and
        // client programs share the same format.
        mTargetsByProgramId.Add(AppPaths.ServiceGuid, serviceTarget);

        LaunchTarget viewerTarget = new LaunchTarget();
        viewerTarget.SetExecutableKey(StringDecoder.Lookup(-222787628));
        viewerTarget.SetArgumentFormat(StringDecoder.Lookup(-222788575));
        mTargetsByProgramId.Add(AppPaths.ViewerGuid, viewerTarget);

        LaunchTarget editorTarget = new LaunchTarget();
        editorTarget.SetExecutableKey(StringDecoder.Lookup(-222788577));
        editorTarget.SetArgumentFormat(StringDecoder.Lookup(-222788500));
        mTargetsByProgramId.Add(AppPaths.EditorGuid, editorTarget);

        LaunchTarget logTarget = new LaunchTarget();
        logTarget.SetExecutableKey(StringDecoder.Lookup(-222780856));
        logTarget.SetArgumentFormat(StringDecoder.Lookup(-222788534));
        mTargetsByProgramId.Add(AppPaths.LogGuid, logTarget);

        LaunchTarget clientTarget = new LaunchTarget();
        clientTarget.SetExecutableKey(StringDecoder.Lookup(-222788440));
        clientTarget.SetArgumentFormat(StringDecoder.Lookup(-222787594));
        mTargetsByProgramId.Add(AppPaths.ClientGuid, clientTarget);
    }
    #endregion

    #region Public static methods
    /// <summary>
    /// Starts the program registered for the identifier
    /// </summary>
    /// <param name="archiveId">Identifier passed to the program</param>
    /// <param name="programId">Identifier of the program to start</param>
    public static void Launch(Guid archiveId, Guid programId)
    {
        try
        {
            LaunchTarget target = null;
            // An unknown program identifier or a program with no registered path only logs a
            // warning and starts nothing.
            if (mTargetsByProgramId.TryGetValue(programId, out target))
            {
                string executablePath = AutoStartRegistry.GetAppPath(target.GetExecutableKey());
                if (!string.IsNullOrEmpty(executablePath))
                {
                    // The format receives the archive identifier as its only argument, so it may
                    // use only the placeholder {0}.
                    string arguments = string.Format(target.GetArgumentFormat(), archiveId.ToString());
                    Process process = new Process();
                    process.StartInfo.FileName = executablePath;
                    process.StartInfo.Arguments = arguments;
                    log.Info(StringDecoder.Lookup(-222788430)
                        + process.StartInfo.FileName + StringDecoder.Lookup(-222780563) + process.StartInfo.Arguments);
                    // The process is started without waiting, unlike the registration tool.
                    process.Start();
                }
                else
                {
                    log.Warn(StringDecoder.Lookup(-222788478) + target.GetExecutableKey()
                        + StringDecoder.Lookup(-222774550));
                }
            }
            else
            {
                log.Warn(StringDecoder.Lookup(-222788379) + programId + StringDecoder.Lookup(-222774550));
            }
        }
        catch (Exception error)
        {
            // The log program gets its own error so its launch failure can be reported separately
            // from the others.
            if (programId == AppPaths.LogGuid)
            {
                throw new AppException(AppException.LogLaunchError, false, error, new string[0]);
            }
            else
            {
                throw new AppException(AppException.LaunchError, false, error, new string[0]);
            }
        }
    }
    #endregion
}
