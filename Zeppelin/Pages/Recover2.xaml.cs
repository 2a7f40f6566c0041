 /*
  * Wipes the device in the background as soon as the page loads, then moves on when the work
  * finishes. Page_Loaded starts a BackgroundWorker whose DoWork calls Wipe. Wipe first reads the
  * firmware version through GetInfo for the log. It then runs binn\DFUFlasher.exe three times in
  * order (erase, the WipeMcu app setting, start) and steps pbErase after each success. A nonzero
  * exit code, or an exception in that sequence, sends the page to Error1 from the worker thread
  * and stops the remaining runs. Only a full pass sets _wipePassed, which the completion handler
  * reads on the UI thread to open Recover3.
  */
 using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Configuration;

using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Zeppelin.Dds;
using Zeppelin.Resources;


// ReSharper disable CheckNamespace
namespace Zeppelin.Pages // ReSharper restore CheckNamespace
{
    public partial class Recover2 : Page
    {
        // Set by Wipe only once all three steps have passed.
        private bool _wipePassed;

        public Recover2()
        {
            InitializeComponent();
            RecoveryLogger.Log(MainResource.Recover2, "");
        }




        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).ShowAppCancelMessage();
        }


        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Source = new Uri("Pages\\Recover3.xaml", UriKind.Relative);
        }
		
		
        /// <summary>
        /// Runs the flasher with the dump argument and collects its standard output as raw bytes.
        /// McuFile.Create builds an object from those bytes, and its Version is returned. Wipe only
        /// logs the result. Any exception, from starting the process to parsing the bytes, is
        /// logged and turned into an empty string, so a failed read never stops the wipe.
        /// </summary>
        private string GetInfo()
        {
            try
            {
                Process proc = new Process();
                Logger.Log("Attempting to get bootloader-version");
                // The working directory is the folder of the running assembly, and the flasher is
                // found under binn there. The lookup therefore does not depend on the process's
                // current directory.
                proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.FileName = Path.Combine(proc.StartInfo.WorkingDirectory, "binn\\DFUFlasher.exe");
                proc.StartInfo.Arguments = "ZeppelinAir dump";
                proc.Start();
                // Error output is read alongside, so a full error pipe cannot stall the dump.
                var errTask = proc.StandardError.ReadToEndAsync();

                List<byte> arr = new List<byte>();

                // Output is read as a byte stream rather than text, so the dump bytes are kept as
                // they are instead of being decoded into characters.
                using (BinaryReader sr = new BinaryReader(proc.StandardOutput.BaseStream))
                {
                    try
                    {
                        // ReadByte throws at the end of the stream, and the empty catch turns that
                        // into the loop's exit. Any other read error ends the loop the same way.
                        // Every byte read up to that point stays in arr.
                        while (true)
                        {
                            arr.Add(sr.ReadByte());
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Waiting on the error task before WaitForExit drains both pipes, so the flasher
                // can finish writing and exit.
                string err = errTask.Result;
                proc.WaitForExit();
                string version = McuFile.Create(arr).Version;
                Logger.Log("Version - " + version);
                Logger.Log("Errors - " + err);
                return version;
            }
            catch (Exception e)
            {
                Logger.Log("an exception occurred during GetInfo: " + e.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread, so every UI change goes through a Dispatcher. The
        /// three flasher runs are strictly ordered, and each must exit with code 0 before the next
        /// starts. On the first failure the method navigates to Error1 and returns with _wipePassed
        /// still false. If the bar starts at v, a full pass leaves pbErase at v + 3.
        /// </summary>
        private void Wipe()
        {
            // The version is read before the erase. Its result, which is empty on failure, is only
            // logged, and the wipe goes on either way.
            var res = GetInfo();

            RecoveryLogger.Log("Recovered MCU firmware version:", res);

            try
            {
                Process proc = new Process();
                Logger.Log("Starting Wipe Step 1");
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

                // ReadToEnd returns only once the flasher closes its output. WaitForExit then
                // makes ExitCode safe to read.
                string output = proc.StandardOutput.ReadToEnd();
                string err = errTask.Result;
                proc.WaitForExit();
                Logger.Log("Output - " + output);
                Logger.Log("Errors - " + err);

                if (proc.ExitCode != 0)
                {
                    // Navigation must happen on the UI thread, and Invoke blocks the worker until
                    // it has run. The empty catch stops a failed navigation from escaping into the
                    // worker, for instance when NavigationService is null because the page is no
                    // longer hosted.
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        try
                        {
                            NavigationService.Source = new Uri("Pages\\Error1.xaml", UriKind.Relative);
                        }
                        catch { }
                    }));
                    return;
                }
                else
                {
                    // Each successful step adds one to the bar.
                    pbErase.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        pbErase.Value = pbErase.Value + 1;
                    }));
                }
				

				Process proc1 = new Process();
                Logger.Log("Starting Wipe Step 2");

                proc1.StartInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                proc1.StartInfo.UseShellExecute = false;
                proc1.StartInfo.CreateNoWindow = true;
                proc1.StartInfo.RedirectStandardOutput = true;
                proc1.StartInfo.RedirectStandardError = true;
                proc1.StartInfo.FileName = Path.Combine(proc1.StartInfo.WorkingDirectory, "binn\\DFUFlasher.exe");
				
                // The arguments for this step come from the WipeMcu entry of the application
                // configuration, so they change with the config file rather than with this code.
                proc1.StartInfo.Arguments = ConfigurationManager.AppSettings["WipeMcu"];
				proc1.Start();
				var errTask1 = proc1.StandardError.ReadToEndAsync();
                string output1 = proc1.StandardOutput.ReadToEnd();
                string err1 = errTask1.Result;
                proc1.WaitForExit();
                Logger.Log("Output - " + output1);
                Logger.Log("Errors - " + err1);

                if (proc1.ExitCode != 0)
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        try
                        {
                            NavigationService.Source = new Uri("Pages\\Error1.xaml", UriKind.Relative);
                        }
                        catch { }
                    }));
                    return;
                }
                else
                {
                    pbErase.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        pbErase.Value = pbErase.Value + 1;
                    }));
                }

                //DFUFlasher ZeppelinAir start
                Process proc2 = new Process();
                Logger.Log("Starting Wipe Step 3");

                proc2.StartInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                proc2.StartInfo.UseShellExecute = false;
                proc2.StartInfo.CreateNoWindow = true;
                proc2.StartInfo.RedirectStandardOutput = true;
                proc2.StartInfo.RedirectStandardError = true;
                proc2.StartInfo.FileName = Path.Combine(proc2.StartInfo.WorkingDirectory, "binn\\DFUFlasher.exe");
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
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        try
                        {
                            NavigationService.Source = new Uri("Pages\\Error1.xaml", UriKind.Relative);
                        }
                        catch { }
                    }));
                    return;
                }

                pbErase.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    pbErase.Value = pbErase.Value + 1;
                }));
                // Written on the worker thread and read by bw_RunWorkerCompleted on the UI thread,
                // which runs only after DoWork has returned.
                _wipePassed = true;
            }
            catch (Exception ex)
            {
                // This catch covers starting the flasher, reading its streams and the Dispatcher
                // calls alike. It reports through Error1 just as a bad exit code does.
                Logger.Log("an exception occurred during Erase: " + ex.Message);
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    try
                    {
                        NavigationService.Source = new Uri("Pages\\Error1.xaml", UriKind.Relative);
                    }
                    catch { }
                }));
            }
        }
		
		
		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			// The wipe runs on a BackgroundWorker so the UI thread stays free to repaint the
			// progress bar that Wipe updates through the Dispatcher.
			BackgroundWorker bw = new BackgroundWorker();

			bw.DoWork += new DoWorkEventHandler(bw_DoWork);
			bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
			bw.RunWorkerAsync();
		}

		/// <summary>
		/// Runs on the UI thread after Wipe returns. It moves on only when the wipe passed, as Wipe
		/// has already sent its own failures to Error1; an exception that left Wipe goes to Error1
		/// here. Navigation is skipped when the page is no longer hosted.
		/// </summary>
		void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (NavigationService != null && (_wipePassed || e.Error != null))
			{
				NavigationService.Source = new Uri(_wipePassed ? "Pages\\Recover3.xaml" : "Pages\\Error1.xaml", UriKind.Relative);
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. No result is set, because Wipe reports through navigation
		/// and _wipePassed instead.
		/// </summary>
		void bw_DoWork(object sender, DoWorkEventArgs e)
		{
			Wipe();
		}
    }
}
