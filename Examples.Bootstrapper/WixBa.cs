/*
 * Registers WixBa as the engine's bootstrapper application. Run takes the UI culture from the
 * current culture, builds the view model, starts detection and builds the window. It then runs the
 * dispatcher until ExitExecute or the window's Closed handler shuts it down, and finally quits
 * with code 0.
 */
[assembly: Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication(typeof(Examples.Bootstrapper.WixBa))]

namespace Examples.Bootstrapper
{
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Resources;
    public class WixBa : BootstrapperApplication
    {
        public static Dispatcher BootstrapperDispatcher { get; private set; }
      
        protected override void Run()
        {

            // Ensure that the language is the same as the system language.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            MainResource.Culture = Thread.CurrentThread.CurrentCulture;

            Engine.Log(LogLevel.Verbose, "Launching custom TORRATIA Recovery Utility UX");

            BootstrapperDispatcher = Dispatcher.CurrentDispatcher;

            var viewModel = new MainViewModel(this);
            viewModel.Bootstrapper.Engine.Detect();
            var view = new MainView(viewModel);
            // Set only after the view exists; detections that arrive earlier wait in
            // GUIIsActiveAction until this raise.
            viewModel.GUIIsActive = true;

            view.Closed += (sender, e) => BootstrapperDispatcher.InvokeShutdown();
            Dispatcher.Run();
            Engine.Quit(0);
        }
    }
}
