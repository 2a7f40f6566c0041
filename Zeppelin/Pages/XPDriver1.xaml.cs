/*
 * First driver-install page, which logs itself when built. Its name matches no sidebar rule, so
 * MainWindow shows step 0. Next goes to XPDriver2, and Back defers to App's cancel message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Forms;

namespace Zeppelin.Pages
{
    /// <summary>
    /// Interaction logic for XPDriver1.xaml
    /// </summary>
    public partial class XPDriver1 : Page
    {
        public XPDriver1()
        {
            InitializeComponent();
            Dds.RecoveryLogger.Log(Zeppelin.Resources.MainResource.XPDriver1);
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ((App)App.Current).ShowAppCancelMessage();
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Source = new Uri("Pages\\XPDriver2.xaml", UriKind.Relative);
        }

    }
}
