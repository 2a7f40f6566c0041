/*
 * Error page that logs itself when built. Its Back handler has no body, so clicking Back stays on
 * the page. Next returns to Prepare2, which MainWindow maps to sidebar step 3.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Zeppelin;

namespace Zeppelin.Pages
{
    /// <summary>
    /// Interaction logic for Error2.xaml
    /// </summary>
    public partial class Error2 : Page
    {
        public Error2()
        {
            InitializeComponent();
            Dds.RecoveryLogger.Log(Zeppelin.Resources.MainResource.Error2);
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Source = new Uri("Pages\\Prepare2.xaml", UriKind.Relative);
        }

    }
}
