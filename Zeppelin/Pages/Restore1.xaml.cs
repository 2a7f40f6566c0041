 /*
  * First restore page. It logs its entry, leaves Back to the application's cancel prompt, and on
  * Next moves to Restore2, whose loading starts the flasher runs.
  */
 using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using LogLib;
using Zeppelin.Dds;
using Zeppelin.Resources;
using Application = System.Windows.Application;

// ReSharper disable CheckNamespace
namespace Zeppelin.Pages // ReSharper restore CheckNamespace
{
    public partial class Restore1 : Page
    {
        public Restore1()
        {
            InitializeComponent();
            RecoveryLogger.Log(MainResource.Restore1, "");
      
        }
		 


        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).ShowAppCancelMessage();
        }

   
        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is checked before leaving. Restore2 begins its restore from its Loaded
            // handler as soon as it appears.
            NavigationService.Source = new Uri("Pages\\Restore2.xaml", UriKind.Relative);           
        }
    }
}
