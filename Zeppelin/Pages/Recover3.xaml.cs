 /*
  * Page shown after the wipe. Back returns to Prepare1, and Next continues to Prepare2 toward the
  * restore. The hyperlink starts the support address that DDSBase returns for "recovery".
  */
 using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Rallerix.SupportDLL.ServerControllers;
using Zeppelin.Dds;
using Zeppelin.Resources;
using Application = System.Windows.Application;


// ReSharper disable CheckNamespace
namespace Zeppelin.Pages // ReSharper restore CheckNamespace
{
    public partial class Recover3 : Page
    {
        public Recover3()
        {
            InitializeComponent();
            RecoveryLogger.Log(MainResource.Recover3, "");
        }


        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Source = new Uri("Pages\\Prepare1.xaml", UriKind.Relative);
        }

   
        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Source = new Uri("Pages\\Prepare2.xaml", UriKind.Relative);           
        }




        /// <summary>
        /// The handler starts the address itself and marks the event handled. The routed event
        /// therefore goes no further, and the page's navigator does not also act on the link.
        /// </summary>
        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(DDSBase.GetSupportUrl("recovery"));
            e.Handled = true;
        }
    }
}
