/*
 * Error page that logs itself when built. Its Back handler has no body, so clicking Back stays on
 * the page. Next restarts the wizard at Intro, which shows sidebar step 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Zeppelin;

namespace Zeppelin.Pages
{
    /// <summary>
    /// Interaction logic for Error1.xaml
    /// </summary>
    public partial class Error1 : Page
    {
        public Error1()
        {
            InitializeComponent();
            Dds.RecoveryLogger.Log(Zeppelin.Resources.MainResource.Error1);
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
           NavigationService.Source = new Uri("Pages\\Intro.xaml", UriKind.Relative);
        }

    }
}
