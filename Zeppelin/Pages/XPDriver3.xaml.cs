/*
 * Last driver-install page, which logs itself when built. Next goes to Recover1, where MainWindow
 * switches the sidebar to step 2 and grays the update menu item. Back defers to App's cancel
 * message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Forms;

namespace Zeppelin.Pages
{
    /// <summary>
    /// Interaction logic for XPDriver3.xaml
    /// </summary>
    public partial class XPDriver3 : Page
    {
        public XPDriver3()
        {
            InitializeComponent();
            Dds.RecoveryLogger.Log(Zeppelin.Resources.MainResource.XPDriver3);
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ((App)App.Current).ShowAppCancelMessage();
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Source = new Uri("Pages\\Recover1.xaml", UriKind.Relative);
        }

    }
}
