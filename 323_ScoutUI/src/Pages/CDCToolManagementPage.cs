/*
 * Lets the user tick CDC tools, refresh their status and save the ticked ones to shared state. The
 * window binds to CdcToolManagementViewModel.Instance and works directly on its toolList. Saving
 * writes the ticked rows to CdcContext.SelectedTools. It closes the window only when none of them
 * is not present or not installed; otherwise an error dialog names those tools and the window
 * stays open. The download button is enabled only while some tool has one of those two statuses.
 * That state is checked again at construction and after each refresh.
 */
namespace ScoutUI.Pages
{
    using ScoutUI.ViewModels;
    using ScoutUtil.Utils;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Interaction logic for the CDCToolManagementPage.xaml.
    /// </summary>
    public partial class CDCToolManagementPage : Window
    {
        public CdcToolManagementViewModel vm;

        public CDCToolManagementPage()
        {
            this.vm = CdcToolManagementViewModel.Instance;
            this.DataContext = this.vm;
            this.InitializeComponent();
            // This must follow InitializeComponent, because DownloadButton is only assigned once
            // the XAML has loaded.
            this.SetDownloadButtonStatus();
        }

        private void SaveButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            // SelectedTools is replaced even when the error dialog is shown below.
            CdcContext.SelectedTools = new System.Collections.Generic.List<ScoutUtil.Models.RowToolData>();
            System.Text.StringBuilder nonpresentTools = new System.Text.StringBuilder();
            foreach (ScoutUtil.Models.RowToolData tool in this.vm.toolList)
            {
                if (tool.SelectForUI)
                {
                    CdcContext.SelectedTools.Add(tool);
                }
            }

            foreach (ScoutUtil.Models.RowToolData tool in CdcContext.SelectedTools)
            {
                if (tool.Status.Equals(ScoutUtil.Properties.Resources.CdcStatusNotPresent) || tool.Status.Equals(ScoutUtil.Properties.Resources.CdcStatusNotInstalled))
                {
                    nonpresentTools.Append(tool.Tool);
                    nonpresentTools.Append(", ");
                }
            }

            // This is true only when at least one name plus ", " was appended. For example, "A, B,
            // " is trimmed to "A, B" by removing the last two characters.
            if (nonpresentTools.Length > 1)
            {
                nonpresentTools.Length -= 2;
                HealthCheckShowErrorDialog showErrorDialog = new HealthCheckShowErrorDialog 
                {
                    MessageContent = string.Format(ScoutUtil.Properties.Resources.CdcToolNotPresent, nonpresentTools.ToString()),
                    Owner = this
                };
                showErrorDialog.ShowDialog();
            }
            else
            {
                this.Close();
            }
        }

        private void DownloadButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            CDCToolDownloadPage cDCToolDownloadPage = new CDCToolDownloadPage 
            {
                Owner = this
            };
            cDCToolDownloadPage.ShowDialog();
        }

        private void RefreshStatus_Click(
            object sender,
            RoutedEventArgs e)
        {
            foreach (ScoutUtil.Models.RowToolData tool in this.vm.toolList)
            {
                CdcUtil.CheckTool(tool);
            }

            // CheckTool updates the row objects in place, and the grid is re-read so the new
            // statuses show.
            this.toolDataGrid.Items.Refresh();
            this.SetDownloadButtonStatus();
        }

        private void CancelButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnMachineSelectAllClick(
            object sender,
            RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) state clears every row,
            // like unchecked.
            if (this.SelectAllCheckBox.IsChecked == true)
            {
                foreach (ScoutUtil.Models.RowToolData tool in this.vm.toolList)
                {
                    tool.SelectForUI = true;
                }
            }
            else
            {
                foreach (ScoutUtil.Models.RowToolData tool in this.vm.toolList)
                {
                    tool.SelectForUI = false;
                }
            }
        }

        private void SetDownloadButtonStatus()
        {
            // With an empty toolList, Any returns false and the button is disabled.
            if (this.vm.toolList.Any(t => t.Status.Equals(ScoutUtil.Properties.Resources.CdcStatusNotPresent) || t.Status.Equals(ScoutUtil.Properties.Resources.CdcStatusNotInstalled)))
            {
                this.DownloadButton.IsEnabled = true;
            }
            else
            {
                this.DownloadButton.IsEnabled = false;
            }
        }
    }
}
