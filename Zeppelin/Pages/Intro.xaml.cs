 /*
  * First page of the flow. It logs its own entry when it is built, leaves Back to the
  * application's cancel prompt, and sends Next to the Connect page.
  */
 using System;
using System.Windows;
using System.Windows.Controls;
using Rallerix.SupportDLL;
using Zeppelin.Dds;
using Zeppelin.Resources;
using Application = System.Windows.Application;


// ReSharper disable CheckNamespace
namespace Zeppelin.Pages // ReSharper restore CheckNamespace
{
    /// <summary>
    /// Interaction logic for Intro.xaml
    /// </summary>
    public partial class Intro : Page
    {
        public Intro()
        {
            // InitializeComponent runs first so the controls declared in XAML exist. The entry is
            // then logged with the page's resource title and an empty detail, the same pattern
            // every page here uses.
            InitializeComponent();
            RecoveryLogger.Log(MainResource.Intro, "");

        }


        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).ShowAppCancelMessage();
        }
        
        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Source = new Uri("Pages\\Connect.xaml", UriKind.Relative);
            
        }
    }
}
