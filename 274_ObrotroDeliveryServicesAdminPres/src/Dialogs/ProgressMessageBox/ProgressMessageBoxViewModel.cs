/*
 * Holds the state of a progress dialog. Two flags, InProgress and IsCompleted, decide which of the
 * inherited OK and Cancel buttons show and are enabled, while the other properties carry texts, an
 * icon and a percentage for the view to bind. Each flag setter calls SetButtonStates after storing
 * its value. IsCompleted clears InProgress first, so a finished dialog never reports both.
 * CanClose extends the base rule, so the window refuses to close from its frame while work is in
 * progress or the model is busy.
 */
using System.Windows;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox
{
    public class ProgressMessageBoxViewModel : DialogViewModelBase
    {

        public ProgressMessageBoxViewModel(ISimpleMessageBoxProvider messageBoxProvider) : base(messageBoxProvider)
        {
            // The model starts busy, so CanClose is false until something clears IsBusy. The next
            // three flags already hold these defaults, so their setters change nothing and
            // SetButtonStates is not run here. The buttons keep the base defaults of OK and Cancel
            // both visible and enabled.
            IsBusy = true;
            InProgress = false;
            IsCompleted = false;
            ShowHeaderContent = false;
            ShowFooterContent = false;
            ProgressPercent = 0;
        }

        private bool showHeaderContent;
        public bool ShowHeaderContent
        {
            get { return showHeaderContent; }
            set
            {
                if (showHeaderContent != value)
                {
                    showHeaderContent = value;
                    InvokePropertyChanged("ShowHeaderContent");
                }
            }
        }

        private bool showFooterContent;
        public bool ShowFooterContent
        {
            get { return showFooterContent; }
            set
            {
                if (showFooterContent != value)
                {
                    showFooterContent = value;
                    InvokePropertyChanged("ShowFooterContent");
                }
            }
        }

        private bool inProgress;
        public bool InProgress
        {
            get { return inProgress; }
            set
            {
                if (inProgress != value)
                {
                    inProgress = value;
                    SetButtonStates();
                    InvokePropertyChanged("InProgress");
                }
            }
        }

        private bool isCompleted;
        public bool IsCompleted
        {
            get { return isCompleted; }
            set
            {
                if (isCompleted != value)
                {
                    isCompleted = value;
                    // Example: going from in progress to completed, InProgress=false runs
                    // SetButtonStates with IsCompleted already true, giving an enabled OK and a
                    // hidden Cancel. The call below then repeats that result.
                    if (isCompleted)
                    {
                        InProgress = false;
                    }

                    SetButtonStates();
                    InvokePropertyChanged("IsCompleted");
                }
            }
        }

        private string inProgressMessage;
        public string InProgressMessage
        {
            get { return inProgressMessage; }
            set
            {
                if (inProgressMessage != value)
                {
                    inProgressMessage = value;
                    InvokePropertyChanged("InProgressMessage");
                }
            }
        }

        private string completedTitle;
        public string CompletedTitle
        {
            get { return completedTitle; }
            set
            {
                if (completedTitle != value)
                {
                    completedTitle = value;
                    InvokePropertyChanged("CompletedTitle");
                }
            }
        }

        private string completedMessage;
        public string CompletedMessage
        {
            get { return completedMessage; }
            set
            {
                if (completedMessage != value)
                {
                    completedMessage = value;
                    InvokePropertyChanged("CompletedMessage");
                }
            }
        }

        private Icon completedIcon;
        public Icon CompletedIcon
        {
            get { return completedIcon; }
            set
            {
                if (completedIcon != value)
                {
                    completedIcon = value;
                    InvokePropertyChanged("CompletedIcon");
                }
            }
        }

        /// <summary>
        /// This and IsIndeterminate are plain auto-properties that raise no PropertyChanged, so a
        /// binding only sees the value present when it first reads it.
        /// </summary>
        public string ErrorMessage { get; set; }

        private int progressPercent;
        public int ProgressPercent
        {
            get { return progressPercent; }
            set
            {
                if (progressPercent != value)
                {
                    progressPercent = value;
                    InvokePropertyChanged("ProgressPercent");
                }
            }
        }

        public bool IsIndeterminate { get; set; }

        
        /// <summary>
        /// InProgress takes priority over IsCompleted, though the IsCompleted setter keeps both
        /// from being true together. In the idle case only Cancel is shown and enabled, and
        /// OkButtonEnabled is left as it was.
        /// </summary>
        private void SetButtonStates()
        {
            if (InProgress)
            {
                OkButtonVisibility = Visibility.Visible;
                OkButtonEnabled = false;
                CancelButtonVisibility = Visibility.Collapsed;
            }
            else if (IsCompleted)
            {
                OkButtonVisibility = Visibility.Visible;
                OkButtonEnabled = true;
                CancelButtonVisibility = Visibility.Collapsed;
            }
            else
            {
                OkButtonVisibility = Visibility.Collapsed;
                CancelButtonVisibility = Visibility.Visible;
                CancelButtonEnabled = true;
            }

        }

        protected override bool CanClose
        {
            get { return !InProgress && !IsBusy; }
        }

        //implement DialogViewModelBase abstract method
        protected override void SaveChangesInternal()
        {            
        }

        /// <summary>
        /// Empty hook for derived models to start their work. The simple progress box calls it from
        /// its window's Loaded handler.
        /// </summary>
        public virtual void Initialize()
        {            
        }
    }
}
