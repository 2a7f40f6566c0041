namespace Examples.Bootstrapper {
    using System;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Markup;
	
    public class MainView : Window, IComponentConnector {
        internal System.Windows.Controls.Label ProgressLabel;
        internal System.Windows.Controls.ProgressBar progressBar1;
        private bool _contentLoaded;

        public MainView(MainViewModel viewModel) {
            
            EventHandler disableClose = null;
            EventHandler enableClose = null;
            this.InitializeComponent();
            disableClose = delegate(Object sender, EventArgs e) {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate() {
                        WindowInteropHelper wndHelperM = new WindowInteropHelper(this);
                        NativeMethods.EnableMenuItem(NativeMethods.GetSystemMenu(wndHelperM.Handle, false), NativeMethods.SC_CLOSE, NativeMethods.MF_GRAYED);
                    }));
                MainViewModel.DisableClose -= disableClose;
            };

            enableClose = delegate(Object sender, EventArgs e) {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate() {
                        WindowInteropHelper wndHelperM = new WindowInteropHelper(this);
                        NativeMethods.EnableMenuItem(NativeMethods.GetSystemMenu(wndHelperM.Handle, false), NativeMethods.SC_CLOSE, NativeMethods.MF_ENABLED);
                    }));
                MainViewModel.EnableClose -= enableClose;
            };
            MainViewModel.DisableClose += disableClose;
            MainViewModel.EnableClose += enableClose;
            this.DataContext = viewModel;
        }
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/TestBa;component/mainview.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.ProgressLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 2:
            this.progressBar1 = ((System.Windows.Controls.ProgressBar)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
