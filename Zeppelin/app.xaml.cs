/*
 * Handles WPF application start and exit. On start it quits the process if another copy or the
 * installer already holds its named event, then sets logging from the command-line arguments,
 * starts the shared CdsClientManager instance and records the OS name. On exit it stops that same
 * instance and then calls PostUntilSuccessful before the base shutdown.
 */
using System;
using System.Threading;
using System.Windows;
using Rallerix.SupportDLL;
using Zeppelin.Dds;

namespace Zeppelin
{
    public partial class App : Application
    {
        /// <summary>
        /// Static fields keep the named handles open for the whole process, so their names stay
        /// claimed while it runs.
        /// </summary>
        private static EventWaitHandle _sEvent;
        private static EventWaitHandle _sEventInstall;

        public MainWindow MainWindowPage { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Runs before base.OnStartup, so a duplicate copy exits before any startup work.
            CurrentlyRunning();
            base.OnStartup(e);

            if (LogLib.Logger.SetLoggingSettings(e.Args))
            {
                LogLib.Logger.LogApplicationMessage("Logging enabled");
            }
            CdsClientManager.Instance().Start();
            RecoveryLogger.Log(LogLib.OsVersion.Instance.Name, "");
        }

        protected override void OnExit(ExitEventArgs e)
        {
            CdsClientManager client = CdsClientManager.Instance();
            client.Stop();
            client.PostUntilSuccessful(2, 3);
            base.OnExit(e);
        }

        public void ShowAppCancelMessage()
        {
            var diagResult = System.Windows.Forms.MessageBox.Show("Are you sure you want to cancel the recovery process? If you press 'Yes' the application will close and your Zeppelin Air will remain in it's current state.", "Exit", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.None, System.Windows.Forms.MessageBoxDefaultButton.Button2);

            if (diagResult == System.Windows.Forms.DialogResult.Yes) Shutdown();
        }

        private static void CurrentlyRunning()
        {
            bool createdNew;
            _sEvent = new EventWaitHandle(false, EventResetMode.ManualReset,
                    "bwrecovery#startup", out createdNew);

            // createdNew is false when another process already created an event with this name.
            if (!createdNew)
            {
                //app is already running! Exiting the application  
                Environment.Exit(0);
            }
            bool installCreateNew;
            _sEventInstall = new EventWaitHandle(false, EventResetMode.ManualReset, "bwrecoveryinstaller#startup", out installCreateNew);

            if (!installCreateNew)
            {
                //installer is running! Exiting the application  
                Environment.Exit(0);
            }
        }
    }
}
