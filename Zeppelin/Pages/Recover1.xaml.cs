 /*
  * Recovery step page. It logs its entry and on Next moves to Recover2, whose loading starts the
  * wipe. Back goes to the application's cancel prompt.
  */
 using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Zeppelin.Dds;
using Zeppelin.Resources;


// ReSharper disable CheckNamespace
namespace Zeppelin.Pages // ReSharper restore CheckNamespace
{
    public partial class Recover1 : Page
    {
        public Recover1()
        {
            InitializeComponent();
            RecoveryLogger.Log(MainResource.Recover1, "");
        }



   
        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).ShowAppCancelMessage();
        }


        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            // Recover2 starts its flasher runs from its Loaded handler, so navigating there begins
            // the wipe without further input.
            NavigationService.Source = new Uri("Pages\\Recover2.xaml", UriKind.Relative);
        }

    }
}
