/*
 * Driver-install page that logs itself when built and tells the user where to browse in the
 * hardware wizard. The folder comes from the running executable's startup path, with atmel_usb_dfu
 * appended. Next goes to XPDriver3, and Back defers to App's cancel message.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Forms;

namespace Zeppelin.Pages
{
    /// <summary>
    /// Interaction logic for XPDriver2.xaml
    /// </summary>
    public partial class XPDriver2 : Page
    {
        public XPDriver2()
        {
            InitializeComponent();
            Dds.RecoveryLogger.Log(Zeppelin.Resources.MainResource.XPDriver2);
            // StartupPath is the folder of the running executable, so the text names the
            // atmel_usb_dfu folder beside it.
            fileLocation = System.Windows.Forms.Application.StartupPath;
            fileLocationTextBlock.Text = 
                "In the Wizard, select Install from a list or specific\n location (Advanced) then click Next.\n\n"+
                "Under Search for the best driver ... browse to\n" + fileLocation+ "\\atmel_usb_dfu.\n"+
                "Click Next in the Wizard.";
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ((App)App.Current).ShowAppCancelMessage();
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Source = new Uri("Pages\\XPDriver3.xaml", UriKind.Relative);
        }

        private string fileLocation;
    }
}
