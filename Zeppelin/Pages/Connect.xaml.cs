/*
 * Wizard page that logs itself when built. Next moves to Prepare1, which MainWindow maps to
 * sidebar step 1. Back defers to App's cancel message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Zeppelin;

namespace Zeppelin.Pages
{
    /// <summary>
    /// Interaction logic for Connect.xaml
    /// </summary>
    public partial class Connect : Page
    {
        public Connect()
        {
            InitializeComponent();
            Dds.RecoveryLogger.Log(Zeppelin.Resources.MainResource.Connect);
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ((App)App.Current).ShowAppCancelMessage();
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Source = new Uri("Pages\\Prepare1.xaml", UriKind.Relative);
        }
    }
}
