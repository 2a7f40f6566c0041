 /*
  * Preparation page that picks the next step from the Windows version. Windows XP systems go to an
  * XP driver page before recovery, and all others go straight to Recover1. Back defers to the
  * application's cancel prompt.
  */
 using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Zeppelin.Dds;
using Zeppelin.Resources;
using Application = System.Windows.Application;


// ReSharper disable CheckNamespace
namespace Zeppelin.Pages // ReSharper restore CheckNamespace
{
    public partial class Prepare1 : Page
    {
        public Prepare1()
        {
            InitializeComponent();
            RecoveryLogger.Log(MainResource.Prepare1, "");
        }



        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).ShowAppCancelMessage();
        }


        /// <summary>
        /// Both parts of the version must match: Major must be 5 and Minor must be 1 or 2. For
        /// example, 5.0, 6.1 or 10.0 falls to the else branch and reaches Recover1.
        /// </summary>
        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            // ver 5.1 == Windows XP 32bit, 5.2 == Windows XP 64bit
            if (Environment.OSVersion.Version.Major == 5 && (Environment.OSVersion.Version.Minor == 1 || 
                Environment.OSVersion.Version.Minor == 2))
            {
                NavigationService.Source = new Uri("Pages\\XPDriver1.xaml", UriKind.Relative);
            }
            else
            {
                NavigationService.Source = new Uri("Pages\\Recover1.xaml", UriKind.Relative);
            }
        }

       
    }
}
