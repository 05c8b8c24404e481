/*
 * A user control that shows health-check rows in a grid and routes each row's button either to
 * opening that check's HTML issues report or to the view model. It also navigates away by
 * replacing the contents of its parent Grid. The view model's DoBack delegate points at the same
 * back routine as this control, so either side can restore the previous page.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ScoutUI.ViewModels;
using ScoutUtil.Models;
using ScoutUtil.Properties;
using ScoutUtil.Utils;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.HealthCheck;
using TelemetryService = ScoutUtil.Utils.TelemetryService;

namespace ScoutUI
{
    /// <summary>
    ///     Interaction logic for HealthCheckDataCollectionUI.xaml
    /// </summary>
    public partial class HealthCheckDataCollectionUI : UserControl
    {
        /// <summary>
        /// The control put back into the parent Grid on cancel; it stays null when no page is
        /// passed in.
        /// </summary>
        private readonly UserControl backPage;
        private readonly HealthCheckDataCollectionViewModel vm;

        public ObservableCollection<RowData> data { get; set; }

        public HealthCheckDataCollectionUI(UserControl page = null)
        {
            backPage = page;
            vm = new HealthCheckDataCollectionViewModel();
            // The delegate is set before DataContext, so the view model can navigate back as soon
            // as it is bound.
            vm.DoBack = cancel_button_click;
            DataContext = vm;

            backPage = page;
            InitializeComponent();
                GlobalContext.CurrentPage = TelemetryService.ScoutPage.HealthChecking;
        }

        //from row button
        private void OnVmButtonClick(object sender, RoutedEventArgs e)
        {
            // The clicked row is taken as the grid's current selection.
            var selectedData = (RowData)dataGrid.SelectedItem;
            if (selectedData.action == ScoutUtil.Properties.Resources.ViewCheckDetails)
            {
                CommonUtil.AddFullControlForCurrentUser(HealthCheckConstants.HealthCheckLogPath);
                GlobalContext.CurrentPage = TelemetryService.ScoutPage.None;
                // For a row named Disk that started at T, this builds
                // HealthCheckDataPath\Disk\T-issues.html.
                var path = Path.Combine(HealthCheckConstants.HealthCheckDataPath,
                    selectedData.name + "\\" + selectedData.startRunningTime + "-issues.html");
                OpenDetailsHtmlReport(path);
                return;
            }

            vm.OnRowActionClick((RowData)dataGrid.SelectedItem);
        }


        public void OpenDetailsHtmlReport(object parameter)
        {
            try
            {
                // Starting a file path opens it in the shell's associated application; any failure
                // is logged and not rethrown.
                Process.Start((string)parameter);
            }
            catch (Exception ex)
            {
                Logging.Error("OpenDetailsHtmlReport exception: " + ex.Message, ex);
            }
        }


        private void cancel_button_click()
        {
            // Need to get a reference to the parent grid so we can change its children.
            var parentGrid = (Grid)Parent;
            // Clearing first leaves the back page as the Grid's only child.
            parentGrid.Children.Clear();
            parentGrid.Children.Add(backPage);
        }

        private void onCheckDoneClick(object sender, RoutedEventArgs e)
        {
            var parentGrid = (Grid)Parent;
            parentGrid.Children.Clear();
            parentGrid.Children.Add(GlobalContext.HomePage);
            try
            {
                // The cast or the null window throws inside the try, so the home page swap still
                // stands and only the banner update is skipped.
                var mainUi = (MainWindow)Window.GetWindow(parentGrid);
                mainUi.mainBannerTitle.Text = HealthCheckBrandingUtil.MainBannerTitle;
            }
            catch (Exception exception)
            {
                Logging.Error("Fail to get window with Exception: " + exception.Message);
            }
        }
    }
}
