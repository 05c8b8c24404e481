using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Commands;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
	/// <summary>
	/// Base ViewModel Class for all the wizard page view models
	/// </summary>
	public abstract class WizardPageViewModelBase : IWizardViewModel, INotifyPropertyChanged, IDisposable
	{
		#region Private Data Members

        /// <summary>
        /// For finish button
        /// </summary>
        private bool canFinish;
        /// <summary>
        /// For create button
        /// </summary>
        private bool canCreate;

        /// <summary>
        /// For Apply button
        /// </summary>
        private bool canApply;

		/// <summary>
		/// Whether all of the input data on the screen is valid or not
		/// </summary>
		private bool isValid;

		/// <summary>
		/// The reason that the data is invalid (if it is invalid)
		/// </summary>
		private string invalidReason;

		/// <summary>
		/// Whether the page is currently busy or not
		/// </summary>
		private bool isBusy;
		
		/// <summary>
		/// Caching information about button states while the page is busy
		/// </summary>
		private bool cachedHasAllData;
		/// <summary>
		/// These are filled only when IsBusy turns true and are read back when it turns false.
		/// </summary>
		private bool cachedCanGoBack;
		private bool cachedCanCancel;
		private bool cachedCanFinish;
		private bool cachedCanCreate;

		/// <summary>
		/// Whether the page is the current page or not
		/// </summary>
		private bool isCurrentPage;

		/// <summary>
		/// Whether the page is a completed page or not
		/// </summary>
		private bool isCompletedPage;

		/// <summary>
		/// The text for the next button
		/// </summary>
		private string nextText;

		/// <summary>
		/// The text for the create button
		/// </summary>
		private string createText;

		/// <summary>
		/// Whether data has changed or not
		/// </summary>
        private bool isDirty;

        private ChangePageCommand changePageCommand;

		/// <summary>
		/// Whether all fields have the needed values
		/// </summary>
		private bool hasAllData = true;

		/// <summary>
		/// For back button
		/// </summary>
		private bool canGoBack = true;

		/// <summary>
		/// Whether the back button shows
		/// </summary>
		private bool showBack = true;

		/// <summary>
		/// For cancel button
		/// </summary>
		private bool canCancel = true;

		/// <summary>
		/// Whether the page is a visible page or not
		/// </summary>
		private bool isVisible = true;

		#endregion

		#region Protected Methods

	    /// <summary>
	    /// Displays text in a user-friendly format.
	    /// </summary>
	    [Localizable(true)]
	    public abstract string DisplayName { get; }

	    /// <summary>
	    /// Called when the page becomes current.
	    /// </summary>
	    public abstract void OnShow();

	    /// <summary>
		/// Initializes a new instance of the <see cref="WizardPageViewModelBase"/> class.
		/// </summary>
		protected WizardPageViewModelBase()
        {
            // Resolved at construction, so an IMessageBoxProvider must be registered before any
            // page view model is created.
            MessageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
		}

        /// <summary>
        /// Gets or sets the message box provider.
        /// </summary>
        protected IMessageBoxProvider MessageBoxProvider { get; set; }	

		#endregion

		#region Public Properties

		/// <summary>
		/// When null, DispatchWork and DispatchWorkThenWait run the work synchronously on the
		/// caller's thread.
		/// </summary>
		public Dispatcher Dispatcher { get; set; }

        /// <summary>
		/// Gets or sets a value indicating whether all fields have the needed values for the creation of the item
		/// </summary>
		public bool HasAllData
		{
			get
			{
				return hasAllData; 
			}
			protected set
			{
				if (hasAllData != value)
				{
					hasAllData = value; 
					OnPropertyChanged("HasAllData");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is valid.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		public bool IsValid
		{
			get
			{
				return isValid;
			}

			protected set
			{
				if (isValid != value)
				{
					isValid = value;
					OnPropertyChanged("IsValid");
				}				
			}
		}

		/// <summary>
		/// Gets or sets the invalid reason.
		/// </summary>
		/// <value>The invalid reason.</value>
		public string InvalidReason
		{
			get
			{
				return invalidReason;
			}

			protected set
			{
				if (invalidReason != value)
				{
					invalidReason = value;
					OnPropertyChanged("InvalidReason");
				}				
			}
		}

		/// <summary>
		/// Whether you can go to the previous page or not
		/// </summary>
		public bool CanGoBack
		{
			get
			{
				return canGoBack; 
			}
			// The protected internal setters let the dialog view model set these flags, as
			// SetButtonStates does for CanCreate and CanFinish.
			protected internal set
			{
				if (canGoBack != value)
				{
					canGoBack = value; 
					OnPropertyChanged("CanGoBack");
				}
			}
		}

		/// <summary>
		/// Whether the back button will show or not
		/// </summary>
		public bool ShowBack
		{
			get
			{
				return showBack; 
			}
			protected internal set
			{
				if (showBack != value)
				{
					showBack = value; 
					OnPropertyChanged("ShowBack");
				}
			}
		}

		/// <summary>
		/// Whether the Cancel button will show or not
		/// </summary>
		public bool CanCancel
		{
			get
			{
				return canCancel; 
			}

			protected internal set
			{
				if (canCancel != value)
				{
					canCancel = value; 
					OnPropertyChanged("CanCancel");
				}
			}
		}

		/// <summary>
		/// Whether the Finish or Apply buttons should be disabled for this page
		/// </summary>
		public bool CanFinish
		{
			get
			{
				return canFinish;
			}

            protected internal set
			{
                if (canFinish != value)
				{
                    canFinish = value;
                    OnPropertyChanged("CanFinish");
				}
			}
		}

		/// <summary>
		/// Whether you can go to hit Create or not
		/// </summary>
		public bool CanCreate
		{
			get
			{
				return canCreate;
			}

            protected internal set
			{
                if (canCreate != value)
				{
                    canCreate = value;
                    OnPropertyChanged("CanCreate");
				}
			}
		}

        public bool CanApply
        {
            get
            {
                return canApply;
            }

            protected internal set
            {
                if (canApply != value)
                {
                    canApply = value;
                    OnPropertyChanged("CanApply");
                }
            }
        }

		/// <summary>
		/// Gets or sets a value indicating whether the ViewModel object is busy
		/// </summary>
		/// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
		public bool IsBusy
		{
			get
			{
				return isBusy;
			}
			set
			{
				if (isBusy != value)
				{
					isBusy = value;
					// The button flags are cached and cleared before IsBusy is announced, so
					// listeners see the cleared flags when they react.
					SetBusyButtonStates();
					UpdateWaitCursor();
					OnPropertyChanged("IsBusy");
				}
			}
		}

        /// <summary>
		/// Gets the title text for this page.
		/// </summary>
		[Localizable(true)]
		public virtual string TitleText
	    {
		    get
		    {
			    return string.Empty;
		    }
	    }

	    /// <summary>
		/// The text that shows up at the top of the screen in the description portion.
		/// </summary>
		[Localizable(true)]
		public virtual string DescriptionText
		{
		    get
		    {
		        return null;
		    }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this is the current page.
		/// </summary>
		/// <value><c>true</c> if this instance is current page; otherwise, <c>false</c>.</value>
		public bool IsCurrentPage
		{
			get
			{
				return isCurrentPage;
			}

			set
			{
				if (isCurrentPage != value)
				{
					isCurrentPage = value; 
					OnPropertyChanged("IsCurrentPage");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this is a completed page.
		/// </summary>
		/// <value><c>true</c> if this instance is completed page; otherwise, <c>false</c>.</value>
		public bool IsCompletedPage
		{
			get
			{
				return isCompletedPage;
			}

			set
			{
				if (isCompletedPage != value)
				{
					isCompletedPage = value; 
					OnPropertyChanged("IsCompletedPage");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this page is visibe (to appear in the step pane and/or to be navigated to)
		/// </summary>
		/// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
		public bool IsVisible
		{
			get
			{
				return isVisible;
			}

			set
			{
				if (isVisible != value)
				{
					isVisible = value;
					OnPropertyChanged("IsVisible");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if data has changed and needs to be saved.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is dirty; otherwise, <c>false</c>.
		/// </value>
		public bool IsDirty
		{
			get
			{
				return isDirty;
			}
			// Unlike the other properties, this raises PropertyChanged even when the value is
			// unchanged.
			set
			{
				isDirty = value;

				OnPropertyChanged("IsDirty");
			}
		}

		/// <summary>
		/// Gets or sets the next text.
		/// </summary>
		/// <value>The next text.</value>
		public string NextText
		{
			get
			{
				return nextText;
			}


			protected internal set
			{
				if (nextText != value)
				{
					nextText = value;
					OnPropertyChanged("NextText");
				}
			}
		}

		/// <summary>
		/// Gets or sets the create text.
		/// </summary>
		/// <value>The create text.</value>
		public string CreateText
		{
			get
			{
				return createText;
			}

			protected internal set
			{
				if (createText != value)
				{
					createText = value;
					OnPropertyChanged("CreateText");
				}
			}
        }

        public ChangePageCommand ChangePageCommand
        {
            get
            {
                return changePageCommand;
            }
            internal set
            {
                // This raises PropertyChanged on every assignment, including an unchanged value.
                changePageCommand = value;
                OnPropertyChanged("ChangePageCommand");
            }
        }

	    #endregion

		#region Protected Methods
        /// <summary>
        /// Dispatches the work to the Dispatcher
        /// </summary>
        /// <param name="theWork">The work.</param>
        protected void DispatchWork(Action theWork, bool showBusySpinner = false)
        {
            if (Dispatcher != null)
            {
                // BeginInvoke queues the work and returns at once; the work runs later on the
                // dispatcher's thread.
                Dispatcher.BeginInvoke(new Action(() =>
                                                      {
                                                          ExecuteAction(theWork, showBusySpinner);
                                                      }));
            }
            else
            {
                ExecuteAction(theWork, showBusySpinner);
            }
        }

        /// <summary>
        /// Dispatches the work then wait (blocking) for completion.
        /// </summary>
        /// <param name="theWork">The work.</param>
        /// <param name="showBusySpinner">if set to <c>true</c> [show busy spinner].</param>
        protected void DispatchWorkThenWait(Action theWork, bool showBusySpinner = false)
        {
            if (Dispatcher != null)
            {
                // Wait blocks the caller until the queued work has finished on the dispatcher's
                // thread.
                Dispatcher.BeginInvoke(new Action(() =>
                                                      {
                                                          ExecuteAction(theWork, showBusySpinner);
                                                      })).Wait();
            }
            else
            {
                ExecuteAction(theWork, showBusySpinner);
            }
        }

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
        /// Does the background work.
        /// </summary>
        /// <param name="theWork">The work.</param>
        protected void DoBackgroundWork(Action theWork)
        {
            if (theWork == null)
            {
                throw new ArgumentNullException("theWork");
            }

            // IsBusy is set inside the worker, so the busy flags, the cursor change and
            // PropertyChanged happen on the worker thread. The reset runs in RunWorkerCompleted,
            // which BackgroundWorker raises on the context that started it.
            DoBackgroundWork(() =>
                                 {
                                     IsBusy = true;
                                     theWork();
                                 },
                             new RunWorkerCompletedEventHandler((sender, args) =>
                                                                    {
                                                                        IsBusy = false;
                                                                        // toss the exception if there is one to make this async routine safe.  Any caller handler needs to handle this exception on the UI thread.
                                                                        if (args.Error != null)
                                                                        {
                                                                            // IsBusy is cleared before the rethrow, so the
                                                                            // cached button states come back even when the work
                                                                            // failed.
                                                                            throw args.Error;
                                                                        }
                                                                    }));
        }

        /// <summary>
        /// Does the background work.
        /// </summary>
        /// <param name="theWork">The work.</param>
        /// <param name="workerCompletedHandler">The worker completed handler.</param>
        protected void DoBackgroundWork(Action theWork, RunWorkerCompletedEventHandler workerCompletedHandler)
        {
            if (theWork == null)
            {
                throw new ArgumentNullException("theWork");
            }

            if (workerCompletedHandler == null)
            {
                throw new ArgumentNullException("workerCompletedHandler");
            }

            // Each call creates its own worker, so overlapping calls run concurrently. There is no
            // cancellation or progress reporting.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
                                 {
                                     theWork();
                                 };

            // The completion handler is attached before the worker starts, so completion cannot be
            // missed.
            worker.RunWorkerCompleted += workerCompletedHandler;

            worker.RunWorkerAsync();
        }


        #endregion

        #region Public Methods

        /// <summary>
		/// Updates button states
		/// </summary>
		/// <remarks>Any time the hasAllData parameter changes this should be called as well as when you want to change states</remarks>
		public virtual void UpdateIsValidFlags()
		{
		}

		/// <summary>
		/// This function saves changes to the model
		/// </summary>
		public virtual void SaveChanges()
		{
		}

	    /// <summary>
	    /// This overload takes a site summary to save into; the default does nothing.
	    /// </summary>
	    public virtual void SaveChanges(SiteSummaryBase siteSummary) {}

	    #endregion

		#region INotifyPropertyChanged Members
		
		///<summary>
		///Occurs when a property value changes.
		///</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called when a property changes.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		protected void OnPropertyChanged([Localizable(false)] string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		#region Completion Handlers and Events

		/// <summary>
		/// Raised when we want to move to the next page.
		/// </summary>
		public event EventHandler Completed;

		/// <summary>
		/// Raises the Completed event.
		/// </summary>
		protected void RaiseCompleted()
		{
			EventHandler completed = Completed;
			if (completed != null)
			{
				completed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raised when an error occurs.
		/// </summary>
		public event EventHandler<WizardErrorEventArgs> Errored;

		/// <summary>
		/// Raises the Errored event.
		/// </summary>
		protected void RaiseError(WizardErrorEventArgs args)
		{
			EventHandler<WizardErrorEventArgs> errored = Errored;
			if (errored != null)
			{
				errored(this, args);
			}
		}

		/// <summary>
		/// Updates the state of the buttons based upon the busy state.
		/// </summary>
		private void SetBusyButtonStates()
		{
			// save the state to restore it when not busy
			if (IsBusy)
			{
				// store information
				cachedCanCancel = CanCancel;
				// The state is cached before clearing, because the clearing setters would
				// otherwise overwrite it. The equality guard in IsBusy means a second true cannot
				// replace the cache with cleared values.
				cachedCanCreate = CanCreate;
				cachedCanFinish = CanFinish;
				cachedCanGoBack = CanGoBack;
				cachedHasAllData = HasAllData;

				CanCancel = false;
				CanCreate = false;
				CanFinish = false;
				CanGoBack = false;
				HasAllData = false;
			}
			else
			{
				// restore information
				CanCancel = cachedCanCancel;
				// Restoring overwrites any change made to these flags while busy, for example by
				// the dialog's SetButtonStates. CanApply is not cached and stays as it is.
				CanCreate = cachedCanCreate;
				CanFinish = cachedCanFinish;
				CanGoBack = cachedCanGoBack;
				HasAllData = cachedHasAllData;
			}
		}

		/// <summary>
		/// Updates the wait cursor for the application.
		/// </summary>
		private void UpdateWaitCursor()
		{
			// This sets the Windows Forms cursor, not a WPF override cursor.
			System.Windows.Forms.Cursor.Current = IsBusy ? System.Windows.Forms.Cursors.WaitCursor : System.Windows.Forms.Cursors.Default;
		}

		#endregion

	    public bool Disposed { get; private set; }

	    public void Dispose()
        {
	        Dispose(true);
			// SuppressFinalize keeps the standard pattern for derived classes that add a
			// finalizer.
			System.GC.SuppressFinalize(this);
	    }

	    protected virtual void Dispose(bool disposing)
	    {
	        // The base only records disposal. Overrides release their own resources and should
	        // call this. Repeated calls are harmless here.
	        Disposed = true;
	    }
    }
}
