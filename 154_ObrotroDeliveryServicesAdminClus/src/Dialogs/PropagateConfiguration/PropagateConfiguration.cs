/*
 * Shows a configuration propagation across the cluster as a progress dialog. The dialog gives its
 * Dispatcher to the view model and, once loaded, calls Initialize. Initialize points the
 * controller at a shared PropagationProgressViewModel, locks the buttons and runs
 * ClusterPropagateController.DoPropagateConfiguration on a BackgroundWorker. Progress percent is
 * copied from that shared model whenever it raises PropertyChanged. On completion the OK button is
 * re-enabled, and the icon, title and message are chosen from the model's IsErrored flag.
 */
namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.PropagateConfiguration
{
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls;
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Properties;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    public partial class PropagateConfigurationDialog : MMCOkCancelDialog<PropagateConfigurationViewModel>
    {
        public PropagateConfigurationDialog()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
            ((DialogViewModelBase)this.ViewModel).Dispatcher = this.Dispatcher;
            // Propagation starts on Loaded rather than in the constructor, so properties assigned
            // after construction, such as Controller, are in place when Initialize runs.
            this.Loaded += this.StartPropagation;
        }

        private void StartPropagation(object sender, RoutedEventArgs routedEventArgs)
        {
            this.ViewModel.Initialize();
        }
    }

    public class PropagateConfigurationViewModel : ProgressMessageBoxViewModel, IPropagationProgressDetails
    {
        public PropagateConfigurationViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            this.WindowTitle = Resources.PropagateChanges_Dialog_Title;
            this.SuccessTitle = Resources.PropagateConfigurationDialog_PropagateSuccessful;
            // This one instance is shared with the controller in Initialize, so progress the
            // controller reports reaches both the grid and the percent bar.
            this.PropagationProgressDetails = new PropagationProgressViewModel { ShowColumnTitles = true };
            this.PropagationProgressDetails.PropertyChanged += this.OnPropagationProgressDetailsPropertyChanged;

            ShowHeaderContent = false;
            ShowFooterContent = true;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Controller must be assigned before this point; a null Controller throws here, before
            // any work starts.
            this.Controller.ProgressViewModel = this.PropagationProgressDetails;

            this.ShowFooterContent = true;

            // The user can neither cancel nor confirm while propagation runs; OK is re-enabled
            // only in PropagationCompleted.
            this.CancelButtonVisibility = Visibility.Collapsed;
            this.OkButtonEnabled = false;

            if (this.Dispatcher != null)
            {
                // Invoke is synchronous, and it makes the worker start from the UI thread, so
                // BackgroundWorker raises RunWorkerCompleted back on that thread.
                this.Dispatcher.Invoke(new Action(this.StartPropagate));
            }
            else
            {
                this.StartPropagate();
            }
        }

        public ClusterPropagateController Controller { get; set; }

        public PropagationProgressViewModel PropagationProgressDetails { get; private set; }

        public string SuccessTitle { get; set; }

        /// <summary>
        /// Propagate the configuration in a background thread and update the UI when 
        /// result is known.
        /// </summary>
        private void StartPropagate()
        {
            Logger.TraceInfo("PropagateConfigurationViewModel.StartPropagate");
            this.IsBusy = false;
            this.InProgress = true;
            var worker = new BackgroundWorker();
            // Only the controller call runs off the UI thread; it reports status through
            // PropagationProgressDetails rather than through the worker's own progress events.
            worker.DoWork += ((sender, e) => this.Controller.DoPropagateConfiguration());
            worker.RunWorkerCompleted += this.PropagationCompleted;
            worker.RunWorkerAsync();
        }

        private void PropagationCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.IsCompleted = true;
            this.OkButtonEnabled = true;
            this.Title = null;
            
            // The outcome comes from the progress model's IsErrored flag. A success uses
            // SuccessTitle and sets no CompletedMessage.
            if (this.PropagationProgressDetails.IsErrored)
            {
                this.CompletedIcon = Icon.Validation_Error;
                this.CompletedTitle = Resources.PropagateConfigurationDialog_Failure_Title;
                this.CompletedMessage = Resources.PropagateConfigurationDialog_Failure_Message;
            }
            else
            {
                this.CompletedIcon = Icon.Success;
                this.CompletedTitle = this.SuccessTitle;
            }
        }

        private void OnPropagationProgressDetailsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the progress model re-copies the percent, not only changes to
            // ProgressPercent itself.
            this.ProgressPercent = this.PropagationProgressDetails.ProgressPercent;
        }
    }
}
