using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
	/// <summary>
	/// ViewModel for the base Wizard Dialog
	/// </summary>
	public class WizardDialogViewModel : INotifyPropertyChanged, IDisposable
	{
		#region Private Data Members

		/// <summary>
		/// The model containing the details data for each page.
		/// </summary>
		private readonly System.Collections.Generic.List<WizardPageBase> wizardPageList;

		/// <summary>
		/// The steps shown on the left side of the wizard (by default).
		/// </summary>
		private readonly ObservableCollection<WizardPageStep> wizardPageSteps;

		/// <summary>
		/// The Cancel Command
		/// </summary>
		private readonly CancelCommand cancelCommand;

		/// <summary>
		/// The Create Command
		/// </summary>
		private readonly CreateCommand createCommand;

		/// <summary>
		/// The Finish Command
		/// </summary>
		private readonly FinishCommand finishCommand;

		/// <summary>
		/// The Back Command
		/// </summary>
		private readonly BackCommand backCommand;

		/// <summary>
		/// The Next Command
		/// </summary>
		private readonly NextCommand nextCommand;

		/// <summary>
		/// The current view model (for the current page)
		/// </summary>
		private IWizardViewModel currentWizardPageViewModel;

		/// <summary>
		/// We don't want to allow closing the dialog from certain pages (like CreatingPage)
		/// </summary>
		private bool allowCloseFromCurrentPage;

		/// <summary>
		/// the IsBusy value for the main dialog (set when the current page indicates it is busy so that we can disable the UX components
		/// </summary>
		private bool isBusy;

		/// <summary>
		/// Whether the viewmodel is disposed or not (used so that Dispose can only be done once if necessary)
		/// </summary>
		private bool disposed;

		/// <summary>
		/// the last direction of travel
		/// </summary>
		private bool navigatingForward = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardDialogViewModel"/> class.
        /// </summary>
        /// <param name="messageBoxProvider"></param>
		public WizardDialogViewModel(IMessageBoxProvider messageBoxProvider)
		{
			// Each command keeps a reference to this view model. Create and Next share the forward
			// handler, so both raise NavigateTo.Next and record forward travel. Back records
			// backward travel.
			cancelCommand = new CancelCommand(this);
			cancelCommand.OnExecuted += CancelCommand_OnExecuted;

			createCommand = new CreateCommand(this, messageBoxProvider);
			// Create shares the forward handler with Next, so the host is asked for
			// NavigateTo.Next either way.
			createCommand.OnExecuted += NavigateForwardWizardStep;
			
			finishCommand = new FinishCommand(this);
			finishCommand.OnExecuted += FinishCommand_OnExecuted;

			backCommand = new BackCommand(this);
			backCommand.OnExecuted += NavigateBackwardWizardStep;

			nextCommand = new NextCommand(this, messageBoxProvider);
			nextCommand.OnExecuted += NavigateForwardWizardStep;

			wizardPageList = new System.Collections.Generic.List<WizardPageBase>();
			wizardPageSteps = new ObservableCollection<WizardPageStep>();
		}
		#endregion

		#region Events

		/// <summary>
		/// Raised when navigating to another page.
		/// </summary>
		public event EventHandler Navigate;

		/// <summary>
		/// Raised when a terminal action occurs (all completed).
		/// </summary>
		public event EventHandler Finish;

		/// <summary>
		/// Raised when a cancel action occurs.
		/// </summary>
		public event EventHandler Cancel;

		#endregion

		#region Public Properties

		/// <summary>
		/// The list of pages in the wizard.
		/// </summary>
		public System.Collections.Generic.List<WizardPageBase> WizardPageList	// The only reason we don't have a read only version is so that someone can rearrange pagfes and setup the commands properly
		{
			get
			{
				return wizardPageList;
			}
		}

		/// <summary>
		/// The wizard page steps (used when showing the wizard in an page-by-page way (step pane).
		/// </summary>
		public ObservableCollection<WizardPageStep> WizardPageSteps
		{
			get
			{
				return wizardPageSteps;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the Dialog is busy.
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
					OnPropertyChanged("IsBusy");
				}
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Adds the page to the collection.
		/// </summary>
		/// <param name="wizardPage">The wizard page.</param>
		public void AddPage(WizardPageBase wizardPage)
		{
			// Dummy pages are never put in WizardPageList, so navigation and Dispose never reach
			// them. They still get the visibility subscription and a step entry below.
			if (!(wizardPage is WizardPageDummy))
			{
				WizardPageList.Add(wizardPage);
			}

			// If the DataContext is not an IWizardViewModel, no subscription is made, but a step
			// is still added with a null view model.
			var viewModel = wizardPage.DataContext as IWizardViewModel;
			if (viewModel != null)
			{
				// Any page's visibility change recomputes which content page carries Create or
				// Finish.
				viewModel.PropertyChanged += OnPageViewModelPropertyChanged;
			}

			// Error and Creating pages can be navigated to, but they never appear in the step
			// pane.
			if (wizardPage is WizardPageError ||
				wizardPage is WizardPageCreating)
			{
				return;
			}

			WizardPageSteps.Add(new WizardPageStep(viewModel));
		}

		/// <summary>
		/// Called when a page view model property changes.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
		private void OnPageViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only IsVisible matters here, because SetButtonStates depends on which content page
			// is the last visible one.
			if (e.PropertyName == "IsVisible")
			{
				SetButtonStates();
			}
		}

		/// <summary>
		/// Gets or sets the title of the wizard.
		/// </summary>
		/// <value>The wizard title.</value>
		public string WizardTitle { get; set; }

		/// <summary>
		/// Gets or sets the current view model for the current page.
		/// </summary>
		/// <value>The current wizard page view model.</value>
		private IWizardViewModel CurrentWizardPageViewModel
		{
			get
			{
				return currentWizardPageViewModel;
			}

			set
			{
				// For the page being left, the handlers are unhooked and it is marked not current.
				// It is marked completed only on forward travel. After Back it keeps the false it
				// got when it became current.
				if (currentWizardPageViewModel != null)	// clear old one if needed
				{
					currentWizardPageViewModel.Completed -= CurrentWizardPageViewModelCompleted;
					currentWizardPageViewModel.Errored -= CurrentWizardPageViewModelErrored;

					currentWizardPageViewModel.PropertyChanged -= CurrentWizardPageViewModelPropertyChanged;
					currentWizardPageViewModel.IsCurrentPage = false;

					if (navigatingForward)
					{
						currentWizardPageViewModel.IsCompletedPage = true;
					}
				}

				currentWizardPageViewModel = value;
				// All five commands are pointed at the new page (null included) before the new
				// page is hooked up and its OnShow runs.
				cancelCommand.CurrentViewModel = currentWizardPageViewModel;
				createCommand.CurrentViewModel = currentWizardPageViewModel;
				finishCommand.CurrentViewModel = currentWizardPageViewModel;
				backCommand.CurrentViewModel = currentWizardPageViewModel;
				nextCommand.CurrentViewModel = currentWizardPageViewModel;

				if (currentWizardPageViewModel != null)
				{
					currentWizardPageViewModel.Completed += CurrentWizardPageViewModelCompleted;
					currentWizardPageViewModel.Errored += CurrentWizardPageViewModelErrored;

					currentWizardPageViewModel.PropertyChanged += CurrentWizardPageViewModelPropertyChanged;
					// The flags are set before OnShow, so the page already sees itself as current
					// and not completed while OnShow runs.
					currentWizardPageViewModel.IsCurrentPage = true;
					currentWizardPageViewModel.IsCompletedPage = false;
					currentWizardPageViewModel.OnShow();
				}
			}
		}

		/// <summary>
		/// Gets the error page.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="ArgumentOutOfRangeException">There are no pages in the collection</exception>
		public WizardPageBase GetErrorPage()
		{
			// Every Get* method also makes the returned page current, through the setter. With no
			// error page the last page is used. With an empty list the index is -1 and the indexer
			// throws ArgumentOutOfRangeException.
			WizardPageBase errorPage = WizardPageList.FirstOrDefault(page => page is WizardPageError) ?? WizardPageList[WizardPageList.Count - 1];
			CurrentWizardPageViewModel = errorPage.DataContext as WizardPageViewModelBase;
			return errorPage;
		}

		/// <summary>
		/// Gets the summary page.
		/// </summary>
		/// <returns></returns>
		public WizardPageBase GetSummaryPage()
		{
			// Without a summary page, null is returned and the current page is left unchanged.
			var summaryPage = WizardPageList.FirstOrDefault(page => page is IWizardSummaryPage);
			if (summaryPage != null)
			{
				CurrentWizardPageViewModel = summaryPage.DataContext as WizardPageViewModelBase;
			}
			return summaryPage;
		}

		/// <summary>
		/// Gets the current page.
		/// </summary>
		/// <returns></returns>
		public WizardPageBase GetCurrentPage()
		{
			// With no current page the index is -1 and the indexer throws. Re-selecting the same
			// page runs the setter again, which calls OnShow a second time.
			int pageIndex = GetCurrentPageIndex();
			var currentPage = WizardPageList[pageIndex];
			CurrentWizardPageViewModel = currentPage.DataContext as WizardPageViewModelBase;
			return currentPage;
		}

		/// <summary>
		/// Gets the next page.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="ArgumentOutOfRangeException">There is no page after the current one</exception>
		public WizardPageBase GetNextVisiblePage()
		{
			int pageIndex = GetCurrentPageIndex();
			// The search starts after the current page, or at 0 when none is current. Example:
			// current index 2 means the search starts at 3.
			int nextPageIndex = (pageIndex < 0) ? 0 : (pageIndex + 1);

			WizardPageBase nextPage = null;
			for (int nextPageLoop = nextPageIndex; nextPageLoop < WizardPageList.Count; ++nextPageLoop)	// find the next visible page
			{
				var viewModel = WizardPageList[nextPageLoop].DataContext as WizardPageViewModelBase;
				if (viewModel != null && viewModel.IsVisible)
				{
					nextPage = WizardPageList[nextPageLoop];
					break;
				}
			}
		
			// If no later page is visible, the page right after the current one is used even
			// though it is hidden. If the current page is the last one, the index equals Count and
			// the indexer throws.
			if (nextPage == null)			// if not found, go with the one after the previous page
			{
				nextPage = WizardPageList[nextPageIndex];
			}

			CurrentWizardPageViewModel = nextPage.DataContext as WizardPageViewModelBase;
			return nextPage;
		}

		/// <summary>
		/// Gets the previous page.
		/// </summary>
		/// <returns></returns>
		public WizardPageBase GetPreviousVisiblePage()
		{
			int pageIndex = GetCurrentPageIndex();

			// With no current page there is nothing to go back to; null is returned and nothing
			// changes.
			if (pageIndex == -1)
			{
				return null;
			}

			
			WizardPageBase previousPage = null;
			for (int previousPageLoop = pageIndex - 1; previousPageLoop >= 0; --previousPageLoop)	// find the previous visible page
			{
				var viewModel = WizardPageList[previousPageLoop].DataContext as WizardPageViewModelBase;
				if (viewModel != null && viewModel.IsVisible)
				{
					previousPage = WizardPageList[previousPageLoop];
					break;
				}
			}

			// If no earlier page is visible, the current page is selected again, which reruns the
			// setter and its OnShow.
			if (previousPage == null)			// if not found, go with the one when we started
			{
				previousPage = WizardPageList[pageIndex];
			}
			
			CurrentWizardPageViewModel = previousPage.DataContext as WizardPageViewModelBase;
			return previousPage;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Gets the current page index.
		/// </summary>
		/// <returns>the index of the current view model.  -1 if not found</returns>
		private int GetCurrentPageIndex()
		{
			if (CurrentWizardPageViewModel == null)
			{
				return -1;
			}

			// Pages are matched by DisplayName, not by reference. Two pages with equal names both
			// resolve to the first one. Pages whose DataContext is not a WizardPageViewModelBase
			// never match, and no match gives -1.
			return
				WizardPageList.FindIndex(
					page =>
					{
						var viewModel = page.DataContext as WizardPageViewModelBase;
						return viewModel != null && viewModel.DisplayName.Equals(CurrentWizardPageViewModel.DisplayName);
					});
		}

		/// <summary>
		/// Sets the button states.
		/// </summary>
		private void SetButtonStates()
		{
			// set all the content pages to not do create or finish
            foreach (var viewModel in WizardPageList.Where(page => IsContentPage(page)).Select(page => page.DataContext).OfType<WizardPageViewModelBase>())
            {
                // Every content page is cleared first, so at most one content page ends up with
                // Create or Finish.
                viewModel.CanCreate = false;
                viewModel.CanFinish = false;
            }

			// Example: pages Name, Options (hidden) and Review. Review is a terminal page and
			// Options is hidden, so Name gets CanCreate. Without a terminal page it would get
			// CanFinish.
			bool hasTerminalPage = HasTerminalPage();

			// set the appropriate content page to do create or finish
			for (int pageIndex = WizardPageList.Count - 1; pageIndex >= 0; --pageIndex)
			{
				var page = WizardPageList[pageIndex];

				if (IsContentPage(page))
				{
					var viewModel = page.DataContext as WizardPageViewModelBase;
					if (viewModel != null && viewModel.IsVisible)
					{
						if (hasTerminalPage)
						{
							viewModel.CanCreate = true;
						}
						else
						{
							viewModel.CanFinish = true;
						}

						break;
					}
				}
			}
		}

		/// <summary>
		/// Determines whether the specified page is a content page.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>
		///   <c>true</c> if the specified page is a content page; otherwise, <c>false</c>.
		/// </returns>
		private bool IsContentPage(WizardPageBase page)
		{
			// Null, dummy, summary, review, error and creating pages are not content pages and
			// never receive Create or Finish from SetButtonStates.
			return (page != null) &&
				!(page is WizardPageDummy) &&
				!(page is IWizardSummaryPage) &&
				!(page is WizardPageReviewSettings) &&
				!(page is WizardPageError) &&
				!(page is WizardPageCreating);
		}

		/// <summary>
		/// Determines whether this instance has a terminal page.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance has a terminal page; otherwise, <c>false</c>.
		/// </returns>
		private bool HasTerminalPage()
		{
			return WizardPageList.Any(page => (page is IWizardSummaryPage) || (page is WizardPageReviewSettings) || (page is WizardPageCreating));
		}
		#endregion

		#region Commands

		/// <summary>
		/// Gets the Cancel command.
		/// </summary>
		public CancelCommand CancelCommand
		{
			get
			{
				return cancelCommand;
			}
		}

		/// <summary>
		///Gets the Create command.
		/// </summary>
		public CreateCommand CreateCommand
		{
			get
			{
				return createCommand;
			}
		}

		/// <summary>
		/// Gets the Finish command.
		/// </summary>
		public FinishCommand FinishCommand
		{
			get
			{
				return finishCommand;
			}
		}

		/// <summary>
		/// Gets the Back command.
		/// </summary>
		public BackCommand BackCommand
		{
			get
			{
				return backCommand;
			}
		}

		/// <summary>
		/// Gets the Next command.
		/// </summary>
		public NextCommand NextCommand
		{
			get
			{
				return nextCommand;
			}
		}

		/// <summary>
		/// Called when [wizard closing].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
		public void OnWizardClosing(object sender, CancelEventArgs e)
		{
			// Closing is blocked only while a page is current, completion has not unlocked
			// closing, and that page can neither cancel nor finish. For example, a busy page has
			// both flags cleared.
			if (CurrentWizardPageViewModel != null &&
				!allowCloseFromCurrentPage &&
				!CurrentWizardPageViewModel.CanCancel &&
				!CurrentWizardPageViewModel.CanFinish)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Raises the Navigate event.
		/// </summary>
		/// <param name="navigateTo">the navigation direction</param>
		protected void RaiseNavigate(NavigateTo navigateTo)
		{
		    Admin.Utils.Logging.Logger.TraceInfo("RaiseNavigate {0}", navigateTo);
			// The handler is copied to a local, so an unsubscribe between the null check and the
			// call cannot null it.
			EventHandler navigateEvent = Navigate;
			if (navigateEvent != null)
			{
				navigateEvent(this, new WizardNavigationEventArgs(navigateTo));
			}
		}

		/// <summary>
		/// Raises the Finish event.
		/// </summary>
		protected void RaiseFinish()
		{
			EventHandler finishEvent = Finish;
			if (finishEvent != null)
			{
				finishEvent(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Called when the Cancel command executes.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void CancelCommand_OnExecuted(object sender, EventArgs e)
		{
			EventHandler cancelEvent = Cancel;
			if (cancelEvent != null)
			{
				cancelEvent(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Called when the Finish command executes.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void FinishCommand_OnExecuted(object sender, EventArgs e)
		{
			// Both the Finish command and completion without a summary page end in the Finish
			// event.
			EventHandler finishEvent = Finish;
			if (finishEvent != null)
			{
				finishEvent(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Navigates to the next wizard step.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void NavigateForwardWizardStep(object sender, EventArgs e)
		{
			// The direction is recorded before raising Navigate, because the
			// CurrentWizardPageViewModel setter reads it when the current page next changes.
			navigatingForward = true;
			RaiseNavigate(NavigateTo.Next);
		}

		/// <summary>
		/// Navigates to the previous wizard step.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void NavigateBackwardWizardStep(object sender, EventArgs e)
		{
			// Backward travel stops the page being left from being marked completed.
			navigatingForward = false;
			RaiseNavigate(NavigateTo.Previous);
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Called when the current wizard page view model completes the work.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void CurrentWizardPageViewModelCompleted(object sender, EventArgs e)
		{
            Admin.Utils.Logging.Logger.TraceInfo("CurrentWizardPageViewModelCompleted: sender {0}", sender.GetType());
			// if there is a summary page, go to the summary page
			if (WizardPageList.FirstOrDefault(page => page is IWizardSummaryPage) != null)
			{
				// When a summary page exists, completion moves there instead of finishing. Closing
				// stays governed by the page flags.
				RaiseNavigate(NavigateTo.Summary);
				return;
			}

			// we're done
			allowCloseFromCurrentPage = true;
			// Closing was unlocked just before this, so a Finish handler can close the dialog even
			// from a page that cannot cancel or finish. The unlock is never reset.
			RaiseFinish();
		}

		/// <summary>
		/// Called when the current wizard page view model encounters an error.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="WizardErrorEventArgs"/> instance containing the event data.</param>
		private void CurrentWizardPageViewModelErrored(object sender, WizardErrorEventArgs e)
		{
			// Only the navigation request is raised; the error details in e are not passed on.
			RaiseNavigate(NavigateTo.Error);
		}

		/// <summary>
		/// Called when a CurrentWizardPageViewModel property changes.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
		private void CurrentWizardPageViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("IsBusy"))
			{
				// Only the current page's busy state is mirrored, because pages that were left had
				// this handler removed.
				IsBusy = CurrentWizardPageViewModel.IsBusy;
			}
		}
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

		#region IDisposable Members

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or
		/// resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// Only view models of pages in WizardPageList are disposed. The flag makes repeated
			// calls do nothing.
			if (!disposed)
			{
				foreach (WizardPageBase page in wizardPageList)
				{
					var viewModel = page.DataContext as WizardPageViewModelBase;
					if (viewModel != null)
					{
						viewModel.Dispose();
					}
				}

				disposed = true;
			}
		}
		#endregion
	}
}
