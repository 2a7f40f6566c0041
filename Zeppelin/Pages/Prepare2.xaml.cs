 /*
  * Preparation page between recovery and restore. It logs its entry, leaves Back to the
  * application's cancel prompt, and on Next moves to Restore1, the first restore page.
  */
 using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using Zeppelin.Resources;

using Application = System.Windows.Application;
using LogLib;
using Zeppelin.Dds;

// ReSharper disable CheckNamespace
namespace Zeppelin.Pages // ReSharper restore CheckNamespace
{
    public partial class Prepare2 : Page
    {
        public Prepare2()
        {
            InitializeComponent();
            RecoveryLogger.Log(MainResource.Prepare2, "");
        }



        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).ShowAppCancelMessage();
        }

  
        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is checked here. The restore work starts only later, when Restore2 loads.
            NavigationService.Source = new Uri("Pages\\Restore1.xaml", UriKind.Relative);   
        }
    }
}
