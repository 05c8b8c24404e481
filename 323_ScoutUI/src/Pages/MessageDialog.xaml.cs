/*
 * WPF control whose exit button ends the whole process and whose hyperlink opens a help address
 * from the branding utility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using ScoutUtil.Utils;
using ScoutUtil.Utils.HealthCheck;

namespace ScoutUI.Pages
{
    /// <summary>
    /// Interaction logic for MessageDialog.xaml
    /// </summary>
    public partial class MessageDialog : UserControl
    {

        public MessageDialog()
        {
            InitializeComponent();
        }

        private void Exit_button_Click(object sender, RoutedEventArgs e)
        {
            // Ends the entire process with exit code 0, not just this dialog.
            System.Environment.Exit(0);
        }

        private void Hyperlink_eDoc(object sender, RequestNavigateEventArgs e)
        {
            // Opens the address from GetHelpURL, not the event's Uri.
            PSUtils.LaunchUrl(HealthCheckBrandingUtil.GetHelpURL());
        }
    }
}
