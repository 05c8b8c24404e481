/*
 * Shows upload progress, with an optional masking phase before the upload, and replaces itself in
 * its parent Grid when UploadProgressViewModel reports an outcome. The constructor wires six
 * callbacks and sets the view model as DataContext. Unlike the save page, Loaded only configures
 * the controls and starts nothing itself. Success shows UploadDone, failure shows UploadError,
 * cancellation returns to the back page, and mask failure shows DataMaskingError. Each of these
 * four outcomes re-enables the settings button in the main window, while the progress and
 * completion callbacks update the controls through the Dispatcher.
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
    public partial class UploadProgress : UserControl
    {
        private UserControl backPage;

        public bool IsDataMaskingEnabled { get => ScoutUtil.Utils.TelemetryService.UploadContext.IsDataMaskingEnabled; }

        public UploadProgress(UserControl page = null)
        {
            var viewModel = new UploadProgressViewModel()
            {
                OnUploadBundleSuccess = UploadBundleSuccessHandler,
                OnUploadBundleFailure = UploadBundleFailureHandler,
                OnUploadBundleCancelled = UploadBundleCancelHandler,
                OnMaskBundleFailure = MaskBundleFailureHandler,
                OnMaskBundleProgress = MaskBundleProgressHandler,
                OnMaskBundleCompleted = MaskBundleCompletedHandler,
            };

            DataContext = viewModel;
            backPage = page;

            InitializeComponent();

            Loaded += UploadProgress_Loaded;
        }

        public UserControl BackPage { get => backPage; }

        private void UploadProgress_Loaded(object sender, RoutedEventArgs e)
        {
            // The title starts as the masking text when masking is on. MaskBundleCompletedHandler
            // later switches it to the uploading text.
            lblStatusTitle.Text = IsDataMaskingEnabled ? ScoutUtil.Properties.Resources.DataMasking_Processing : ScoutUtil.Properties.Resources.Uploading;
            pbStatus.Visibility = IsDataMaskingEnabled ? Visibility.Visible : Visibility.Collapsed;
            progressBarMessage.Visibility = IsDataMaskingEnabled ? Visibility.Hidden : Visibility.Visible;
            stopupload_button.IsEnabled = !IsDataMaskingEnabled;
            stopupload_button.Background = IsDataMaskingEnabled ? Brushes.SkyBlue : new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            lblButton.Text = IsDataMaskingEnabled ? ScoutUtil.Properties.Resources.Continue : ScoutUtil.Properties.Resources.StopUpload;
            Keyboard.Focus(stopupload_button);
        }

		public void UploadBundleSuccessHandler(UploadBundleSuccessEventArgs args)
		{
			// Clearing the parent Grid removes this control, and UploadDone receives the upload ID
			// from the success arguments.
			var grid = this.Parent as Grid;
			grid.Children.Clear();

			var uploadDone = new UploadDone(args.UploadID);
			grid.Children.Add(uploadDone);

			// Enable settings button in the main window as collection is complete.
			EnableSettingsButton();
		}

        public void UploadBundleFailureHandler(UploadBundleFailureEventArgs args)
        {
            var grid = Parent as Grid;
            grid.Children.Clear();

            // UploadError receives backPage exactly as it was passed in, which may be null, unlike
            // the cancel path below.
            var uploadErr = new UploadError(backPage);
            grid.Children.Add(uploadErr);

			// Enable settings button in the main window as collection is complete.
			EnableSettingsButton();
		}

        public void UploadBundleCancelHandler(UploadBundleCancelledEventArgs args)
        {
            var grid = Parent as Grid;
            grid.Children.Clear();

            // A CollectionComplete page created here is stored in backPage, so a later cancel
            // reuses it.
            if (backPage == null)
            {
                backPage = new CollectionComplete(this);
            }
            grid.Children.Add(backPage);

			// Enable settings button in the main window as collection is complete.
			EnableSettingsButton();
		}

        public void MaskBundleFailureHandler(MaskBundleFailureEventArgs args)
        {
            var grid = Parent as Grid;
            grid.Children.Clear();
            
            var error = new DataMaskingError(this, args.ErrorString);
            grid.Children.Add(error);
            
            EnableSettingsButton();
        }

        public void MaskBundleProgressHandler()
        {
            // On the UI thread, hides the upload message and adds 15 per report. WPF caps Value at
            // the bar's Maximum.
            Dispatcher.Invoke(() =>
            {
                progressBarMessage.Visibility = Visibility.Hidden;
                pbStatus.Value = pbStatus.Value + 15;
            });
        }

        public void MaskBundleCompletedHandler()
        {
            // Only the title changes, and the progress bar keeps the value that masking left.
            Dispatcher.Invoke(() => lblStatusTitle.Text = ScoutUtil.Properties.Resources.Uploading);
        }

        private void EnableSettingsButton()
        {
            // The cast requires the application's main window to be a MainWindow, otherwise it
            // throws InvalidCastException.
            MainWindow window = (MainWindow)Application.Current.MainWindow;
			window.SettingsButton.IsEnabled = true;
		}
    }
}
