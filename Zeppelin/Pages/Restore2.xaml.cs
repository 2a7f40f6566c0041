/*
 * Restores the device in the background once the page loads, then moves on when it is done.
 * Page_Loaded starts a BackgroundWorker that calls Restore. Restore runs binn\DFUFlasher.exe four
 * times in order: erase, the RecoverMcu app setting, the RecoverBcu app setting, and start. A
 * nonzero exit code or an exception logs the cause, sends the page to Error2 from the worker
 * thread and stops the remaining runs. While the RecoverBcu run is going, waitTimer adds to
 * pbRestore every 30 seconds so the bar keeps moving. A full pass logs both settings, sets the bar
 * to 12 and sets _restorePassed, so the completion handler opens Restore3.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Zeppelin.Dds;
using Timer = System.Timers.Timer;
using Zeppelin.Resources;
using System.Configuration;

namespace Zeppelin.Pages
{
    public partial class Restore2 : Page
    {
        /// <summary>
        /// The interval is 30000 ms, which is 30 seconds. The timer is started, and its handler
        /// attached, only around the RecoverBcu run in Restore.
        /// </summary>
        private Timer waitTimer = new Timer(30000);

        // Set by Restore only once all four steps have passed.
        private bool _restorePassed;

        public Restore2()
        {
            InitializeComponent();
            RecoveryLogger.Log(MainResource.Restore2, "");
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).ShowAppCancelMessage();
        }


        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Source = new Uri("Pages\\Restore3.xaml", UriKind.Relative);
        }
		
		/// <summary>
		/// Runs on the BackgroundWorker thread, so UI changes go through Dispatcher.Invoke. Each
		/// run must exit with code 0 before the next starts. The first failure logs its exit code,
		/// navigates to Error2 and returns with _restorePassed still false.
		/// </summary>
		private void Restore()
        {
            try
            {
                Process proc = new Process();
                Logger.Log("Starting Restore Step 1");
                proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.FileName = Path.Combine(proc.StartInfo.WorkingDirectory, "binn\\DFUFlasher.exe");
                proc.StartInfo.Arguments = "ZeppelinAir erase";
                proc.Start();
                // Error output is read alongside, so a full error pipe cannot stall the flasher.
                var errTask = proc.StandardError.ReadToEndAsync();

                // Output is read to the end before WaitForExit, with standard error draining on
                // its own task, so neither pipe can fill and block the flasher. WaitForExit then
                // makes ExitCode readable.
                string output = proc.StandardOutput.ReadToEnd();
                string err = errTask.Result;
                proc.WaitForExit();
                Logger.Log("Output - " + output);
                Logger.Log("Errors - " + err);

                if (proc.ExitCode != 0)
                {
                    Logger.Log(string.Format("Error - ZeppelinAir erase process Exit Code {0}", proc.ExitCode));
                    // Navigation has to happen on the UI thread. The empty catch stops a failed
                    // navigation from escaping into the worker, for instance when
                    // NavigationService is null because the page is no longer hosted.
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        try
                        {
                            NavigationService.Source = new Uri("Pages\\Error2.xaml", UriKind.Relative);
                        }
                        catch { }
                    }));
                    return;
                }
                else
                {
                    // Each completed step adds one to the bar.
                    pbRestore.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        pbRestore.Value = pbRestore.Value + 1;
                    }));
                }

                //Second DFU Flasher instance
				Process proc1 = new Process();
                Logger.Log("Starting Restore Step 2");

                proc1.StartInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                proc1.StartInfo.UseShellExecute = false;
                proc1.StartInfo.CreateNoWindow = true;
                proc1.StartInfo.RedirectStandardOutput = true;
                proc1.StartInfo.RedirectStandardError = true;
                proc1.StartInfo.FileName = Path.Combine(proc1.StartInfo.WorkingDirectory, "binn\\DFUFlasher.exe");
				
				// The value is kept in a variable because it is used again in the failure log and,
				// after a full pass, in RecoveryLogger.LogRecovery.
				string blackbox = ConfigurationManager.AppSettings["RecoverMcu"];
				proc1.StartInfo.Arguments = blackbox;
				proc1.Start();
				var errTask1 = proc1.StandardError.ReadToEndAsync();
				string output1 = proc1.StandardOutput.ReadToEnd();
				string err1 = errTask1.Result;
				proc1.WaitForExit();
				Logger.Log("Output - " + output1);
				Logger.Log("Errors - " + err1);
				if (proc1.ExitCode != 0)
				{
					// The ?? keeps the log line readable when the RecoverMcu key is missing and
					// AppSettings returns null.
					Logger.Log(string.Format("Error - Exit code {0} copying {1}", proc1.ExitCode, blackbox ?? "Null"));
					Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
					{
						try
						{
							NavigationService.Source = new Uri("Pages\\Error2.xaml", UriKind.Relative);
						}
						catch { }
					}));
					return;
				}
				
				pbRestore.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
				{
					pbRestore.Value = pbRestore.Value + 1;
				}));
				
				Process proc1a = new Process();
                Logger.Log("Starting Restore Step 2a");

                proc1a.StartInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                proc1a.StartInfo.UseShellExecute = false;
                proc1a.StartInfo.CreateNoWindow = true;
                proc1a.StartInfo.RedirectStandardOutput = true;
                proc1a.StartInfo.RedirectStandardError = true;
                proc1a.StartInfo.FileName = Path.Combine(proc1a.StartInfo.WorkingDirectory, "binn\\DFUFlasher.exe");
				
				string bcu = ConfigurationManager.AppSettings["RecoverBcu"];
                proc1a.StartInfo.Arguments = bcu;
				proc1a.Start();
				var errTask1a = proc1a.StandardError.ReadToEndAsync();
				
				// The handler is attached before the output is read, so ticks keep arriving for as
				// long as ReadToEnd blocks on this run. AutoReset makes the timer repeat rather
				// than fire once.
				waitTimer.Elapsed += new System.Timers.ElapsedEventHandler(waitTimer_Elapsed);
				waitTimer.AutoReset = true;
				waitTimer.Start();

				// For example, if the RecoverBcu run takes 95 seconds, the timer fires at 30, 60
				// and 90 seconds. Together with the success step below, the bar ends this run 4
				// higher than before it started.
				string output1a = proc1a.StandardOutput.ReadToEnd();
				string err1a = errTask1a.Result;
				proc1a.WaitForExit();
				// Stopping first ends the ticks. The -= with a new delegate then removes the
				// earlier subscription, because delegates with the same target and method compare
				// equal.
				waitTimer.Stop();
				waitTimer.Elapsed -= new System.Timers.ElapsedEventHandler(waitTimer_Elapsed);
				Logger.Log("Output - " + output1a);
				Logger.Log("Errors - " + err1a);

				if (proc1a.ExitCode != 0)
				{
					Logger.Log(string.Format("Error - Exit code {0} copying {1}", proc1a.ExitCode, bcu ?? "Null"));
					Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
					{
						try
						{
							NavigationService.Source = new Uri("Pages\\Error2.xaml", UriKind.Relative);
						}
						catch { }
					}));
					return;
				}
				else
				{
					pbRestore.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
					{
						pbRestore.Value = pbRestore.Value + 1;
					}));
				}

				//DFUFlasher ZeppelinAir start
                Process proc2 = new Process();
                Logger.Log("Starting Restore Step 3");

                proc2.StartInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                proc2.StartInfo.UseShellExecute = false;
                proc2.StartInfo.CreateNoWindow = true;
                proc2.StartInfo.RedirectStandardOutput = true;
                proc2.StartInfo.RedirectStandardError = true;
                proc2.StartInfo.FileName = Path.Combine(proc2.StartInfo.WorkingDirectory, "binn\\DFUFlasher.exe");
                // The final start run has no increment of its own. On success the bar is set
                // straight to 12 below.
                proc2.StartInfo.Arguments = "ZeppelinAir start";
                proc2.Start();
                var errTask2 = proc2.StandardError.ReadToEndAsync();
                string output2 = proc2.StandardOutput.ReadToEnd();
                string err2 = errTask2.Result;
                proc2.WaitForExit();
                Logger.Log("Output - " + output2);
                Logger.Log("Errors - " + err2);

                if (proc2.ExitCode != 0)
                {
                    Logger.Log("Error - Zeppelin Start process Exit Code " + proc2.ExitCode);
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        try
                        {
                            NavigationService.Source = new Uri("Pages\\Error2.xaml", UriKind.Relative);
                        }
                        catch { }
                    }));
                    return;
                }

                // Both setting values are recorded only after all four runs have succeeded.
                RecoveryLogger.LogRecovery(blackbox,"");
                RecoveryLogger.LogRecovery(bcu, "");

                pbRestore.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // This is an absolute value, not an increment, so a full pass ends at 12
                    // however many timer ticks came during the RecoverBcu run. For example,
                    // starting from 0: erase gives 1, RecoverMcu gives 2, two ticks give 4,
                    // RecoverBcu gives 5, and then the bar is set to 12.
                    pbRestore.Value = 12;
                }));
                _restorePassed = true;
            }
            catch (Exception ex)
            {
                // The catch covers process start, stream reads and the Dispatcher calls alike, and
                // ends in Error2 just as an exit-code failure does.
                Logger.Log("an exception occurred during Restore: " + ex.Message);
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    try
                    {
                        NavigationService.Source = new Uri("Pages\\Error2.xaml", UriKind.Relative);
                    }
                    catch { }
                }));
            }
        }
		
		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			// The restore runs on a BackgroundWorker so the UI thread stays free to repaint
			// pbRestore while the flasher runs.
			BackgroundWorker bw = new BackgroundWorker();

			bw.DoWork += new DoWorkEventHandler(bw_DoWork);
			bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
			bw.RunWorkerAsync();
		}

		/// <summary>
		/// Runs on the UI thread after Restore returns, whatever the outcome, because Restore
		/// catches every exception. It moves on only when the restore passed, as Restore has
		/// already sent a failure to Error2. The null check skips navigation once the page is no
		/// longer hosted.
		/// </summary>
		void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (NavigationService != null && _restorePassed)
			{
				NavigationService.Source = new Uri("Pages\\Restore3.xaml", UriKind.Relative);
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. Nothing is put into e.Result, because Restore reports
		/// through navigation and _restorePassed.
		/// </summary>
		void bw_DoWork(object sender, DoWorkEventArgs e)
		{
			Restore();
		}

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, so the bar is changed
		/// through its Dispatcher. Each tick adds one.
		/// </summary>
		void waitTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			pbRestore.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
					{
						pbRestore.Value = pbRestore.Value + 1;
					}));
		}
    }
}
