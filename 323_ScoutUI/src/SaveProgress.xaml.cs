/*
 * Shows progress while a bundle is saved to a file path, optionally masking it first, and replaces
 * itself in its parent Grid when the view model reports an outcome. The constructor wires four
 * callbacks into SaveProgressViewModel and makes it the DataContext before InitializeComponent. On
 * Loaded, the controls are set up for either a masked or a plain save, and then the save command
 * runs. Success shows SaveDone, save failure returns to the back page, and mask failure shows
 * DataMaskingError, so the control must sit directly in a Grid when these handlers run.
 */
using ScoutUI.ViewModels;
using ScoutUtil.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ScoutUtil.Properties;
using ScoutUI.DataMaskingControls;

namespace ScoutUI
{
    public partial class SaveProgress : UserControl , IBack
    {
        private UserControl backPage;
        /// <summary>
        /// Read from the shared upload context on every access, so the Loaded setup reflects the
        /// value at load time.
        /// </summary>
        public bool IsDataMaskingEnabled { get => ScoutUtil.Utils.TelemetryService.UploadContext.IsDataMaskingEnabled; }

        public UserControl BackPage { get => backPage; }

        public SaveProgress(string saveFilePath, UserControl page = null)
        {
            var viewModel = new SaveProgressViewModel(saveFilePath)
            {
                OnSaveBundleSuccess = SaveBundleSuccessHandler,
                OnSaveBundleFailure = SaveBundleFailureHandler,
                OnMaskBundleFailure = MaskBundleFailureHandler,
                OnMaskBundleProgress = MaskBundleProgressHandler
            };

            backPage = page;
            DataContext = viewModel;
            
            InitializeComponent();

            Loaded += SaveProgress_Loaded;
        }

        private void SaveProgress_Loaded(object sender, RoutedEventArgs e)
        {
            // With masking, the progress bar shows and the button is disabled, light blue and
            // labelled Continue. Without masking, the saving label shows and the button is red,
            // enabled and labelled Cancel. The save command starts only after this setup.
            lblProgressBarSaving.Visibility = IsDataMaskingEnabled ? Visibility.Hidden : Visibility.Visible;
            pbStatus.Visibility = IsDataMaskingEnabled ? Visibility.Visible : Visibility.Collapsed;
            cancel_button.IsEnabled = !IsDataMaskingEnabled;
            cancel_button.Background = IsDataMaskingEnabled ? Brushes.SkyBlue : new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            lblButton.Text = IsDataMaskingEnabled ? ScoutUtil.Properties.Resources.Continue : ScoutUtil.Properties.Resources.RowActionCancel;
            Keyboard.Focus(cancel_button);
            ((SaveProgressViewModel)DataContext).SaveBundleCommand.Execute(null);
        }

        public void SaveBundleSuccessHandler(SaveBundleSuccessEventArgs args)
        {
            // Clearing the Grid also removes this control, so the new page replaces all of the
            // Grid's content.
            var grid = Parent as Grid;
            grid.Children.Clear();

            var saveDone = new SaveDone(args.SaveBundlePath);
            grid.Children.Add(saveDone);
        }

        public void SaveBundleFailureHandler(SaveBundleFailureEventArgs args)
        {
            var grid = Parent as Grid;
            grid.Children.Clear();

            // A CollectionComplete page created here is kept in backPage, so later failures reuse
            // it.
            if (backPage == null)
            {
                backPage = new CollectionComplete(this);
            }
            grid.Children.Add(backPage);
        }

        public void MaskBundleFailureHandler(MaskBundleFailureEventArgs args)
        {
            var grid = Parent as Grid;
            grid.Children.Clear();

            var error = new DataMaskingError(this, args.ErrorString);
            grid.Children.Add(error);
        }

        public void MaskBundleProgressHandler()
        {
            // Runs on the UI thread and blocks the caller until it finishes. Each report adds 15,
            // and WPF coerces Value to the bar's Maximum, so extra reports leave the bar full.
            Dispatcher.Invoke(() =>
            {
                lblStatusTitle.Text = ScoutUtil.Properties.Resources.DataMasking_Processing;
                pbStatus.Value = pbStatus.Value + 15;
            });
        }
    }
}
