/*
 * Runs a Windows Forms starter window. It loads saved settings and the UI culture, connects the
 * form's events to handlers, and runs an ordered list of five startup steps: launch the entries
 * read for the default domain, activate that domain, then launch a secondary item, with timed
 * countdowns between them. Two settings objects are kept: settings holds what was last loaded or
 * saved, and editedSettings holds the form's pending edits; HasChanges compares the two. A step
 * pauses the run to wait on a countdown, and the countdown's zero tick resumes it at the next
 * step; cancelling or closing aborts it. The service buttons run an external command against a
 * named Windows service and wait up to 60 seconds for its status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using log4net;

/// <summary>
/// Implements the form's host interface: MainForm raises events that this class handles, and this
/// class raises the events below to push settings and status back to the form. Countdown ticks are
/// marshalled onto the form's thread with BeginInvoke before they touch any state.
/// </summary>
public sealed class AppHost : MainForm.IAppHost
{
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private MainForm form;
    /// <summary>
    /// Settings as last loaded or saved. PublishSettings shows these on the form, and HasChanges
    /// compares editedSettings against them.
    /// </summary>
    private ServiceSettings settings;
    private AppPaths paths;
    private DatabaseSetup database;
    private CountdownTimer countdown;
    private StationSession session;
    /// <summary>
    /// Pending edits from the form's controls, starting as a clone of settings. SaveSettings copies
    /// them into settings and OnResetClicked copies settings back over them. The steps read the
    /// default and secondary items from here, so unsaved selections take effect in a run.
    /// </summary>
    private ServiceSettings editedSettings;
    /// <summary>
    /// Result of the last CheckRuntimeProcess call. It starts true and is read by steps 0 and 2 and
    /// by CanLaunchSecondary.
    /// </summary>
    private bool runtimeAvailable;
    /// <summary>
    /// Result of the last CheckConflictingProcess call.
    /// </summary>
    private bool noConflictingProcess;
    /// <summary>
    /// True while a countdown runs. It starts true, and LoadSession clears it unless it starts the
    /// initial countdown, so until then the Connect and Activate handlers take their countdown
    /// branches.
    /// </summary>
    private bool countdownActive;
    /// <summary>
    /// Startup steps in run order, filled in Run. A step pauses the run by calling PauseSequence
    /// before it returns.
    /// </summary>
    private IList<Action> steps;
    private bool autoStart;
    /// <summary>
    /// Domain that ActivateDomain last activated, or null when none is active; DeactivateDomain and
    /// ToggleDomain branch on this.
    /// </summary>
    private DomainItem activeDomain;
    /// <summary>
    /// Index of the step being run. It is -1 before the first run and is set to steps.Count when a
    /// run is aborted.
    /// </summary>
    private int currentStep;
    /// <summary>
    /// sequenceRunning stays true while a run is paused, which is what lets ResumeSequence continue
    /// it; sequencePaused tells RunSequenceFrom to stop after the current step.
    /// </summary>
    private bool sequenceRunning;
    private bool sequencePaused;
    /// <summary>
    /// Number of entries launched by step 0; step 1 waits with a countdown only when it is above
    /// zero.
    /// </summary>
    private int launchedCount;

    /// <summary>
    /// Each event starts with an empty delegate, so raising it needs no null check even when the
    /// form has not subscribed.
    /// </summary>
    public event MainForm.StatusMessageHandler StatusMessage = delegate { };
    public event MainForm.DomainItemListHandler DomainsLoaded = delegate { };
    public event DomainItemHandler DefaultItemChanged = delegate { };
    public event MainForm.DomainItemListHandler SecondaryDomainsLoaded = delegate { };
    public event DomainItemHandler SecondaryDefaultItemChanged = delegate { };
    public event NumberSettingHandler StartDelayChanged = delegate { };
    public event NumberSettingHandler StopDelayChanged = delegate { };
    public event NumberSettingHandler RetryCountChanged = delegate { };
    public event AutoStartModeHandler AutoStartModeChanged = delegate { };

    /// <summary>
    /// Only stores the flag; every collaborator is created in Run. autoStart decides whether the
    /// steps run without a click, and CancelAutoStart clears it for the rest of the process.
    /// </summary>
    public AppHost(bool autoStart)
    {
        steps = new List<Action>();
        currentStep = -1;
        this.autoStart = autoStart;
    }

    /// <summary>
    /// Builds every collaborator, wires the form and fills the step list, then blocks in
    /// Application.Run until the form closes. LoadCulture runs before MainForm is constructed, so
    /// the form is built under the chosen UI culture. editedSettings is cloned only after that, so
    /// it starts with the restored label.
    /// </summary>
    public void Run()
    {
        settings = new ServiceSettings();
        LoadCulture();
        form = new MainForm(this);
        paths = new AppPaths();
        // The database is created from the path AppPaths reports, but it is opened only later, in
        // LoadSession.
        database = new DatabaseSetup(paths.GetFullPath());
        session = new StationSession();
        editedSettings = settings.Clone();
        countdown = new CountdownTimer();
        runtimeAvailable = true;
        noConflictingProcess = true;
        countdownActive = true;

        form.Shown += OnFormShown;
        form.FormClosing += (sender, e) => OnFormClosing();
        // Each selection and value handler stores the choice in editedSettings only and refreshes
        // the modified mark against settings; nothing is persisted until Save.
        form.DefaultItemSelected += (sender, item) =>
        {
            Log.Debug(StringDecoder.Lookup(-222780614) + item.GetName() + StringDecoder.Lookup(-222780563) + item.GetId());
            editedSettings.SetDefaultItem(item);
            form.SetModified(HasChanges());
        };
        form.SecondaryItemSelected += (sender, item) =>
        {
            Log.Debug(StringDecoder.Lookup(-222780571) + item.GetName() + StringDecoder.Lookup(-222780563) + item.GetId());
            editedSettings.SetSecondaryDefaultItem(item);
            form.SetModified(HasChanges());
        };
        form.ActivateClicked += OnActivateClicked;
        // Connect first cancels a running countdown, and that cancel also connects and refreshes
        // through CancelAutoStart. Otherwise it connects only when no session is open, and it
        // reloads settings only if the session is open afterwards.
        form.ConnectClicked += (sender, e) =>
        {
            Log.Debug(StringDecoder.Lookup(-222780432));
            if (countdownActive)
            {
                CancelAutoStart();
                return;
            }
            if (!session.IsOpen())
            {
                ConnectSession();
            }
            if (session.IsOpen())
            {
                RefreshSettings();
            }
        };
        form.SaveClicked += OnSaveClicked;
        form.ResetClicked += OnResetClicked;
        form.UtilityClicked += OnUtilityClicked;
        form.UtilityModeBClicked += OnUtilityModeBClicked;
        // After a Yes answer, runs the utility program from the program directory with one
        // argument and blocks this thread until it exits; any failure to start or run it is
        // ignored.
        form.UtilityModeAClicked += (sender, e) =>
        {
            DialogResult answer = MessageBox.Show(Messages.Message40(), Messages.Message01(), MessageBoxButtons.YesNo);
            if (answer == DialogResult.Yes)
            {
                try
                {
                    Process process = new Process();
                    process.StartInfo.FileName = Path.Combine(AutoStartRegistry.GetProgramDirectory(), StringDecoder.Lookup(-222781065));
                    process.StartInfo.Arguments = StringDecoder.Lookup(-222781118);
                    process.Start();
                    process.WaitForExit();
                }
                catch (Exception)
                {
                }
            }
        };
        form.FirstServiceStopClicked += OnFirstServiceStopClicked;
        form.FirstServiceStartClicked += OnFirstServiceStartClicked;
        form.SecondServiceStopClicked += OnSecondServiceStopClicked;
        form.SecondServiceStartClicked += OnSecondServiceStartClicked;
        form.StartDelayChanged += OnStartDelayChanged;
        form.StopDelayChanged += (sender, value) =>
        {
            Log.Debug(StringDecoder.Lookup(-222781304) + value);
            editedSettings.SetStopDelay(value);
            form.SetModified(HasChanges());
        };
        form.RetryCountChanged += (sender, value) =>
        {
            Log.Debug(StringDecoder.Lookup(-222781194) + value);
            editedSettings.SetRetryCount(value);
            form.SetModified(HasChanges());
        };
        // The chosen mode reaches the auto-start entry only when SaveSettings passes it to
        // ApplyAutoStart.
        form.AutoStartModeChanged += (sender, mode) =>
        {
            Log.Debug(StringDecoder.Lookup(-222781325) + mode);
            editedSettings.SetMode(mode);
            form.SetModified(HasChanges());
        };
        form.CultureChanged += OnCultureChanged;
        form.HelpClicked += OnHelpClicked;

        // Step 0: ends the whole run through CancelAutoStart when the runtime process is not
        // found. Otherwise it launches every entry read from the default domain's configuration
        // file, sleeping for the configured timeout after each entry and once more at the end; the
        // sleeps block the thread running the sequence. Because of its Pause and Resume pair,
        // ResumeSequence runs steps 1 onward in a nested RunSequenceFrom call before this step
        // returns.
        steps.Add(() =>
        {
            CheckRuntimeProcess();
            if (!runtimeAvailable)
            {
                CancelAutoStart();
                return;
            }
            PauseSequence();
            Guid id = editedSettings.GetDefaultItem().GetId();
            if (id != Guid.Empty && session != null)
            {
                string path = session.GetDomainPathById(id);
                if (!string.IsNullOrEmpty(path))
                {
                    IList<GuidPair> entries = ConfigReader.LoadEntries(path);
                    // launchedCount is set only when a path is found; with an empty default item
                    // or no path it keeps its earlier value.
                    launchedCount = entries.Count;
                    foreach (GuidPair entry in entries)
                    {
                        LaunchRegistry.Launch(entry.GetArchiveId(), entry.GetProgramId());
                        // The timeout goes to Thread.Sleep, which reads it as milliseconds, and it
                        // comes from settings, the saved values.
                        Thread.Sleep((int)settings.GetTimeout());
                    }
                    Thread.Sleep((int)settings.GetTimeout());
                }
            }
            ResumeSequence();
        });
        // Step 1: when step 0 launched anything, pauses and counts down from the stop delay, and
        // OnLaunchCountdown resumes at step 2 when the count reaches zero. With nothing launched
        // it returns without pausing, so step 2 follows at once.
        steps.Add(() =>
        {
            Log.Info(StringDecoder.Lookup(-222780134));
            if (launchedCount > 0)
            {
                PauseSequence();
                form.ShowCountdownState();
                countdownActive = true;
                countdown.AddHandler(OnLaunchCountdown);
                countdown.Start(Convert.ToInt32(settings.GetStopDelay()));
                return;
            }
            Log.Info(StringDecoder.Lookup(-222780035));
        });
        // Step 2 activates the default domain. It never pauses, so step 3 follows directly.
        steps.Add(ActivateDomain);
        // Step 3: when a secondary item is chosen, pauses and counts down from the value of
        // GetRetryCount, and OnSecondaryCountdown resumes at step 4. Without a secondary item the
        // run goes straight on to step 4, where CanLaunchSecondary then refuses.
        steps.Add(() =>
        {
            Log.Info(StringDecoder.Lookup(-222779994));
            if (editedSettings.GetSecondaryDefaultItem().GetId() != Guid.Empty)
            {
                PauseSequence();
                form.ShowCountdownState();
                countdownActive = true;
                countdown.AddHandler(OnSecondaryCountdown);
                countdown.Start(Convert.ToInt32(settings.GetRetryCount()));
                return;
            }
            Log.Info(StringDecoder.Lookup(-222779984));
        });
        // Step 4 is last, so when it returns RunSequenceFrom ends the run.
        steps.Add(LaunchSecondary);

        // An auto-started window opens minimized; the steps themselves start from the Shown event
        // through LoadSession.
        if (autoStart)
        {
            form.WindowState = FormWindowState.Minimized;
        }
        Application.Run(form);
    }

    /// <summary>
    /// Restores saved settings from the location built by AutoStartRegistry.BuildKeyPath, then
    /// picks the UI culture. A stored label becomes the thread's UI culture, and a name that
    /// CultureInfo rejects is only logged. With no label, the system UI language's two-letter code
    /// is kept as the label if the catalog has messages for it, and otherwise the catalog's default
    /// key is used. In that branch the thread culture itself is left unchanged.
    /// </summary>
    private void LoadCulture()
    {
        SqliteStateStore.RestoreFromSettings(AutoStartRegistry.BuildKeyPath(StringDecoder.Lookup(-222780366)), settings);
        if (!string.IsNullOrEmpty(settings.GetLabel()))
        {
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(settings.GetLabel());
            }
            catch (Exception ex)
            {
                Log.Error(StringDecoder.Lookup(-222780388), ex);
            }
        }
        else
        {
            // For example, a German system UI gives "de", which is kept only if the catalog has a
            // "de" entry.
            string language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            if (MessageCatalog.GetMessagesByKey().ContainsKey(language))
            {
                settings.SetLabel(language);
                return;
            }
            settings.SetLabel(MessageCatalog.GetDefaultKey());
        }
    }

    /// <summary>
    /// Always starts from step 0, dropping any earlier position.
    /// </summary>
    private void StartSequence()
    {
        Log.Info(StringDecoder.Lookup(-222780298) + steps.Count + StringDecoder.Lookup(-222780324));
        currentStep = 0;
        RunSequenceFrom(currentStep);
    }

    /// <summary>
    /// Runs steps from start until the end, or until a step sets sequencePaused. A pause leaves
    /// sequenceRunning true and currentStep on the pausing step, which ResumeSequence needs; only a
    /// run that reaches the end clears sequenceRunning. For example, if step 1 pauses for its
    /// countdown, the loop breaks with currentStep at 1, and the zero tick resumes at 2.
    /// </summary>
    private void RunSequenceFrom(int start)
    {
        int count = steps.Count;
        sequenceRunning = true;
        currentStep = start;
        while (currentStep < count)
        {
            Action step = steps[currentStep];
            step();
            // Checked only after the step returns, so a pause never interrupts a step partway, and
            // the step that paused is not repeated on resume.
            if (sequencePaused)
            {
                Log.Info(StringDecoder.Lookup(-222780249));
                break;
            }
            currentStep++;
        }
        // An aborted run also leaves the loop with sequencePaused false and currentStep past the
        // end, so it arrives here too.
        if (!sequencePaused)
        {
            sequenceRunning = false;
            Log.Info(StringDecoder.Lookup(-222780281));
        }
    }

    /// <summary>
    /// Has effect only while a run is in progress; outside a run the flag stays clear.
    /// </summary>
    private void PauseSequence()
    {
        Log.Info(StringDecoder.Lookup(-222780187));
        if (sequenceRunning)
        {
            sequencePaused = true;
        }
    }

    /// <summary>
    /// Continues after the step that paused, with a new RunSequenceFrom call on the current call
    /// stack. It does nothing unless a run is both running and paused.
    /// </summary>
    private void ResumeSequence()
    {
        Log.Info(StringDecoder.Lookup(-222780212));
        if (sequenceRunning && sequencePaused)
        {
            sequencePaused = false;
            RunSequenceFrom(currentStep + 1);
        }
    }

    /// <summary>
    /// Ends a run and any countdown through StopCountdown with abort set; nothing happens when
    /// neither is active.
    /// </summary>
    private void AbortSequence()
    {
        Log.Info(StringDecoder.Lookup(-222780206));
        if (sequenceRunning || countdownActive)
        {
            StopCountdown(true);
        }
    }

    /// <summary>
    /// Stops the countdown, then either aborts or continues the run. With abort, currentStep moves
    /// to steps.Count, so a RunSequenceFrom loop still on the stack exits after its current step.
    /// All three tick handlers are removed because the caller does not know which countdown is
    /// running. Without abort, the paused run resumes at its next step, which is how Activate skips
    /// a wait.
    /// </summary>
    private void StopCountdown(bool abort)
    {
        Log.Info(StringDecoder.Lookup(-222780104));
        if (sequenceRunning || countdownActive)
        {
            if (abort)
            {
                currentStep = steps.Count;
                sequenceRunning = false;
                sequencePaused = false;
            }
            if (countdownActive)
            {
                countdownActive = false;
                countdown.RemoveHandler(OnInitialCountdown);
                countdown.RemoveHandler(OnLaunchCountdown);
                countdown.RemoveHandler(OnSecondaryCountdown);
                countdown.Stop();
            }
            if (!abort)
            {
                ResumeSequence();
            }
        }
    }

    /// <summary>
    /// Tick handler for the step 1 countdown. Ticks are marshalled to the form's thread with
    /// BeginInvoke, which needs a window handle, so ticks that arrive before the handle exists are
    /// dropped. Each queued delegate rechecks countdownActive, because a cancel can run between the
    /// tick and the delegate.
    /// </summary>
    private void OnLaunchCountdown(object sender, int remaining)
    {
        if (!form.IsHandleCreated)
        {
            return;
        }
        // At zero, the idle state is shown only when no secondary item follows, since otherwise
        // step 3 starts another countdown right away; the run then resumes at step 2.
        if (remaining == 0)
        {
            form.BeginInvoke(new MethodInvoker(() =>
            {
                if (countdownActive)
                {
                    Log.Info(StringDecoder.Lookup(-222781037));
                    countdown.RemoveHandler(OnLaunchCountdown);
                    countdownActive = false;
                    if (editedSettings.GetSecondaryDefaultItem().GetId() == Guid.Empty)
                    {
                        form.ShowIdleState();
                    }
                    countdown.Stop();
                    ResumeSequence();
                }
            }));
            return;
        }
        // Other ticks put the remaining count into Message38's format and report it as status.
        form.BeginInvoke(new MethodInvoker(() =>
        {
            if (countdownActive)
            {
                string message = string.Format(Messages.Message38(), remaining);
                StatusMessage(this, message);
            }
        }));
    }

    /// <summary>
    /// Tick handler for the step 3 countdown. It follows the same pattern as OnLaunchCountdown,
    /// except that FinishSecondaryCountdown handles the zero tick.
    /// </summary>
    private void OnSecondaryCountdown(object sender, int remaining)
    {
        if (!form.IsHandleCreated)
        {
            return;
        }
        if (remaining == 0)
        {
            form.BeginInvoke(new MethodInvoker(FinishSecondaryCountdown));
            return;
        }
        form.BeginInvoke(new MethodInvoker(() =>
        {
            if (countdownActive)
            {
                string message = string.Format(Messages.Message05(), remaining);
                StatusMessage(this, message);
            }
        }));
    }

    /// <summary>
    /// Loading waits for Shown so the form has a window handle before any countdown starts, which
    /// the tick handlers require.
    /// </summary>
    private void OnFormShown(object sender, EventArgs e)
    {
        LoadSession();
    }

    /// <summary>
    /// Opens the database and shows the stored settings, then either starts the initial countdown
    /// or connects at once. The countdown is used only when auto-starting with a default item and a
    /// start delay above zero; with a delay of 0, for example, the steps start right after
    /// connecting. It checks settings, the saved values, not editedSettings.
    /// </summary>
    public void LoadSession()
    {
        Log.Info(StringDecoder.Lookup(-222779936));
        OpenDatabase();
        RefreshSettings();
        if (autoStart && settings.GetDefaultItem().GetId() != Guid.Empty && settings.GetStartDelay() > 0u)
        {
            StartInitialCountdown();
            return;
        }
        // Cleared here because Run starts it as true.
        countdownActive = false;
        ConnectAndStart();
    }

    /// <summary>
    /// Counts down from the saved start delay, and OnInitialCountdown starts the run at zero. It is
    /// used both at auto-start and when Activate is clicked with no domain active.
    /// </summary>
    private void StartInitialCountdown()
    {
        Log.Info(StringDecoder.Lookup(-222779915));
        form.ShowCountdownState();
        countdownActive = true;
        countdown.AddHandler(OnInitialCountdown);
        countdown.Start(Convert.ToInt32(settings.GetStartDelay()));
    }

    /// <summary>
    /// Connects, then reloads settings, which now includes the domain lists. The run starts only
    /// while autoStart is still set, so after CancelAutoStart this only connects.
    /// </summary>
    private void ConnectAndStart()
    {
        ConnectSession();
        RefreshSettings();
        if (autoStart)
        {
            StartSequence();
        }
    }

    /// <summary>
    /// Tick handler for the start-delay countdown, marshalled the same way as OnLaunchCountdown.
    /// </summary>
    private void OnInitialCountdown(object sender, int remaining)
    {
        if (!form.IsHandleCreated)
        {
            return;
        }
        if (remaining == 0)
        {
            form.BeginInvoke(new MethodInvoker(() =>
            {
                if (countdownActive)
                {
                    Log.Info(StringDecoder.Lookup(-222777753));
                    countdown.RemoveHandler(OnInitialCountdown);
                    countdownActive = false;
                    // Idle is shown only when no later countdown is expected: nothing was launched
                    // by an earlier run and no secondary item is chosen.
                    if (launchedCount == 0 && editedSettings.GetSecondaryDefaultItem().GetId() == Guid.Empty)
                    {
                        form.ShowIdleState();
                    }
                    countdown.Stop();
                    // A session that failed to open earlier is retried first, and ConnectAndStart
                    // then starts the run only if autoStart is still set. An open session starts
                    // the run regardless, as when Activate began this countdown.
                    if (!session.IsOpen())
                    {
                        ConnectAndStart();
                        return;
                    }
                    StartSequence();
                }
            }));
            return;
        }
        form.BeginInvoke(new MethodInvoker(() =>
        {
            if (countdownActive)
            {
                string message = string.Format(Messages.Message11(), remaining);
                StatusMessage(this, message);
            }
        }));
    }

    /// <summary>
    /// Looks for a running process by name; one or more matches set runtimeAvailable, and none
    /// clears it.
    /// </summary>
    private void CheckRuntimeProcess()
    {
        Process[] processes = Process.GetProcessesByName(StringDecoder.Lookup(-222779941));
        if (processes.Length > 0)
        {
            runtimeAvailable = true;
            Log.Debug(StringDecoder.Lookup(-222780887));
            return;
        }
        runtimeAvailable = false;
        Log.Debug(StringDecoder.Lookup(-222780903));
    }

    /// <summary>
    /// Sets noConflictingProcess from whether a process of another name is running, and tells the
    /// user in a message box when one is.
    /// </summary>
    private void CheckConflictingProcess()
    {
        Process[] processes = Process.GetProcessesByName(StringDecoder.Lookup(-222780856));
        if (processes.Length > 0)
        {
            MessageBox.Show(Messages.Message04(), Messages.Message01());
            noConflictingProcess = false;
            Log.Debug(StringDecoder.Lookup(-222780839));
            return;
        }
        noConflictingProcess = true;
        Log.Debug(StringDecoder.Lookup(-222780789));
    }

    /// <summary>
    /// Opens the database and reports any failure in a message box instead of throwing.
    /// AppException carries a logged flag, so an exception already logged elsewhere is not logged
    /// twice. When no connection results, the form is told the database is unavailable.
    /// </summary>
    private void OpenDatabase()
    {
        try
        {
            database.Open();
        }
        catch (AppException ex)
        {
            if (!ex.IsLogged())
            {
                Log.Error(ex.Message, ex);
                ex.SetLogged(true);
            }
            MessageBox.Show(ex.Message, Messages.Message01());
        }
        catch (Exception ex)
        {
            Log.Error(ex);
            MessageBox.Show(ex.Message, Messages.Message01());
        }
        if (database.GetConnection() == null)
        {
            form.SetDatabaseAvailable(false);
        }
    }

    /// <summary>
    /// Shows the connecting state and opens the session. Only AppException is caught, reported as
    /// status and as the disconnected state; any other exception propagates to the caller.
    /// </summary>
    private void ConnectSession()
    {
        form.ShowConnectingState();
        StatusMessage(this, Messages.Message07());
        try
        {
            session.Open();
            StatusMessage(this, Messages.Message06());
            form.ShowConnectedState();
        }
        catch (AppException ex)
        {
            if (!ex.IsLogged())
            {
                Log.Error(ex.Message, ex);
                ex.SetLogged(true);
            }
            StatusMessage(this, Messages.Message08());
            form.ShowDisconnectedState();
        }
    }

    /// <summary>
    /// Reloads both domain lists when the session is open, reads the auto-start mode from
    /// AutoStartRegistry, loads stored values into settings and selects the matching culture on the
    /// form. It then publishes settings and clears the modified mark. A store failure is reported
    /// as status, and the form still receives whatever settings holds.
    /// </summary>
    private void RefreshSettings()
    {
        Log.Debug(StringDecoder.Lookup(-222780676));
        if (session.IsOpen())
        {
            LoadDomains();
            LoadSecondaryDomains();
        }
        settings.SetMode(AutoStartRegistry.DetectMode(StringDecoder.Lookup(-222780366)));
        try
        {
            database.GetStore().LoadInto(settings);
            if (!string.IsNullOrEmpty(settings.GetLabel()))
            {
                // The label maps to a catalog entry whose kind is what the form's culture selector
                // uses; OnCultureChanged maps back the other way.
                MessageCatalog.MessageInfo info = null;
                if (MessageCatalog.GetMessagesByKey().TryGetValue(settings.GetLabel(), out info))
                {
                    form.SelectCulture(info.GetKind());
                }
            }
        }
        catch (AppException ex)
        {
            if (!ex.IsLogged())
            {
                Log.Error(ex.Message, ex);
                ex.SetLogged(true);
            }
            StatusMessage(this, ex.Message);
        }
        PublishSettings();
        form.SetModified(false);
    }

    /// <summary>
    /// Replaces the primary list with the session's domains, ordered by name with the default
    /// string comparer and so by the current culture's ordering, then hands the sorted list to the
    /// form.
    /// </summary>
    private void LoadDomains()
    {
        settings.GetItems().Clear();
        settings.SetItems(session.GetDomains());
        IEnumerable<DomainItem> sorted = settings.GetItems().OrderBy(item => item.GetName());
        settings.SetItems(sorted.ToList());
        DomainsLoaded(this, settings.GetItems());
    }

    /// <summary>
    /// Does the same as LoadDomains for the list from GetClockDomains, which feeds the secondary
    /// selector.
    /// </summary>
    private void LoadSecondaryDomains()
    {
        settings.GetSecondaryItems().Clear();
        settings.SetSecondaryItems(session.GetClockDomains());
        IEnumerable<DomainItem> sorted = settings.GetSecondaryItems().OrderBy(item => item.GetName());
        settings.SetSecondaryItems(sorted.ToList());
        SecondaryDomainsLoaded(this, settings.GetSecondaryItems());
    }

    /// <summary>
    /// Copies every pending edit into settings and persists it in three places: the auto-start
    /// entry for this executable, a new store record, and the key path that LoadCulture reads. On
    /// AppException, only the default item is restored to its value from before the copy; other
    /// copied fields keep their new values, and the modified mark stays as it was. Other exceptions
    /// are reported without any restore.
    /// </summary>
    private void SaveSettings()
    {
        Log.Debug(StringDecoder.Lookup(-222780727));
        DomainItem previous = settings.GetDefaultItem();
        try
        {
            settings.CopyFrom(editedSettings);
            AutoStartRegistry.ApplyAutoStart(StringDecoder.Lookup(-222780366), Application.ExecutablePath + StringDecoder.Lookup(-222780714), settings.GetMode());
            database.GetStore().InsertRecord(settings);
            SqliteStateStore.SaveToSettings(AutoStartRegistry.BuildKeyPath(StringDecoder.Lookup(-222780366)), settings);
            form.SetModified(false);
        }
        catch (AppException ex)
        {
            settings.SetDefaultItem(previous);
            if (!ex.IsLogged())
            {
                Log.Error(ex.Message, ex);
                ex.SetLogged(true);
            }
            StatusMessage(this, ex.Message);
        }
        catch (Exception ex)
        {
            Log.Error(ex.Message, ex);
            StatusMessage(this, ex.Message);
        }
    }

    /// <summary>
    /// Runs on close: aborts any run or countdown, deactivates the active domain, then closes the
    /// session and the database. All four share one try, so a failure in one skips the rest, and
    /// that failure is only logged and shown as status.
    /// </summary>
    public void OnFormClosing()
    {
        try
        {
            Log.Info(StringDecoder.Lookup(-222780633));
            AbortSequence();
            DeactivateDomain();
            session.Close();
            database.Close();
        }
        catch (Exception ex)
        {
            Log.Error(ex);
            StatusMessage(this, ex.Message);
        }
    }

    /// <summary>
    /// Outside a countdown, Activate toggles the domain, and only while a session is open.
    /// </summary>
    private void OnActivateClicked(object sender, EventArgs e)
    {
        Log.Debug(StringDecoder.Lookup(-222780584));
        if (countdownActive)
        {
            // During a countdown, Activate skips the wait: the countdown stops and a paused
            // sequence continues; otherwise the sequence starts from the first step, connecting
            // first if needed.
            bool resuming = sequenceRunning;
            // resuming is read before this call because StopCountdown(false) resumes a paused run,
            // which may finish and clear sequenceRunning.
            StopCountdown(false);
            if (resuming)
            {
                return;
            }
            if (!session.IsOpen())
            {
                ConnectAndStart();
                return;
            }
            StartSequence();
            return;
        }
        if (session.IsOpen())
        {
            ToggleDomain();
        }
    }

    /// <summary>
    /// With nothing active and a default item chosen, activation goes through the start-delay
    /// countdown and then the full run. With a domain active, it deactivates that domain. With
    /// neither, nothing happens.
    /// </summary>
    private void ToggleDomain()
    {
        if (activeDomain == null && editedSettings.GetDefaultItem().GetId() != Guid.Empty)
        {
            StartInitialCountdown();
            return;
        }
        if (activeDomain != null && activeDomain.GetId() != Guid.Empty)
        {
            DeactivateDomain();
        }
    }

    /// <summary>
    /// Step 2: checks the runtime process again, and cancels auto-start when the runtime is missing
    /// or no default item is chosen, which also aborts the run. The form shows the active state
    /// before the call and falls back to inactive on AppException; activeDomain is set only after a
    /// successful call.
    /// </summary>
    private void ActivateDomain()
    {
        Log.Info(StringDecoder.Lookup(-222780484));
        CheckRuntimeProcess();
        if (editedSettings.GetDefaultItem().GetId() == Guid.Empty || !runtimeAvailable)
        {
            CancelAutoStart();
            return;
        }
        try
        {
            form.ShowActiveState();
            session.ActivateDomain(editedSettings.GetDefaultItem().GetId());
            activeDomain = editedSettings.GetDefaultItem();
            StatusMessage(this, Messages.Message33() + activeDomain.GetName());
        }
        catch (AppException ex)
        {
            if (!ex.IsLogged())
            {
                Log.Error(ex.Message, ex);
                ex.SetLogged(true);
            }
            StatusMessage(this, ex.Message);
            form.ShowInactiveState();
        }
    }

    /// <summary>
    /// Does nothing when no domain is active. activeDomain is cleared only after the session call
    /// succeeds, so a failed deactivation leaves it set for a later try.
    /// </summary>
    private void DeactivateDomain()
    {
        if (activeDomain == null || activeDomain.GetId() == Guid.Empty)
        {
            return;
        }
        Log.Info(StringDecoder.Lookup(-222780543));
        try
        {
            session.DeactivateDomain(activeDomain.GetId());
            StatusMessage(this, Messages.Message36() + activeDomain.GetName());
            activeDomain = null;
            form.ShowInactiveState();
        }
        catch (AppException ex)
        {
            if (!ex.IsLogged())
            {
                Log.Error(ex.Message, ex);
                ex.SetLogged(true);
            }
            StatusMessage(this, ex.Message);
        }
    }

    /// <summary>
    /// Step 4: launches the secondary item with the fixed AppPaths.LogGuid as its second id, once
    /// CanLaunchSecondary allows it. The status line repeats the active primary domain's name.
    /// </summary>
    private void LaunchSecondary()
    {
        Log.Debug(StringDecoder.Lookup(-222780444));
        if (!CanLaunchSecondary())
        {
            return;
        }
        try
        {
            LaunchRegistry.Launch(editedSettings.GetSecondaryDefaultItem().GetId(), AppPaths.LogGuid);
            form.ShowActiveState();
            if (activeDomain != null)
            {
                StatusMessage(this, Messages.Message33() + activeDomain.GetName());
            }
        }
        catch (AppException ex)
        {
            if (!ex.IsLogged())
            {
                Log.Error(ex.Message, ex);
                ex.SetLogged(true);
            }
            StatusMessage(this, ex.Message);
        }
    }

    /// <summary>
    /// Needs both default items and a runtime found by the last check. The conflicting-process
    /// check runs last, so its message box appears only when every other condition passes.
    /// </summary>
    private bool CanLaunchSecondary()
    {
        bool canLaunch = false;
        if (editedSettings.GetDefaultItem().GetId() != Guid.Empty && editedSettings.GetSecondaryDefaultItem().GetId() != Guid.Empty && runtimeAvailable)
        {
            CheckConflictingProcess();
            if (noConflictingProcess)
            {
                canLaunch = true;
            }
        }
        return canLaunch;
    }

    /// <summary>
    /// Turns off auto-start for the rest of this process, aborts the run, and shows the state that
    /// remains: active domain, open session or idle. It then connects if needed and reloads
    /// settings, so a Connect click during a countdown ends up connected.
    /// </summary>
    private void CancelAutoStart()
    {
        autoStart = false;
        AbortSequence();
        form.ShowAbortedState();
        if (activeDomain != null)
        {
            form.ShowActiveState();
            StatusMessage(this, Messages.Message33() + activeDomain.GetName());
        }
        else if (session.IsOpen())
        {
            form.ShowInactiveState();
            StatusMessage(this, Messages.Message06());
        }
        else
        {
            form.ShowIdleState();
        }
        if (!session.IsOpen())
        {
            ConnectSession();
        }
        if (session.IsOpen())
        {
            RefreshSettings();
        }
    }

    private void OnSaveClicked(object sender, EventArgs e)
    {
        Log.Debug(StringDecoder.Lookup(-222780462));
        SaveSettings();
    }

    /// <summary>
    /// Discards pending edits by copying settings over editedSettings and showing them on the form
    /// again.
    /// </summary>
    private void OnResetClicked(object sender, EventArgs e)
    {
        Log.Debug(StringDecoder.Lookup(-222781385));
        editedSettings.CopyFrom(settings);
        PublishSettings();
        form.SetModified(false);
    }

    /// <summary>
    /// Maps the chosen level to a catalog key. A new key is stored in both settings objects, saved,
    /// and applied by restarting. SaveSettings copies all of editedSettings, so any other unsaved
    /// edits are saved along with the culture. An unknown level or the current key does nothing.
    /// </summary>
    private void OnCultureChanged(object sender, MessageCatalog.MessageLevel level)
    {
        Log.Debug(StringDecoder.Lookup(-222781412));
        string key = string.Empty;
        if (MessageCatalog.GetMessagesByKind().TryGetValue(level, out key) && key != settings.GetLabel())
        {
            settings.SetLabel(key);
            editedSettings.SetLabel(key);
            SaveSettings();
            Restart();
        }
    }

    /// <summary>
    /// Starts a new instance of this executable before closing the form; the close then runs
    /// OnFormClosing, which ends any run and deactivates the domain.
    /// </summary>
    private void Restart()
    {
        Process.Start(Application.ExecutablePath);
        form.Close();
    }

    /// <summary>
    /// The start delay takes effect only after it is saved, because LoadSession and
    /// StartInitialCountdown both read settings.
    /// </summary>
    private void OnStartDelayChanged(object sender, uint value)
    {
        Log.Debug(StringDecoder.Lookup(-222781266) + value);
        editedSettings.SetStartDelay(value);
        form.SetModified(HasChanges());
    }

    /// <summary>
    /// Opens the help file named by the current label's catalog entry, found in the data directory.
    /// A missing directory or file is reported in a message box, a failure to open the file is only
    /// logged, and a label not in the catalog does nothing.
    /// </summary>
    private void OnHelpClicked(object sender, EventArgs e)
    {
        Log.Debug(StringDecoder.Lookup(-222781141));
        MessageCatalog.MessageInfo info = null;
        if (MessageCatalog.GetMessagesByKey().TryGetValue(settings.GetLabel(), out info))
        {
            string directory = AutoStartRegistry.GetDataDirectory();
            if (string.IsNullOrEmpty(directory))
            {
                MessageBox.Show(Messages.Message29(), Messages.Message01());
                return;
            }
            string file = Path.Combine(directory, info.GetText());
            if (File.Exists(file))
            {
                try
                {
                    Process.Start(file);
                }
                catch (Exception ex)
                {
                    Log.Error(StringDecoder.Lookup(-222781178), ex);
                }
            }
            else
            {
                string message = string.Format(Messages.Message28(), file);
                MessageBox.Show(message, Messages.Message01());
            }
        }
    }

    /// <summary>
    /// Pushes the saved values, not the pending ones, to the form through its events.
    /// </summary>
    private void PublishSettings()
    {
        DefaultItemChanged(this, settings.GetDefaultItem());
        SecondaryDefaultItemChanged(this, settings.GetSecondaryDefaultItem());
        StartDelayChanged(this, settings.GetStartDelay());
        StopDelayChanged(this, settings.GetStopDelay());
        RetryCountChanged(this, settings.GetRetryCount());
        AutoStartModeChanged(this, settings.GetMode());
    }

    /// <summary>
    /// True when SameAs finds editedSettings different from settings; this result drives the form's
    /// modified mark.
    /// </summary>
    private bool HasChanges()
    {
        return !editedSettings.SameAs(settings);
    }

    /// <summary>
    /// Like the Mode A and Mode B handlers, runs the utility named by the same lookup after a Yes
    /// answer, here without arguments. It waits for the utility to exit and ignores any failure.
    /// </summary>
    private void OnUtilityClicked(object sender, EventArgs e)
    {
        DialogResult answer = MessageBox.Show(Messages.Message39(), Messages.Message01(), MessageBoxButtons.YesNo);
        if (answer == DialogResult.Yes)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = Path.Combine(AutoStartRegistry.GetProgramDirectory(), StringDecoder.Lookup(-222781065));
                process.Start();
                process.WaitForExit();
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Mode B variant: the same program with a different argument, and this thread is blocked until
    /// it exits.
    /// </summary>
    private void OnUtilityModeBClicked(object sender, EventArgs e)
    {
        DialogResult answer = MessageBox.Show(Messages.Message43(), Messages.Message01(), MessageBoxButtons.YesNo);
        if (answer == DialogResult.Yes)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = Path.Combine(AutoStartRegistry.GetProgramDirectory(), StringDecoder.Lookup(-222781065));
                process.StartInfo.Arguments = StringDecoder.Lookup(-222781099);
                process.Start();
                process.WaitForExit();
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Compares the name against every installed service with string.Equals, which is ordinal and
    /// case-sensitive.
    /// </summary>
    public bool IsServiceInstalled(string serviceName)
    {
        return ServiceController.GetServices().Any(service => service.ServiceName.Equals(serviceName));
    }

    /// <summary>
    /// After checking the service exists and the user agrees, runs an external command with the
    /// service name appended to its arguments and waits for it to exit; if that process cannot be
    /// started, the handler returns silently. It then waits up to 60 seconds for the service to
    /// report Running, with the form marked busy. An inaccessible service and the timeout both show
    /// Message53.
    /// </summary>
    private void OnFirstServiceStartClicked(object sender, EventArgs e)
    {
        if (!IsServiceInstalled(Messages.Message47()))
        {
            MessageBox.Show(Messages.Message49(), Messages.Message01(), MessageBoxButtons.OK);
            return;
        }
        DialogResult answer = MessageBox.Show(Messages.Message41(), Messages.Message01(), MessageBoxButtons.YesNo);
        if (answer == DialogResult.Yes)
        {
            Process process = new Process();
            process.StartInfo.FileName = StringDecoder.Lookup(-222781015);
            process.StartInfo.Arguments = StringDecoder.Lookup(-222781024) + Messages.Message47();
            process.StartInfo.Verb = StringDecoder.Lookup(-222781005);
            try
            {
                process.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return;
            }
            process.WaitForExit();
            try
            {
                form.SetBusy(true);
                ServiceController controller = new ServiceController();
                // Hours, minutes, seconds: 60 seconds in total.
                TimeSpan timeout = new TimeSpan(0, 0, 60);
                controller.ServiceName = Messages.Message47();
                controller.WaitForStatus(ServiceControllerStatus.Running, timeout);
                form.SetBusy(false);
                if (controller.Status == ServiceControllerStatus.Running)
                {
                    MessageBox.Show(Messages.Message52(), Messages.Message01(), MessageBoxButtons.OK);
                }
                else
                {
                    string message = Messages.Message50() + controller.Status.ToString(StringDecoder.Lookup(-222781049));
                    MessageBox.Show(message, Messages.Message01(), MessageBoxButtons.OK);
                }
            }
            catch (InvalidOperationException)
            {
                form.SetBusy(false);
                MessageBox.Show(Messages.Message53(), Messages.Message01(), MessageBoxButtons.OK);
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                form.SetBusy(false);
                MessageBox.Show(Messages.Message53(), Messages.Message01(), MessageBoxButtons.OK);
            }
            form.SetBusy(false);
        }
    }

    /// <summary>
    /// Mirrors the start handler with a different argument prefix. It waits for Stopped and reports
    /// with Message55, Message51 or Message54.
    /// </summary>
    private void OnFirstServiceStopClicked(object sender, EventArgs e)
    {
        if (!IsServiceInstalled(Messages.Message47()))
        {
            MessageBox.Show(Messages.Message49(), Messages.Message01(), MessageBoxButtons.OK);
            return;
        }
        DialogResult answer = MessageBox.Show(Messages.Message44(), Messages.Message01(), MessageBoxButtons.YesNo);
        if (answer == DialogResult.Yes)
        {
            Process process = new Process();
            process.StartInfo.FileName = StringDecoder.Lookup(-222781015);
            process.StartInfo.Arguments = StringDecoder.Lookup(-222781025) + Messages.Message47();
            process.StartInfo.Verb = StringDecoder.Lookup(-222781005);
            try
            {
                process.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return;
            }
            process.WaitForExit();
            try
            {
                form.SetBusy(true);
                ServiceController controller = new ServiceController();
                TimeSpan timeout = new TimeSpan(0, 0, 60);
                controller.ServiceName = Messages.Message47();
                controller.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                form.SetBusy(false);
                if (controller.Status == ServiceControllerStatus.Stopped)
                {
                    MessageBox.Show(Messages.Message55(), Messages.Message01(), MessageBoxButtons.OK);
                }
                else
                {
                    string message = Messages.Message51() + controller.Status.ToString(StringDecoder.Lookup(-222781049));
                    MessageBox.Show(message, Messages.Message01(), MessageBoxButtons.OK);
                }
            }
            catch (InvalidOperationException)
            {
                form.SetBusy(false);
                MessageBox.Show(Messages.Message54(), Messages.Message01(), MessageBoxButtons.OK);
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                form.SetBusy(false);
                MessageBox.Show(Messages.Message54(), Messages.Message01(), MessageBoxButtons.OK);
            }
            form.SetBusy(false);
        }
    }

    /// <summary>
    /// Same flow as OnFirstServiceStartClicked, for the service named by Message48.
    /// </summary>
    private void OnSecondServiceStartClicked(object sender, EventArgs e)
    {
        if (!IsServiceInstalled(Messages.Message48()))
        {
            MessageBox.Show(Messages.Message49(), Messages.Message01(), MessageBoxButtons.OK);
            return;
        }
        DialogResult answer = MessageBox.Show(Messages.Message42(), Messages.Message01(), MessageBoxButtons.YesNo);
        if (answer == DialogResult.Yes)
        {
            Process process = new Process();
            process.StartInfo.FileName = StringDecoder.Lookup(-222781015);
            process.StartInfo.Arguments = StringDecoder.Lookup(-222781024) + Messages.Message48();
            process.StartInfo.Verb = StringDecoder.Lookup(-222781005);
            try
            {
                process.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return;
            }
            process.WaitForExit();
            try
            {
                form.SetBusy(true);
                ServiceController controller = new ServiceController();
                TimeSpan timeout = new TimeSpan(0, 0, 60);
                controller.ServiceName = Messages.Message48();
                controller.WaitForStatus(ServiceControllerStatus.Running, timeout);
                form.SetBusy(false);
                if (controller.Status == ServiceControllerStatus.Running)
                {
                    MessageBox.Show(Messages.Message52(), Messages.Message01(), MessageBoxButtons.OK);
                }
                else
                {
                    string message = Messages.Message50() + controller.Status.ToString(StringDecoder.Lookup(-222781049));
                    MessageBox.Show(message, Messages.Message01(), MessageBoxButtons.OK);
                }
            }
            catch (InvalidOperationException)
            {
                form.SetBusy(false);
                MessageBox.Show(Messages.Message53(), Messages.Message01(), MessageBoxButtons.OK);
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                form.SetBusy(false);
                MessageBox.Show(Messages.Message53(), Messages.Message01(), MessageBoxButtons.OK);
            }
            form.SetBusy(false);
        }
    }

    /// <summary>
    /// Same flow as OnFirstServiceStopClicked, for the service named by Message48.
    /// </summary>
    private void OnSecondServiceStopClicked(object sender, EventArgs e)
    {
        if (!IsServiceInstalled(Messages.Message48()))
        {
            MessageBox.Show(Messages.Message49(), Messages.Message01(), MessageBoxButtons.OK);
            return;
        }
        DialogResult answer = MessageBox.Show(Messages.Message45(), Messages.Message01(), MessageBoxButtons.YesNo);
        if (answer == DialogResult.Yes)
        {
            Process process = new Process();
            process.StartInfo.FileName = StringDecoder.Lookup(-222781015);
            process.StartInfo.Arguments = StringDecoder.Lookup(-222781025) + Messages.Message48();
            process.StartInfo.Verb = StringDecoder.Lookup(-222781005);
            try
            {
                process.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return;
            }
            process.WaitForExit();
            try
            {
                form.SetBusy(true);
                ServiceController controller = new ServiceController();
                TimeSpan timeout = new TimeSpan(0, 0, 60);
                controller.ServiceName = Messages.Message48();
                controller.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                form.SetBusy(false);
                if (controller.Status == ServiceControllerStatus.Stopped)
                {
                    MessageBox.Show(Messages.Message55(), Messages.Message01(), MessageBoxButtons.OK);
                }
                else
                {
                    string message = Messages.Message51() + controller.Status.ToString(StringDecoder.Lookup(-222781049));
                    MessageBox.Show(message, Messages.Message01(), MessageBoxButtons.OK);
                }
            }
            catch (InvalidOperationException)
            {
                form.SetBusy(false);
                MessageBox.Show(Messages.Message54(), Messages.Message01(), MessageBoxButtons.OK);
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                form.SetBusy(false);
                MessageBox.Show(Messages.Message54(), Messages.Message01(), MessageBoxButtons.OK);
            }
            form.SetBusy(false);
        }
    }

    /// <summary>
    /// Handles the zero tick of the step 3 countdown on the form's thread. Unlike the other zero
    /// handlers, it does not switch the form to idle, and step 4 follows at once.
    /// </summary>
    private void FinishSecondaryCountdown()
    {
        // A cancel between the tick and this call clears countdownActive, and then nothing is
        // resumed.
        if (countdownActive)
        {
            Log.Info(StringDecoder.Lookup(-222777812));
            countdown.RemoveHandler(OnSecondaryCountdown);
            countdownActive = false;
            countdown.Stop();
            ResumeSequence();
        }
    }
}
