/*
 * Drives the installer window from the bootstrapper engine's callbacks and the command-line
 * switches. The constructor parses the switches into Option and subscribes to the detect, plan,
 * apply and progress events. Each package detection matching this OS records the package state and
 * queues ChoosePlan, which starts an install or uninstall plan or offers the matching button. Plan
 * completion starts Apply, progress fills ProgressValue and ProgressLabelString, and
 * OnApplyComplete writes the final text and may shut the dispatcher down. While the process named
 * by RecoveryExeName runs, an install waits for it to exit and restarts after a two-second timer.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Globalization;
 using System.Threading;

namespace Examples.Bootstrapper
{
    using System.Collections;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Resources;

    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Compared exactly and case-sensitively with Process.ProcessName, which carries no .exe
        /// extension.
        /// </summary>
        private const string RecoveryExeName = "Zeppelin";
        /// <summary>
        /// One-shot delay between the watched process exiting and the automatic install; AutoReset
        /// is false, so each Start fires Elapsed once.
        /// </summary>
        private readonly System.Timers.Timer ClosingTimer;
        /// <summary>
        /// Named manual-reset event, created unsignaled or opened if it already exists; a named
        /// kernel object is visible to other processes while any handle to it is open, and only a
        /// successful non-upgrade install closes this one.
        /// </summary>
        private static EventWaitHandle _sEvent;
        /// <summary>
        /// Starts as Visibility.Visible, the enum's zero value, unless the silent switch is given;
        /// a successful apply exits when it is Hidden.
        /// </summary>
        private Visibility _silent;
        private bool _hideMainWindow;
        private string _mainBodyText;
        private int _statusCode;
        private bool _guiIsActive;
        private int _progressValue;
        private string _progressLabelString;
        private bool _programState;
        private bool _currentlyUpdating;
        private bool _exeRunning;
        private bool _isThinking;
        private bool _installButtonEnabled;
        private bool _installButtonVisibility;
        private bool _uninstallButtonEnabled;
        private bool _uninstallButtonVisibility;
        private bool _closeEnabled;
        /// <summary>
        /// Set only by CheckOs when it accepts a service pack 3 system on version 5.x; it makes
        /// OnDetectPackageComplete look for the XP package instead of the 64-bit or x86 one.
        /// </summary>
        private bool _isXp;
        /// <summary>
        /// Raised by OnApplicationHasClosed after the watched process exits; InstallExecute
        /// attaches the handler, and both that handler and ExitExecute remove it, so exiting while
        /// waiting cancels the automatic install.
        /// </summary>
        private event ApplicationRunningEventHandler ApplicationHasClosedEvent;
        /// <summary>
        /// Raised by SetCloseButtonState; MainView attaches handlers that grey or re-enable the
        /// system-menu Close item and detach themselves after their first call.
        /// </summary>
        internal static EventHandler DisableClose;
        internal static EventHandler EnableClose;
        /// <summary>
        /// ChoosePlan launch stored when the matching package is detected before the window is
        /// active; MainViewModel_PropertyChanged runs it when GUIIsActive is raised.
        /// </summary>
        private Action GUIIsActiveAction;
        private RelayCommand installCommand;
        private RelayCommand uninstallCommand;
        private RelayCommand exitCommand;

        public MainViewModel(BootstrapperApplication bootstrapper)
        {
            Option = new Option(bootstrapper.Command.GetCommandLineArgs());
            // A silent command line hides the window; Option also turns every silent switch into
            // an install.
            if (Option.Silent)
                Silent = Visibility.Hidden;
            ClosingTimer = new System.Timers.Timer(2000) {AutoReset = false};
            IsThinking = false;
            HideMainWindow = false;
            InstallButtonEnabled = true;
            UninstallButtonEnabled = true;
            CloseEnabled = true;
            // This change is raised before MainViewModel_PropertyChanged is subscribed, so it
            // cannot run GUIIsActiveAction.
            GUIIsActive = false;
            Bootstrapper = bootstrapper;
            Bootstrapper.ApplyComplete += OnApplyComplete;
            Bootstrapper.DetectPackageComplete += OnDetectPackageComplete;
            Bootstrapper.PlanComplete += OnPlanComplete;
            Bootstrapper.DetectRelatedBundle += OnDetectRelatedBundleComplete;
            Bootstrapper.CacheAcquireProgress += Bootstrapper_CacheAcquireProgress;
            Bootstrapper.ExecuteProgress += Bootstrapper_ExecuteProgress;
            // Lets a deferred ChoosePlan start once Run sets GUIIsActive to true.
            PropertyChanged += MainViewModel_PropertyChanged;
            bool createdNew;
            // If the named event already exists, it is opened and the initial-state argument has
            // no effect.
            _sEvent = new EventWaitHandle(false, EventResetMode.ManualReset, "bwrecoveryinstaller#startup", out createdNew);
           
        }
        
        public RelatedOperation DetectedScenario { get; set; }
        public Option Option { get; set; }
        /// <summary>
        /// Set from the OS-matching package's detect callback; in ChoosePlan, Present offers
        /// uninstall and any other state offers install.
        /// </summary>
        private PackageState RecoveryPackageState { get; set; }
        public BootstrapperApplication Bootstrapper { get; private set; }

        public Visibility Silent
        {
            get { return _silent; }
            set
            {
                _silent = value;
                RaisePropertyChanged("Silent");
            }
        }

        public bool HideMainWindow
        {
            get { return _hideMainWindow; }
            set
            {
                _hideMainWindow = value;
                RaisePropertyChanged("HideMainWindow");
            }
        }

        public string MainBodyText
        {
            get { return _mainBodyText; }
            set
            {
                _mainBodyText = value;
                RaisePropertyChanged("MainBodyText");
            }
        }

        public int StatusCode
        {
            get { return _statusCode; }
            set
            {
                _statusCode = value;
                RaisePropertyChanged("StatusCode");
            }
        }

        public bool GUIIsActive
        {
            get { return _guiIsActive; }
            set
            {
                _guiIsActive = value;
                RaisePropertyChanged("GUIIsActive");
            }
        }

        public int ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                RaisePropertyChanged("ProgressValue");
            }
        }

        public string ProgressLabelString
        {
            get { return _progressLabelString; }
            set
            {
                // Compared first because Bootstrapper_ExecuteProgress assigns a label on every
                // progress callback, so repeating the same text raises no notification.
                if (_progressLabelString != value)
                {
                    _progressLabelString = value;
                    RaisePropertyChanged("ProgressLabelString");
                }
            }
        }

        /// <summary>
        /// True for install and false for uninstall; it chooses the progress label and the success
        /// text. The setter raises no notification, and the methods here write the field directly.
        /// </summary>
        public bool ProgramState
        {
            get { return _programState; }
            set { _programState = value; }
        }

        public bool CurrentlyUpdating
        {
            get { return _currentlyUpdating; }
            set
            {
                _currentlyUpdating = value;
                RaisePropertyChanged("CurrentlyUpdating");
            }
        }

        public bool ExeRunning
        {
            get { return _exeRunning; }
            set
            {
                _exeRunning = value;
                RaisePropertyChanged("ExeRunning");
            }
        }

        public bool IsThinking
        {
            get { return _isThinking; }
            set
            {
                _isThinking = value;
                RaisePropertyChanged("IsThinking");
            }
        }

        public bool InstallButtonEnabled
        {
            get { return _installButtonEnabled; }
            set
            {
                _installButtonEnabled = value;
                RaisePropertyChanged("InstallButtonEnabled");
            }
        }

        public bool InstallButtonVisibility
        {
            get { return _installButtonVisibility; }
            set
            {
                _installButtonVisibility = value;
                RaisePropertyChanged("InstallButtonVisibility");
            }
        }

        public bool UninstallButtonEnabled
        {
            get { return _uninstallButtonEnabled; }
            set
            {
                _uninstallButtonEnabled = value;
                RaisePropertyChanged("UninstallButtonEnabled");
            }
        }

        public bool UninstallButtonVisibility
        {
            get { return _uninstallButtonVisibility; }
            set
            {
                _uninstallButtonVisibility = value;
                RaisePropertyChanged("UninstallButtonVisibility");
            }
        }

        public bool CloseEnabled
        {
            get { return _closeEnabled; }
            set
            {
                _closeEnabled = value;
                RaisePropertyChanged("CloseEnabled");
            }
        }

        private delegate void ApplicationRunningEventHandler();

        /// <summary>
        /// Starts an install or waits for the watched process. With CurrentlyUpdating set, Close is
        /// disabled first and the body text set by ChoosePlan is kept. If the process runs, the
        /// install button stays hidden, Close is re-enabled and a pool thread polls until it exits,
        /// after which ClosingTimer_Elapsed plans the install. Otherwise Engine.Plan starts the
        /// sequence that continues in OnPlanComplete.
        /// </summary>
        private void InstallExecute()
        {
            if (CurrentlyUpdating)
            {
                // Prevent Close sneaking through on top of a restart dialog
                SetCloseButtonState(false);
            }

            IsThinking = true;
            InstallButtonEnabled = false;
            InstallButtonVisibility = false;
            _programState = true;
            CloseEnabled = false;
            if (!CurrentlyUpdating)
                MainBodyText = MainResource.PCI_002_01;
            ProgressLabelString = MainResource.PCI_002_02;
            ExeRunning = IsExeRunning();
            if (ExeRunning)
            {
                MainBodyText = MainResource.PCI_013_01;
                IsThinking = false;
                CloseEnabled = true;
                
                // Attached before the worker is queued, so a handler is in place when the exit is
                // detected.
                ApplicationHasClosedEvent += MainViewModel_ApplicationHasClosed;
                // Launch a background thread to wait for the process to end
                ThreadPool.QueueUserWorkItem(OnApplicationHasClosed);
            }
            else
            {
                // Prevent Close sneaking through on top of an install dialog
                SetCloseButtonState(false);

                Bootstrapper.Engine.Plan(LaunchAction.Install);
            }
        }

        /// <summary>
        /// Mirrors InstallExecute for removal. When the watched process is running, it only shows a
        /// message and re-enables Close: no wait or retry follows, and the uninstall button stays
        /// hidden.
        /// </summary>
        private void UninstallExecute()
        {
            IsThinking = true;
            MainBodyText = MainResource.PCI_006_01;
            UninstallButtonEnabled = false;
            UninstallButtonVisibility = false;
            _programState = false;
            CloseEnabled = false;
            ExeRunning = IsExeRunning();
            if (ExeRunning)
            {
                MainBodyText = MainResource.PCI_011_01;
                IsThinking = false;
                CloseEnabled = true;
            }
            else
            {
                // Prevent Close sneaking through on top of an uninstall dialog
                SetCloseButtonState(false);

                ProgressLabelString = MainResource.PCI_002_02;

                Bootstrapper.Engine.Plan(LaunchAction.Uninstall);
            }
        }

        /// <summary>
        /// Shutting down the dispatcher ends Dispatcher.Run in WixBa.Run, which then calls
        /// Engine.Quit(0). Removing the handler first keeps a pending process-exit wait from
        /// starting an install.
        /// </summary>
        private void ExitExecute()
        {
            ApplicationHasClosedEvent -= MainViewModel_ApplicationHasClosed;
            WixBa.BootstrapperDispatcher.InvokeShutdown();
        }

        /// <summary>
        /// True offers install (text plus install button) and false offers uninstall; only the
        /// chosen side's button flags change.
        /// </summary>
        public void InstallSwitch(bool installState)
        {
            if (installState)
            {
                MainBodyText = MainResource.PCI_001_01;
                InstallButtonEnabled = true;
                InstallButtonVisibility = true;
            }
            else
            {
                MainBodyText = MainResource.PCI_005_01;

                UninstallButtonEnabled = true;
                UninstallButtonVisibility = true;
            }
        }

        /// <summary>
        /// Returns true for NT version 6 or later, and for version 5.x with x not 0 when the
        /// service pack string contains "3". For example, 5.1 with "Service Pack 3" returns true
        /// and sets _isXp, while 5.1 with "Service Pack 2", or 5.0, returns false. It runs on every
        /// package detection and never clears _isXp.
        /// </summary>
        private bool CheckOs()
        {
            var os = Environment.OSVersion;
            var version = os.Version;
            var xp = false;
            var vista = false;

            if (os.Platform == PlatformID.Win32NT)
            {
                if (version.Major == 5)
                {
                    if (version.Minor != 0)
                    {
                        // XP
                        xp = true;
                    }
                }
                else if (version.Major >= 6)
                {
                    // Vista and above
                    vista = true;
                }
            }
            if (xp && os.ServicePack.Contains("3"))
            {
                vista = true;
                _isXp = true;
            }
            return vista;
        }

        /// <summary>
        /// Formats StatusCode as uppercase hex into the PCI_012_01 template. 1603 gives "0x643",
        /// and -1 gives "0xFFFFFFFF" because int hex formatting shows the two's-complement bits.
        /// </summary>
        public string ApplyFailMessage
        {
            get
            {
                var hex = string.Format(CultureInfo.CurrentCulture,"0x{0:X}", StatusCode);
                return string.Format(CultureInfo.CurrentCulture,MainResource.PCI_012_01, hex);
            }
        }

        /// <summary>
        /// Runs on a pool thread; the argument is the queued state and is ignored. An uninstall
        /// request from the switch or the engine action wins over install. Under an upgrade
        /// relation it uninstalls hidden; otherwise it offers the uninstall button unless the
        /// watched process runs. The install switch starts an install at once. With neither, the
        /// detected package state picks the button.
        /// </summary>
        public void ChoosePlan(object dummy)
        {
            if (Option.Uninstall || Bootstrapper.Command.Action == LaunchAction.Uninstall)
            {
                if (Bootstrapper.Command.Relation == RelationType.Upgrade)
                {
                    Silent = Visibility.Hidden;
                    UninstallExecute();
                }
                else
                {
                    ExeRunning = IsExeRunning();
                    if (ExeRunning)
                    {
                        MainBodyText = MainResource.PCI_011_01;
                        CloseEnabled = true;
                    }
                    else
                        InstallSwitch(false);
                }
            }
            else if (Option.Install)
            {
                MainBodyText = MainResource.PCI_010_01;
                // Set before InstallExecute, so it disables Close at once and keeps the PCI_010_01
                // text instead of PCI_002_01.
                CurrentlyUpdating = true;
                InstallExecute();
            }
            else
            {
                ExeRunning = IsExeRunning();
                if (ExeRunning)
                {
                    MainBodyText = MainResource.PCI_011_01;
                    CloseEnabled = true;
                }
                else
                    InstallSwitch(RecoveryPackageState != PackageState.Present);
            }
        }

        /// <summary>
        /// A match counts as running only if its main window handle is nonzero, so a matching
        /// process without a main window reads as not running.
        /// </summary>
        private static bool IsExeRunning()
        {
            if (FindProcess(RecoveryExeName).Handle != IntPtr.Zero)
                return true;
            return false;
        }

        /// <summary>
        /// Wraps the MainWindowHandle of the first process with exactly this name. With no match,
        /// or if listing the processes throws, the result keeps IntPtr.Zero.
        /// </summary>
        private static Win32Window FindProcess(string name)
        {
            var result = new Win32Window(IntPtr.Zero);
            try
            {
                foreach (var process in System.Diagnostics.Process.GetProcesses())
                {
                    if (process.ProcessName != name) continue;
                    result = new Win32Window(process.MainWindowHandle);
                    break;
                }
            }
            catch
            {
                
            }
            return result;
        }

        /// <summary>
        /// Raises the static event on every attached view, passing this view model and null args;
        /// with no subscriber nothing happens.
        /// </summary>
        private void SetCloseButtonState(bool state)
        {
            if (state == false)
            {
                if (DisableClose != null)
                    DisableClose(this, null);
            }
            else
            {
                if (EnableClose != null)
                    EnableClose(this, null);
            }
        }
        #region Commands

        public RelayCommand InstallCommand
        {
            get { return installCommand ?? (installCommand = new RelayCommand(InstallExecute)); }
        }

        public RelayCommand UninstallCommand
        {
            get { return uninstallCommand ?? (uninstallCommand = new RelayCommand(UninstallExecute)); }
        }

        public RelayCommand ExitCommand
        {
            get { return exitCommand ?? (exitCommand = new RelayCommand(ExitExecute)); }
        }
        #endregion
        #region Bootstrapper event handlers

        /// <summary>
        /// Uses ProgressPercentage, not OverallPercentage. The label has three cases: PCI_003_01
        /// for a plain install, PCI_010_02 when CurrentlyUpdating, and PCI_007_01 for uninstall.
        /// </summary>
        private void Bootstrapper_ExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            ProgressValue = e.ProgressPercentage;

            if (ProgramState)
                ProgressLabelString = !CurrentlyUpdating ? MainResource.PCI_003_01 : MainResource.PCI_010_02;
            else
                ProgressLabelString = MainResource.PCI_007_01;
        }

        private void Bootstrapper_CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            // Cache and execute progress share ProgressValue, so whichever phase reported last
            // sets the bar.
            ProgressValue = e.OverallPercentage;
        }

        /// <summary>
        /// Ends install and uninstall alike, including plan failures forwarded by OnPlanComplete.
        /// It re-enables Close and hides both buttons. A nonzero status shows ApplyFailMessage and
        /// makes Silent Visible even in a silent run. On success, an install writes its text and
        /// closes _sEvent unless this is an upgrade, which leaves MainBodyText unchanged; an
        /// uninstall writes its own text.
        /// </summary>
        private void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            StatusCode = e.Status;
            IsThinking = false;
            CloseEnabled = true;
            UninstallButtonVisibility = false;
            InstallButtonVisibility = false;
            SetCloseButtonState(true);
            if (StatusCode != 0)
            {
                MainBodyText = ApplyFailMessage;
                Silent = Visibility.Visible;
            }
            else
            {
                if (ProgramState)
                {
                    if (Bootstrapper.Command.Relation != RelationType.Upgrade)
                    {
                        MainBodyText = MainResource.PCI_004_01;
                        _sEvent.Close(); // Now lpkshellext can make changes without a restart
                    }
                }
                else
                {
                    MainBodyText = MainResource.PCI_008_01;
                }
            }
            // Silent runs and command-line installs close on success; after a failure the window
            // stays so the code is seen.
            if (StatusCode == 0 && (Silent == Visibility.Hidden || Option.Install))
                ExitExecute();
        }

        /// <summary>
        /// Called once per detected package. An uninstall under an upgrade relation hides the
        /// window first. An unsupported OS gets the PCI_009_01 text and returns without planning.
        /// Only the package id for this OS (XP, else 64-bit, else x86) records RecoveryPackageState
        /// and queues ChoosePlan, so one matching package yields one ChoosePlan.
        /// </summary>
        private void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            bool activateState = false;

            if (Option.Uninstall || Bootstrapper.Command.Action == LaunchAction.Uninstall)
            {
                if (Bootstrapper.Command.Relation == RelationType.Upgrade)
                {
                    // Called by another utility update
                    Silent = Visibility.Hidden;
                }
            }

            if (!CheckOs())
            {
                MainBodyText = MainResource.PCI_009_01;
                return;
            }

            if (_isXp)
            {
                if (e.PackageId == "ZeppelinAirRecoveryUtilityXp")
                {
                    RecoveryPackageState = e.State;
                    activateState = true;
                }
            }
            else
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    if (e.PackageId == "ZeppelinAirRecoveryUtility")
                    {
                        RecoveryPackageState = e.State;
                        activateState = true;
                    }
                }
                else
                {
                    if (e.PackageId == "ZeppelinAirRecoveryUtilityx86")
                    {
                        RecoveryPackageState = e.State;
                        activateState = true;
                    }
                }
            }

            if (activateState)
            {
                if (!GUIIsActive)
                {
                    // GUI not shown yet, so defer update for silent install
                    // GUIIsActiveAction will be invoked when GUIIsActive is set to true in PropertyChanged.
                    GUIIsActiveAction = () => ThreadPool.QueueUserWorkItem(ChoosePlan, this);
                }
                else
                    ThreadPool.QueueUserWorkItem(ChoosePlan, this);
            }
        }

        private void OnDetectRelatedBundleComplete(object sender, DetectRelatedBundleEventArgs e)
        {
            // Records only major upgrade, downgrade, repair and remove; any other operation leaves
            // DetectedScenario as it was.
            switch (e.Operation)
            {
                case RelatedOperation.MajorUpgrade:
                    DetectedScenario = RelatedOperation.MajorUpgrade;
                    break;
                case RelatedOperation.Downgrade:
                    DetectedScenario = RelatedOperation.Downgrade;
                    break;
                case RelatedOperation.Repair:
                    DetectedScenario = RelatedOperation.Repair;
                    break;
                case RelatedOperation.Remove:
                    DetectedScenario = RelatedOperation.Remove;
                    break;
                case RelatedOperation.MinorUpdate:
                case RelatedOperation.Install:
                case RelatedOperation.None:
                default:
                    // Ignore
                    break;
            }
        }

        private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // Negative status is an HRESULT failure; no apply is started and the failure is shown
            // as a failed apply's would be.
            if (e.Status < 0)
            {
                OnApplyComplete(sender, new ApplyCompleteEventArgs(e.Status, ApplyRestart.None));
                return;
            }
            // Apply gets no parent window handle; its result arrives in OnApplyComplete.
            Bootstrapper.Engine.Apply(IntPtr.Zero);
        }

        /// <summary>
        /// Runs on a pool thread. It re-enables Close, then calls IsExeRunning in a loop with no
        /// delay until the watched process is gone, and raises ApplicationHasClosedEvent if a
        /// handler is still attached.
        /// </summary>
        private void OnApplicationHasClosed(object sender)
        {
            bool running = true;

            SetCloseButtonState(true);

            while (running)
                running = IsExeRunning();

            if (ApplicationHasClosedEvent != null)
                ApplicationHasClosedEvent();
        }

        private void MainViewModel_ApplicationHasClosed()
        {
            // Detaching itself means one process exit triggers only one timer start.
            ApplicationHasClosedEvent -= MainViewModel_ApplicationHasClosed;

            // Run a timer to allow a short delayed start to the process-closed installation check
            // avoids any race conditions - installation check uses cached data
            ClosingTimer.Elapsed += ClosingTimer_Elapsed;
            ClosingTimer.Start();
        }

        /// <summary>
        /// Runs on a pool thread about two seconds after the process exits. It repeats
        /// InstallExecute's setup on the update path, without the running check, and plans the
        /// install. Unsubscribing first keeps a later Start from calling it twice.
        /// </summary>
        private void ClosingTimer_Elapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            ClosingTimer.Elapsed -= ClosingTimer_Elapsed;
            ClosingTimer.Stop();

            MainBodyText = MainResource.PCI_010_01;
            CurrentlyUpdating = true;
            IsThinking = true;
            InstallButtonEnabled = false;
            InstallButtonVisibility = false;
            _programState = true;
            CloseEnabled = false;
            ProgressLabelString = MainResource.PCI_002_02;

            // Prevent Close sneaking through on top of an install dialog
            SetCloseButtonState(false);

            Bootstrapper.Engine.Plan(LaunchAction.Install);
        }

        private void MainViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any raise of GUIIsActive runs the stored action, not only a change to true, and the
            // action is never cleared.
            if (e.PropertyName == "GUIIsActive")
            {
                if (GUIIsActiveAction != null)
                    GUIIsActiveAction();
            }
        }
        #endregion
    }
    #region Option
    /// <summary>
    /// Each argument is lowercased and has every '/', '-' and '\' removed, anywhere in it, so
    /// "/Silent", "-S" and "--quiet" all match. Arguments that match no switch are ignored, and a
    /// missing key reads as null.
    /// </summary>
    public class Option
    {
        public Option(string[] args)
        {
            var cmdLine = new Hashtable();
            foreach (var arg in args)
            {
                var newArg = arg.ToLowerInvariant().Replace("/", "");
                newArg = newArg.Replace("-", "");
                newArg = newArg.Replace("\\", "");
                cmdLine.Add(newArg, arg);
            }
            if (cmdLine["silent"] != null || cmdLine["quiet"] != null || cmdLine["q"] != null || cmdLine["s"] != null)
            {
                Install = true;
                Silent = true;
            }
            if (cmdLine["install"] != null || cmdLine["package"] != null || cmdLine["update"] != null || cmdLine["auto"] != null)
            {
                Install = true;
            }
            if (cmdLine["uninstall"] != null)
            {
                Uninstall = true;
            }
        }

        public bool Uninstall { get; set; }
        public bool Install { get; set; }
        public bool Silent { get; set; }
    }
    #endregion
    #region Win32Window
    /// <summary>
    /// Wraps a raw window handle; FindProcess uses a zero handle to mean no matching process.
    /// </summary>
    public class Win32Window : System.Windows.Forms.IWin32Window
    {
        IntPtr _hwnd;

        public static Win32Window CurrentWindow
        {
            get { return new Win32Window(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle); }
        }

        public Win32Window(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
    #endregion
}
