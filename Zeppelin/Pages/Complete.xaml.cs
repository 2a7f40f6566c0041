/*
 * Final wizard page, which writes a log entry when it is built. Next shuts the application down,
 * and Back asks App to show its cancel message. The link's URI is handed to Process.Start, and
 * marking the event handled stops the Frame from navigating to it itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using Zeppelin;

namespace Zeppelin.Pages
{
    /// <summary>
    /// Interaction logic for Complete.xaml
    /// </summary>
    public partial class Complete : Page
    {
        public Complete()
        {
            InitializeComponent();
            Dds.RecoveryLogger.Log(Zeppelin.Resources.MainResource.Complete);
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ((App)App.Current).ShowAppCancelMessage();
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.ToString()));
            e.Handled = true;
        }

    }
}
