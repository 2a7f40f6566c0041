/*
 * Hosts the wizard's page frame and adds a manual update-check item to the window's system menu.
 * On load it inserts that item, starts update setup on a pool thread and grays the item until that
 * setup re-enables it. Each frame navigation picks the sidebar image from the page name and
 * decides whether closing is allowed. Choosing the menu item runs an update check on a pool
 * thread. The result is shown on the UI thread, and _ableToOpenWindow blocks a second check while
 * one is running. All menu and NetSparkle UI calls are marshalled through the Dispatcher.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using AppLimit.NetSparkle.Classes;
using AppLimit.NetSparkle;

namespace Zeppelin
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		private Sparkle _sparkle;

		public MainWindow()
		{
			InitializeComponent();

			((App)App.Current).MainWindowPage = this;

			SystemMenuItemsState(true);
		}
		
		/// <summary>
		/// SetupMenuItems must run first, because SystemMenuItemsState modifies position 6, which
		/// only holds the update item after the insert.
		/// </summary>
		private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
		{
			SetupMenuItems();
			ThreadPool.QueueUserWorkItem(SetupAppUpdate);

            SystemMenuItemsState(false);
		}

		/// <summary>
		/// _allowClosing is recomputed by frmContent_Navigated, so closing is refused only while
		/// Recover2 or Restore2 is shown.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (_allowClosing == false)
			{
                e.Cancel = true;
                MessageBox.Show("Please wait to complete the recovery process before closing this application", "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// The checks run in order and a later match overwrites an earlier one. A page matching
        /// none of them, such as Intro or XPDriver2, keeps index 0. For example, a Source of
        /// Pages\Restore2.xaml gives index 4 and loads resources\sidebar-step-4.png. It also sets
        /// _allowClosing to false.
        /// </summary>
        private void frmContent_Navigated(object sender, NavigationEventArgs e)
        {
            int stepIndex = 0;

            if (frmContent.Source.ToString().Contains("Prepare1"))
            {
                stepIndex = 1;
            }

            if (frmContent.Source.ToString().Contains("Prepare2"))
            {
                stepIndex = 3;
            }

            if (frmContent.Source.ToString().Contains("Recover1"))
            {
                stepIndex = 2;
            }
            if (frmContent.Source.ToString().Contains("Recover2"))
            {
                stepIndex = 2;
            }
            if (frmContent.Source.ToString().Contains("Recover3"))
            {
                stepIndex = 2;
            }

            if (frmContent.Source.ToString().Contains("Restore1"))
            {
                stepIndex = 4;
            }
            if (frmContent.Source.ToString().Contains("Restore2"))
            {
                stepIndex = 4;
            }
            if (frmContent.Source.ToString().Contains("Restore3"))
            {
                stepIndex = 4;
            }

            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(@"resources\sidebar-step-" + stepIndex + ".png", UriKind.RelativeOrAbsolute);
            bitmap.EndInit();

            imgSidebar.Source = bitmap;

            // Any Recover page grays the update item. Nothing in this handler re-enables it on
            // later pages.
            if (frmContent.Source.ToString().Contains("Recover"))
            {
                SystemMenuItemsState(false);
            }

            _allowClosing = !frmContent.Source.ToString().Contains("Recover2") && !frmContent.Source.ToString().Contains("Restore2");
        }

        /// <summary>
        /// This runs on a pool thread queued from MainWindow_OnLoaded. Only the RequestUri of the
        /// built request is used, both as the appcast address and as the system profile URL. The
        /// menu is re-enabled before the optional images are read from the ApplicationData folder.
        /// </summary>
        private void SetupAppUpdate(object state)
		{
			// get server url from AppUpdateServer object
			Uri serverUrl = new AppUpdateServer().GetHttpWebRequest().RequestUri;

			_sparkle = new Sparkle(serverUrl.AbsoluteUri)
			{
				SystemProfileUrl = serverUrl
			};

			// reactivate the menu now that sparkle is properly setup
			SystemMenuItemsState(true);
			// try and set up the logo and application icon images
			string logoLocation = $"{Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))}\\Ixtemex & Norbetix\\bwLogoRecovery.png";
			string iconLocation = $"{Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))}\\Ixtemex & Norbetix\\bwLogoRecovery.ico";

			// Logo: If the file exists, use it to set the icon.
			if (File.Exists(logoLocation))
			{
				_sparkle.ApplicationIcon = System.Drawing.Image.FromFile(logoLocation);
			}

			// Icon: If the file exists, use it to set the logo in the top left corner.
			if (File.Exists(iconLocation))
			{
				_sparkle.ApplicationWindowIcon = new System.Drawing.Icon(iconLocation);
			}

			// Invoke is synchronous, so the pool thread waits until the profile update and the
			// optional StartLoop have run on the UI thread.
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(()=>
				{
					_sparkle.UpdateSystemProfileInformation(_sparkle.Config);

					if (_sparkle.Config.CheckForUpdate)
					{
						_sparkle.StartLoop(true, false);
					}
				}
			));
		}

		/// <summary>
		/// The separator goes in at position 5 and the update item at position 6 with ID
		/// _ManualUpdateSysMenuID. The hook lets WndProc see the WM_SYSCOMMAND that the item sends.
		/// </summary>
		private void SetupMenuItems()
		{
			IntPtr sysMenuHandle = GetSystemMenu(Handle, false);

			// add some menu items here
			InsertMenu(sysMenuHandle, 5, MF_BYPOSITION | MF_SEPARATOR, 0, String.Empty);
			InsertMenu(sysMenuHandle, 6, MF_BYPOSITION, _ManualUpdateSysMenuID, Zeppelin.Resources.MainResource.MEN_001_01);

			HwndSource source = HwndSource.FromHwnd(Handle);
			source.AddHook(WndProc);
		}

		/// <summary>
		/// A new helper is built on each read. The result is IntPtr.Zero until the window's native
		/// handle exists.
		/// </summary>
		private IntPtr Handle
		{
			get
			{
				return new WindowInteropHelper(this).Handle;
			}
		}

		/// <summary>
		/// Only WM_SYSCOMMAND carrying ID 1000 is acted on. It is marked handled even when a check
		/// is already running, so default system-command processing never sees it. Every other
		/// message returns zero with handled left unchanged, so WPF processes it normally.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
		{
			if (msg == WM_SYSCOMMAND)
			{
				// see if one of my added menu items is matches
				int menuItemSelected = wParam.ToInt32();

				switch (menuItemSelected)
				{
					case _ManualUpdateSysMenuID:
					{
						if (_ableToOpenWindow)
						{
							try
							{
								ThreadPool.QueueUserWorkItem(ManualCheckForUpdateAsync);
							}
							catch (Exception)
							{
								// ignore error
							}
						}

						handled = true;

						break;
					}
					default:
					{
						break;
					}
				}
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Callable from any thread because the work is marshalled with Invoke. The item at
		/// position 6 is rewritten with the same ID and text, and only the MF_GRAYED flag differs.
		/// </summary>
		private void SystemMenuItemsState(Boolean enable)
		{
			this.Dispatcher.Invoke(new Action(() =>
			{
				IntPtr sysMenuHandle = GetSystemMenu(Handle, false);

				// *** enable/disable some menu items here 
				if (enable)
				{
					ModifyMenu(sysMenuHandle, 6, MF_BYPOSITION, _ManualUpdateSysMenuID,
						Zeppelin.Resources.MainResource.MEN_001_01);
				}
				else
				{
					ModifyMenu(sysMenuHandle, 6, MF_BYPOSITION | MF_GRAYED, _ManualUpdateSysMenuID,
						Zeppelin.Resources.MainResource.MEN_001_01);
				}
			}));
		}

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern Boolean ModifyMenu(IntPtr hMenu, Int32 wPosition, Int32 wFlags, Int32 wIDNewItem, string lpNewItem);
		[DllImport("user32.dll")]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, Boolean bRevert);
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern Boolean InsertMenu(IntPtr hMenu, Int32 wPosition, Int32 wFlags, Int32 wIDNewItem, string lpNewItem);

		/// <summary>
		/// Cleared when a manual check starts and set again after its result has been dispatched.
		/// While it is false, WndProc queues nothing.
		/// </summary>
		private Boolean _ableToOpenWindow = true;
		/// <summary>
		/// One command ID shared by InsertMenu, ModifyMenu and the WndProc switch.
		/// </summary>
		private const Int32 _ManualUpdateSysMenuID = 1000;
		private const Int32 WM_SYSCOMMAND = 0x112;
		private const Int32 MF_ENABLED = 0x00000;
		private const Int32 MF_GRAYED = 0x00001;
		private const Int32 MF_SEPARATOR = 0x800;
		private const Int32 MF_BYPOSITION = 0x400;

		/// <summary>
		/// Runs on a pool thread. Any exception is reported as the update server not being reached,
		/// never as up to date.
		/// </summary>
		private void ManualCheckForUpdateAsync(object state)
		{
			// The item is created up front so the catch block has an object to flag when
			// IsUpdateRequired throws.
			NetSparkleAppCastItem appCastItem = new NetSparkleAppCastItem();
			Boolean updateState = false;

			// Cleared before the network call so that repeated menu clicks are ignored until
			// ManualCheckForUpdateCompleted resets it.
			_ableToOpenWindow = false;

			try
			{
				if (_sparkle.IsUpdateRequired(_sparkle.GetApplicationConfig(), out appCastItem, true))
				{
					updateState = true;
				}
			}
			catch (Exception)
			{
				appCastItem.NoInternetFound = true;
			}

			ManualCheckForUpdateCompleted(updateState, appCastItem);
		}

		/// <summary>
		/// The flag is reset only after the synchronous Invoke returns, so a new check cannot start
		/// while the result UI is being chosen.
		/// </summary>
		private void ManualCheckForUpdateCompleted(Boolean updateState, NetSparkleAppCastItem appCastItem)
		{
			this.Dispatcher.Invoke(new Action(() =>
			{
				if (updateState)
				{
					_sparkle.ShowUpdateNeededUI(appCastItem);
				}
				else
				{
					// With no update needed, appCastItem tells an offline failure apart from being
					// up to date.
					if (appCastItem.NoInternetFound)
					{
						_sparkle.ShowInternetErrorUI(appCastItem.ErrorCode);
					}
					else
					{
						_sparkle.ShowUpToDateUI();
					}
				}
			}));

			_ableToOpenWindow = true;
		}

        /// <summary>
        /// Starts true, so the window can close before the first navigation.
        /// </summary>
        private bool _allowClosing = true;
    }
}
