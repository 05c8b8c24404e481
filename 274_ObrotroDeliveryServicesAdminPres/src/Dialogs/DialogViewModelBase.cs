using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Obrotro.Console.CommonControls.DazzleResources;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Forms;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs
{
    /// <summary>
    /// Base view model for OK/Cancel dialogs. OK runs validation, confirmation and then a
    /// background save. Cancel runs a background cancel step. Each closes the dialog only when its
    /// work succeeds. While CanClose is false, the user cannot close the window with its close box.
    /// </summary>
    public abstract class DialogViewModelBase : IOkCancelDialogViewModel, INotifyPropertyChanged
    {
        private bool busy;
        private bool valid;
        private string invalidReason;
        private string infoMessageText;
        private Icon infoMessageIcon;
        private string extraText;
        private Visibility extraButtonVisibility;
        private bool extraButtonEnabled;
        private string okText;
        private Visibility okButtonVisibility;
        private bool okButtonAllowsCancel;
        private bool okButtonEnabled;
        private string cancelText;
        private Visibility cancelButtonVisibility;
        private bool cancelButtonEnabled;
        private IMmcDialogView view;
        private bool isClosing;
        private string windowTitle;
        private string title;
        private string description;
        private Window wpfWindow;
        private ICommand extraCommand;
        private ICommand okCommand;

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action ValidationError;

        /// <summary>
        /// The buttons start with OK and Cancel visible and enabled, and the extra button hidden
        /// and disabled.
        /// </summary>
        protected DialogViewModelBase(ISimpleMessageBoxProvider messageBoxProvider)
        {
            OkCommand = new DelegateCommand<object>(OkClick);
            CancelCommand = new DelegateCommand<object>(CancelClicked);
            ExtraButtonEnabled = false;
            ExtraButtonVisibility = Visibility.Collapsed;
            OkText = Resources.OkCancelViewModel_OkCancelViewModel_OK;
            OkButtonVisibility = System.Windows.Visibility.Visible;
            OkButtonEnabled = true;
            CancelText = Resources.OkCancelViewModel_OkCancelViewModel_Cancel;
            CancelButtonVisibility = System.Windows.Visibility.Visible;
            CancelButtonEnabled = true;
            MessageBoxProvider = messageBoxProvider;
        }

        /// <summary>
        /// Gets or sets the <see cref="Dispatcher" /> of the main thread.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }
        
        /// <summary>
        /// Gets or sets the <see cref="ISimpleMessageBoxProvider" />.
        /// </summary>
        public ISimpleMessageBoxProvider MessageBoxProvider { get; protected set; }
        
        /// <summary>
        /// Invoke the PropertyChangedEvent.
        /// </summary>
        /// <param name="propertyName">Name of the property that has been changed.</param>
        protected void InvokePropertyChanged([Localizable(false)] string propertyName)
        {
            // The handler is copied to a local first, so one removed on another thread between the
            // null check and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Queues work on the main thread.
        /// </summary>
        /// <param name="theWork">The work to do.</param>
        /// <param name="showBusySpinner">If true, will enable bussy spinner while doing the work.</param>
        public void DispatchWork(Action theWork, bool showBusySpinner = false)
        {
            // Dispatcher.Invoke is synchronous: the caller waits until the work has run on the
            // dispatcher's thread. Without a Dispatcher, the work runs on the calling thread.
            if (Dispatcher != null)
            {
                Dispatcher.Invoke(() => { ExecuteAction(theWork, showBusySpinner); });
            }
            else
            {
                ExecuteAction(theWork, showBusySpinner);
            }

        }
        
        /// <summary>
        /// With showBusySpinner, IsBusy is true only while theWork runs, which also switches the
        /// WinForms wait cursor on and off.
        /// </summary>
        private void ExecuteAction(Action theWork, bool showBusySpinner)
        {
            if (showBusySpinner)
            {
                IsBusy = true;
            }
            
            theWork();
            
            if (showBusySpinner)
            {
                IsBusy = false;
            }
        }



        /// <summary>
        /// Queue bacjground work. Base form will be disabled during the background operation.
        /// </summary>
        /// <param name="theWork">The background work to complete.</param>
        protected void DoBackgroundWork(Action theWork)
        {
            // The busy flag is raised inside the worker and cleared in the completion handler. An
            // exception from theWork arrives in args.Error and is rethrown from the completion
            // handler.
            DoBackgroundWork(() => {
                IsBusy = true;
                theWork();
                },
                (sender, args) => {
                    IsBusy = false;

                    // We need to watch for and handle/propogate exceptions that
                    // happen on background threads.
                    if (args.Error != null)
                        throw args.Error;
                });
        }

        /// <summary>
        /// Queue bacjground work. Base form will be disabled during the background operation.
        /// </summary>
        /// <param name="theWork">The background work to complete.</param>
        /// <param name="workerCompletedHandler">The action to preform after completion. Use this for error handling and UI updates.</param>
        /// <exception cref="ArgumentNullException">The value was null.</exception>
        protected void DoBackgroundWork(Action theWork, RunWorkerCompletedEventHandler workerCompletedHandler)
        {
            if (theWork == null)
            {
                throw new ArgumentNullException("theWork");
            }

            if(workerCompletedHandler == null)
            {
                throw new ArgumentNullException("workerCompletedHandler");
            }

            //Queue up Snapin work. Base form will be enabled while the background operation is ongoing.
            var backgroundWorker = new BackgroundWorker();
            // BackgroundWorker catches exceptions from DoWork and hands them to RunWorkerCompleted
            // in Error. When started from the UI thread, the completion handler runs back on that
            // thread.
            backgroundWorker.DoWork += (sender, e) => theWork();
            backgroundWorker.RunWorkerCompleted += workerCompletedHandler;
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Queue bacjground work. Base form will be disabled during the background operation.
        /// </summary>
        /// <param name="theWork">The background work to complete.</param>
        /// <param name="workerCompletedHandler">The action to preform after completion. Use this for error handling and UI updates.</param>
        /// <exception cref="ArgumentNullException">The value was null.</exception>
        protected void DoBackgroundWork(Action<object, DoWorkEventArgs> theWork, RunWorkerCompletedEventHandler workerCompletedHandler)
        {
            if (theWork == null)
            {
                throw new ArgumentNullException("theWork");
            }

            if (workerCompletedHandler == null)
            {
                throw new ArgumentNullException("workerCompletedHandler");
            }

            //Queue up Snapin work. Base form will be enabled while the background operation is ongoing.
            var backgroundWorker = new BackgroundWorker();
            // Passing the DoWorkEventArgs lets theWork set Cancel or Result, which the completion
            // handler then sees as Cancelled and Result.
            backgroundWorker.DoWork += (sender, e) => theWork(sender, e);
            backgroundWorker.RunWorkerCompleted += workerCompletedHandler;
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is busy.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is busy; otherwise, <c>false</c>.
        /// </value>
        public bool IsBusy
        {
            get
            {
                return busy;
            }

            protected set
            {
                // Only a real change notifies and updates the cursor, so setting the same value
                // again does nothing.
                if (busy != value)
                {
                    busy = value;
                    InvokePropertyChanged("IsBusy");

                    // Make sure WinForms Cursor is update also!!!
                    UpdateWaitCursor();
                }
            }
        }

        /// <summary>
        /// Updates the wait cursor to the WinForm cursor, needed when interacting with 3rd party ActiveX COM Controls.
        /// </summary>
        private void UpdateWaitCursor()
        {
            System.Windows.Forms.Cursor.Current = IsBusy ? System.Windows.Forms.Cursors.WaitCursor : System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Indicates that an info message has been set.
        /// </summary>
        public bool HasInfoMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// Sets an information message to be displayed. This is meant to be more visually noticeable then an HTML description.
        /// </summary>
        public string InfoMessageText
        {
            get
            {
                return infoMessageText;
            }
            set
            {
                if (infoMessageText != value)
                {
                    // The text is stored trimmed, so whitespace-only text becomes empty and
                    // HasInfoMessage false. The change check compares the untrimmed value with the
                    // trimmed stored one, so setting " a" after "a" notifies again.
                    infoMessageText = value != null ? value.Trim() : null;
                    HasInfoMessage = !String.IsNullOrEmpty(infoMessageText);

                    InvokePropertyChanged("HasInfoMessage");
                    InvokePropertyChanged("InfoMessageText");
                }
            }
        }

        /// <summary>
        /// Optional icon to display with info message.
        /// </summary>
        public Icon InfoMessageIcon
        {
            get
            {
                return infoMessageIcon;
            }
            set
            {
                if (infoMessageIcon != value)
                {
                    infoMessageIcon = value;
                    InvokePropertyChanged("InfoMessageIcon");
                }
            }
        }

        /// <summary>
        /// Flag to indicate the dialog is valid for save
        /// </summary>
        protected internal bool IsValid
        {
            get
            {
                return valid;
            }

            set
            {
                if (valid != value)
                {
                    valid = value;
                    InvokePropertyChanged("IsValid");
                }
            }
        }

        /// <summary>
        /// Gets or sets the invalid reason.
        /// </summary>
        /// <value>The invalid reason.</value>
        protected internal string InvalidReason
        {
            get
            {
                return invalidReason;
            }

            set
            {
                if (invalidReason != value)
                {
                    invalidReason = value;
                    InvokePropertyChanged("InvalidReason");
                }
            }
        }

        #region Dialog button definitions

        /// <summary>
        /// Sets the text that will be shown on the Extra button.
        /// </summary>
        public string ExtraText
        {
            get
            {
                return extraText;
            }

            set
            {
                // While the stored text is null or empty, every set notifies, even with the same
                // value. Once it is non-empty, only a value that differs under current-culture
                // comparison notifies.
                if (String.IsNullOrEmpty(extraText) || !extraText.Equals(value, StringComparison.CurrentCulture))
                {
                    extraText = value;
                    InvokePropertyChanged("ExtraText");
                }
            }
        }

        /// <summary>
        /// Sets the text that will be shown on the OK button.
        /// </summary>
        public string OkText
        {
            get
            {
                return okText;
            }

            set
            {
                // Same change rule as ExtraText.
                if (String.IsNullOrEmpty(okText) || !okText.Equals(value, StringComparison.CurrentCulture))
                {
                    okText = value;
                    InvokePropertyChanged("OkText");
                }
            }
        }

        /// <summary>
        /// Gets or sets the extra command.
        /// </summary>
        public ICommand ExtraCommand
        {
            get
            {
                return extraCommand;
            }

            set
            {
                if (extraCommand != value)
                {
                    extraCommand = value;
                    InvokePropertyChanged("ExtraCommand");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ok command.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                return okCommand;
            }

            set
            {
                if (okCommand != value)
                {
                    okCommand = value;
                    InvokePropertyChanged("OkCommand");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Extra button visibility.
        /// </summary>
        public Visibility ExtraButtonVisibility
        {
            get
            {
                return extraButtonVisibility;
            }

            set
            {
                if (extraButtonVisibility != value)
                {
                    extraButtonVisibility = value;
                    InvokePropertyChanged("ExtraButtonVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the OK button visibility.
        /// </summary>
        public Visibility OkButtonVisibility
        {
            get
            {
                return okButtonVisibility;
            }

            set
            {
                if (okButtonVisibility != value)
                {
                    okButtonVisibility = value;
                    InvokePropertyChanged("OkButtonVisibility");
                }
            }
        }

        public bool OkButtonAllowsCancel
        {
            get { return okButtonAllowsCancel; }
            set
            {
                if (okButtonAllowsCancel != value)
                {
                    okButtonAllowsCancel = value;
                    InvokePropertyChanged("OkButtonAllowsCancel");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Extra button enabled.
        /// </summary>
        public bool ExtraButtonEnabled
        {
            get
            {
                return extraButtonEnabled;
            }

            set
            {
                if (extraButtonEnabled != value)
                {
                    extraButtonEnabled = value;
                    InvokePropertyChanged("ExtraButtonEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the OK button enabled.
        /// </summary>
        public bool OkButtonEnabled
        {
            get
            {
                return okButtonEnabled;
            }

            set
            {
                if (okButtonEnabled != value)
                {
                    okButtonEnabled = value;
                    InvokePropertyChanged("OkButtonEnabled");
                }
            }
        }

        /// <summary>
        ///  Sets the text that will be shown on the Cancel button.
        /// </summary>
        public string CancelText
        {
            get
            {
                return cancelText;
            }

            set
            {
                if (String.IsNullOrEmpty(cancelText) || !cancelText.Equals(value, StringComparison.CurrentCulture))
                {
                    cancelText = value;
                    InvokePropertyChanged("CancelText");
                }
            }
        }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Gets or sets the cancel button visibility.
        /// </summary>
        public Visibility CancelButtonVisibility
        {
            get
            {
                return cancelButtonVisibility;
            }

            set
            {
                if (cancelButtonVisibility != value)
                {
                    cancelButtonVisibility = value;
                    InvokePropertyChanged("CancelButtonVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the cancel button enabled.
        /// </summary>
        public bool CancelButtonEnabled
        {
            get
            {
                return cancelButtonEnabled;
            }

            set
            {
                if (cancelButtonEnabled != value)
                {
                    cancelButtonEnabled = value;
                    InvokePropertyChanged("CancelButtonEnabled");
                }
            }
        }

        #endregion

        public Window Window
        {
            get
            {
                return wpfWindow;
            }
            set
            {
                wpfWindow = value;
                if (wpfWindow != null)
                {
                    // A close that does not come through Close(), such as the title bar close box,
                    // is cancelled while CanClose is false.
                    wpfWindow.Closing += (sender, args) =>
                        {
                            if (!isClosing)
                            {
                                //Assuming this is only triggered when the user clicks X. Prevent closing if the dialog can't close now.
                                if (!CanClose)
                                {
                                    args.Cancel = true;
                                }
                            }
                        };
                }
            }
        }


        /// <summary>
        /// Whether a dialog can be closed right now
        /// </summary>
        protected virtual bool CanClose
        {
            // Derived classes can add conditions. The base only blocks closing while the busy flag
            // is set.
            get
            {
                return !IsBusy;
            }
        }

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        /// <remarks>
        /// when the View is set, hook Window.Closing to the CanClose function (see above)
        /// </remarks>
        public IMmcDialogView View
        {
            get
            {
                return view;
            }

            set
            {
                view = value;
                // View must be non-null, since it is dereferenced at once. User closes get the
                // same veto as for the WPF window.
                view.Window.Closing += (sender, e) =>
                    {
                        if (!isClosing)
                        {
                            if (!CanClose)
                            {
                                e.Cancel = true;
                            }
                        }
                    };
                // Applies a WindowTitle that was set before the view existed.
                SetWindowTitle();
            }
        }

        /// <summary>
        /// Closes this dialog with specified result
        /// </summary>
        public void Close(DialogResult dialogResult)
        {
            // Set before closing, so the Closing handlers let this programmatic close through even
            // while busy. It is never reset, so from here on the veto stays off.
            isClosing = true;
            if (Window != null)
            {
                Window.Close();
            }

            if (View != null)
            {
                // DialogResult is set before Close, so the code that showed the form receives it.
                View.DialogResult = dialogResult;
                View.Close();
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                if (String.IsNullOrEmpty(title) || !title.Equals(value, StringComparison.CurrentCulture))
                {
                    title = value;
                    InvokePropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return windowTitle;
            }

            set
            {
                if (windowTitle != value)
                {
                    windowTitle = value;
                    InvokePropertyChanged("WindowTitle");
                }

                // Runs even when the value is unchanged, so setting the same title again reapplies
                // it to the form.
                SetWindowTitle();
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                if (String.IsNullOrEmpty(description) || !description.Equals(value, StringComparison.CurrentCulture))
                {
                    description = value;
                    InvokePropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Sets the title of the window (if one exists).
        /// </summary>
        private void SetWindowTitle()
        {
            // An empty WindowTitle leaves the form caption as it is rather than blanking it.
            if (View != null && View.Window != null && !String.IsNullOrEmpty(WindowTitle))
            {
                View.Window.Text = WindowTitle;
            }
        }

        /// <summary>
        /// Gets or sets the description URL command.
        /// </summary>
        public ICommand DescriptionUrlCommand { get; set; }

        /// <summary>
        /// Cancel button event handler.
        /// </summary>
        /// <param name="obj">The Window object.</param>
        private void CancelClicked(object obj)
        {
            // Both buttons are disabled first, so a second click cannot start another cancel or a
            // save while the cancel runs. Only the Cancelled outcome re-enables them.
            CancelButtonEnabled = false;
            OkButtonEnabled = false;
            ExecuteCancel();
        }

         /// <summary>
        /// Starts the async work to execute when the cancel button is hit.
        /// </summary>
        private void ExecuteCancel()
        {
            DoBackgroundWork(CancelInternal, CancelClickCompleted);
        }

        /// <summary>
        /// Subclasses should override this method to do something when cancel is clicked. This will run on background thread.
        /// </summary>
        protected virtual void CancelInternal(object sender, DoWorkEventArgs args)
        {
            // Leaving Cancel false lets CancelClickCompleted close the dialog. An override that
            // sets args.Cancel to true keeps the dialog open and re-enables the buttons. This runs
            // on a worker thread.
            args.Cancel = false;
            args.Result = null;
        }

        /// <summary>
        /// ExecuteCancel is complete, 
        /// </summary>
        private void CancelClickCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // There are three outcomes. An error is shown and the dialog stays open. Cancelled
            // re-enables both buttons. Otherwise derived cleanup runs and the dialog closes with
            // Cancel. IsBusy is cleared in every case.
            if (e.Error != null)
            {
                //show the error, with the message from the error, but pass in the previous exception.
                MessageBoxProvider.ShowError(Resources.DialogViewModelBase_CancelClickCompleted_An_error_occurred,e.Error);
            }
            else if (e.Cancelled)
            {
                CancelButtonEnabled = true;
                OkButtonEnabled = true;
            }
            else
            {
                // we must tell the derived class that the cancel has completed
                // this allows them to set state/cleanup.
                CancelCompletedInternal();
                Close(DialogResult.Cancel);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Called when [cancel completed internal]
        /// </summary>
        protected virtual void CancelCompletedInternal()
        {
        }

         /// <summary>
        /// Ok button event handler.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OkClick(object obj)
        {
            // Busy is set first, so the cursor changes and the window cannot be closed during
            // validation and confirmation. Each early return clears it again; on the save path
            // OkClickCompleted clears it.
            IsBusy = true;

            //validate that all entered values are valid;
            if (!CheckIsValid())
            {
                IsBusy = false;
                return;
            }

            // confirm changes before attempting to save changes.
            if (!ConfirmSave())
            {
                IsBusy = false;
                return;
            }

            // at this point, we're going to attempt to save changes.
            ExecuteSaveChanges();
        }

        /// <summary>
        /// Checks the is valid.
        /// </summary>
        private bool CheckIsValid()
        {
            try
            {
                // Cleared first so that a result from an earlier click cannot carry over.
                // ValidateInternal must set IsValid to true for the save to go ahead.
                ResetInvalidFlags();
                ValidateInternal();

                // An invalid result with no reason returns false without a warning and without
                // raising ValidationError.
                if (!IsValid && !String.IsNullOrEmpty(InvalidReason))
                {
                    Logger.TraceInfo("InvalidReason {0}", invalidReason);
                    MessageBoxProvider.ShowWarning(InvalidReason);
                    // notify subscribers, if any, that a validation error occurred.
                    if (ValidationError != null)
                    {
                        ValidationError();
                    }
                }

                return IsValid;
            }
            catch (Exception ex)
            {
                // A throwing validator counts as invalid: the error is shown, subscribers are
                // told, and saving does not start.
                MessageBoxProvider.ShowError(Resources.DialogViewModelBase_CheckIsValid_An_error_occurred_when_attempting_to_validate_your_input, ex);
                // notify subscribers, if any, that a validation error occurred.
                if (ValidationError != null)
                {
                    ValidationError();
                }
                return false;
            }
        }

        /// <summary>
        /// Resets the invalid flags.
        /// </summary>
        private void ResetInvalidFlags()
        {
            IsValid = false;
            InvalidReason = null;
        }

        /// <summary>
        /// Validates the internal.
        /// </summary>
        protected virtual void ValidateInternal()
        {
            // The default accepts everything. An override that never sets IsValid leaves it false
            // from the reset, which blocks saving.
            IsValid = true;
        }

        /// <summary>
        /// Confirms whether or not changes should be saved. If the method returns
        /// true, the function will proceed with saving. If it returns false, the busy operation
        /// spinner will go away and the form will be re-enabled so that the user
        /// can make more changes.
        /// </summary>
        /// <returns>True if changes should be saved; otherwise, false.</returns>
        protected virtual bool ConfirmSave()
        {
            return true;
        }

        /// <summary>
        /// Confirm the dialog data overall.
        /// </summary>
        protected abstract void SaveChangesInternal();

        /// <summary>
        /// Executes the save changes.
        /// </summary>
        private void ExecuteSaveChanges()
        {
            // SaveChangesInternal runs on a worker thread. OkClickCompleted runs after it, on the
            // UI thread when OK was clicked there.
            DoBackgroundWork(SaveChangesInternal, OkClickCompleted);
        }

        /// <summary>
        /// Executed after the save is complete
        /// </summary>
        private void OkClickCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error, the dialog stays open and no longer busy, so OK can be pressed again. On
            // success, the derived completion step runs first, then the busy flag is cleared and
            // the dialog closes with OK.
            if (e.Error != null)
            {
                MessageBoxProvider.ShowError(Resources.DialogViewModelBase_OkClickCompleted_An_error_occurred, e.Error);
                IsBusy = false;
            }
            else
            {
                // we must tell the derived class that the save has completed
                // this allows them to set state/cleanup.
                SaveChangesCompletedInternal();
                // clean up for the next save and close up shop
                IsBusy = false;
                Close(DialogResult.OK);
            }
        }

        /// <summary>
        /// Saves the changes completed internal.
        /// </summary>
        protected virtual void SaveChangesCompletedInternal()
        {
        }

        /// <summary>
        /// Gets the handle of the view's window.
        /// </summary>
        protected IntPtr GetWindowHandle()
        {
            // Returns IntPtr.Zero when there is no view or form yet.
            if (View != null && View.Window != null)
            {
                return View.Window.Handle;
            }
            else
            {
                return IntPtr.Zero;
            }
        }
    }

}
