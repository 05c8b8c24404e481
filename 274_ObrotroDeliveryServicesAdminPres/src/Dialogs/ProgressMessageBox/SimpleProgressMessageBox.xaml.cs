/*
 * Shows a progress dialog that runs one delegate off the UI thread. The window creates its view
 * model, hands it the window's Dispatcher and calls Initialize once loaded. The view model then
 * switches into the in-progress state with every button hidden, runs Action on a BackgroundWorker
 * and closes the dialog with DialogResult.None when the worker completes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox
{
    public partial class SimpleProgressMessageBox : MMCSimpleProgressMessageBoxDialog
    {
        public SimpleProgressMessageBox()
        {
            InitializeComponent();
            InitializeViewModel();
            // Without a Dispatcher, Initialize runs StartAction directly on whatever thread calls
            // it.
            ViewModel.Dispatcher = Dispatcher;

            // Start the process when we start
            Loaded += StartProcess;
        }

        private void StartProcess(object sender, RoutedEventArgs e)
        {
            ViewModel.Initialize();
        }
    }

    public class SimpleProgressMessageBoxViewModel : ProgressMessageBoxViewModel
    {
        public SimpleProgressMessageBoxViewModel(CustomMessageBox.IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            IsIndeterminate = true;
        }

        public System.Action Action { get; set; }

        public override void Initialize()
        {
            base.Initialize();

            //Do the Action on the main Dispatcher thread and start the process spinning.
            if(Dispatcher != null)
            {
                Dispatcher.Invoke(StartAction);
            }
            else
            {
                StartAction();
            }
        }

        private void StartAction()
        {
            // Clearing IsBusy while setting InProgress keeps CanClose false. InProgress shows a
            // disabled OK, which the next lines hide as well, leaving no button until the dialog
            // closes itself.
            IsBusy = false;
            InProgress = true;
            CancelButtonVisibility = Visibility.Collapsed;
            OkButtonVisibility = Visibility.Collapsed;

            var backgroundWorker = new System.ComponentModel.BackgroundWorker();
            backgroundWorker.DoWork += (sender, e) => DoAction();
            backgroundWorker.RunWorkerCompleted += ActionCompleted;
            backgroundWorker.RunWorkerAsync();
        }

        private void DoAction()
        {
            Admin.Utils.Logging.Logger.TraceInfo("SimpleProgressMessageBoxViewModel.DoAction: Start");
            // A null Action is allowed. The worker then only logs start and end, and the dialog
            // closes at once.
            if (Action != null)
            {
                Action();
            }
            Admin.Utils.Logging.Logger.TraceInfo("SimpleProgressMessageBoxViewModel.DoAction: End");
        }

        private void ActionCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            Close(DialogResult.None);
        }
    }
}
