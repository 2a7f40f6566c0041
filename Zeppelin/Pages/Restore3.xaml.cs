/*
 * Restore page that logs itself when built and shows sidebar step 4. Closing is allowed here,
 * because only Restore2 blocks it. Back returns to Prepare1 and Next goes to Complete.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Navigation;
using Zeppelin;

namespace Zeppelin.Pages
{
	/// <summary>
	/// Interaction logic for Restore3.xaml
	/// </summary>
	public partial class Restore3 : Page
	{
		public Restore3()
		{
            InitializeComponent();
            Dds.RecoveryLogger.Log(Zeppelin.Resources.MainResource.Restore3);
        }

		private void ButtonBack_Click(object sender, RoutedEventArgs e)
		{
            NavigationService.Source = new Uri("Pages\\Prepare1.xaml", UriKind.Relative);
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Source = new Uri("Pages\\Complete.xaml", UriKind.Relative);
        }

    }
}
