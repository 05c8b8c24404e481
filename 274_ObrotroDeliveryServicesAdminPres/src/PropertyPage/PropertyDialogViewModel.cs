/*
 * Keeps the state behind a property dialog: its pages with their view models, which page is
 * current, and whether any page is busy or has unsaved edits. Pages enter through AddPage, which
 * stores each page and its view model at matching indexes and makes the first one current. Edits
 * on the current page mark it dirty, and moving to another page first validates the page being
 * left. OK and Apply validate every page, pass the visible dirty view models to
 * CommitChangesCallback, ask each of them to save and only then raise their event. Cancel raises
 * its event directly.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Commands;
    using Obrotro.DeliveryServices.Admin.Presentation.Properties;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    [Localizable(false)]
    public class PropertyDialogViewModel : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Property names that are dialog bookkeeping rather than user edits; a change to any of
        /// them on the current page does not mark that page dirty.
        /// </summary>
        private static readonly string[] PropertyDialogInternalProperties = new[]
            {
                "IsDirty", "IsCurrentPage", "CanCancel", "CanCreate", "CanFinish",
                "CanGoBack", "HasAllData", "IsValid", "InvalidReason", "SelectedItem"
            };

        /// <summary>
        /// Parallel to pageViewModelList: AddPage appends to both together, so the page at index i
        /// owns the view model at index i, which CommitChanges relies on to find an invalid page.
        /// </summary>
        private readonly List<WizardPageBase> pageList;
        private readonly List<WizardPageViewModelBase> pageViewModelList;
        private readonly IMessageBoxProvider messageBoxProvider;
        private readonly OkCommand okCommand;
        private readonly ApplyCommand applyCommand;
        private readonly CancelCommand cancelCommand;
        private WizardPageBase currentPage;
        private WizardPageViewModelBase currentPageViewModel;
        private bool isBusy;
        private bool isDirty;
        private bool disposed;

        public PropertyDialogViewModel()
        {
            messageBoxProvider = IoC.Resolve<IMessageBoxProvider>();

            okCommand = new OkCommand(this);
            okCommand.OnExecuted += OkCommand_OnExecuted;

            cancelCommand = new CancelCommand(this);
            cancelCommand.OnExecuted += CancelCommand_OnExecuted;

            applyCommand = new ApplyCommand(this);
            applyCommand.OnExecuted += ApplyCommand_OnExecuted;

            pageList = new List<WizardPageBase>();
            pageViewModelList = new List<WizardPageViewModelBase>();

            HasApplyButton = true;
        }

        public Action<IEnumerable<WizardPageViewModelBase>> CommitChangesCallback { get; set; }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                // Events fire only on a real change, so assigning the same value again stays
                // silent; IsDirty below follows the same rule.
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged("IsBusy");
                }
            }
        }

        public bool IsDirty
        {
            get => isDirty;
            set
            {
                if (isDirty != value)
                {
                    isDirty = value;
                    OnPropertyChanged("IsDirty");
                }
            }
        }

        internal void AddPage(WizardPageBase page)
        {
            // Null pages, and pages whose DataContext is not a WizardPageViewModelBase, are
            // skipped silently and never appear in PageList.
            if (page == null)
            {
                return;
            }

            var viewModel = page.DataContext as WizardPageViewModelBase;
            if (viewModel == null)
            {
                return;
            }

            // Every page's view model is watched for IsVisible, not only the current one, so
            // WizardPageList is re-read whenever any page is hidden or shown.
            viewModel.PropertyChanged += OnVisblityChanged;

            PageList.Add(page);
            PageViewModelList.Add(viewModel);

            viewModel.ChangePageCommand = new ChangePageCommand(this, page);

            // The first accepted page becomes current, which also activates its view model and
            // calls its OnShow.
            if (CurrentPage == null)
            {
                CurrentPage = page;
            }
        }

        private void OnVisblityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsVisible"))
            {
                OnPropertyChanged("WizardPageList");
            }
        }

        public List<WizardPageBase> PageList => pageList;

        public List<WizardPageViewModelBase> PageViewModelList => pageViewModelList;

        /// <summary>
        /// Built afresh on each read and holds only the visible view models, in insertion order.
        /// </summary>
        public List<WizardPageViewModelBase> WizardPageList => PageViewModelList.Where(x => x.IsVisible).ToList();

        public WizardPageBase CurrentPage
        {
            get => currentPage;
            set
            {
                // The value must not be null, because its DataContext is read; a page whose
                // DataContext is not a WizardPageViewModelBase leaves CurrentPageViewModel null.
                currentPage = value;

                CurrentPageViewModel = value.DataContext as WizardPageViewModelBase;
            }
        }

        public WizardPageViewModelBase CurrentPageViewModel
        {
            get => currentPageViewModel;
            set
            {
                // Assigning the same view model again skips deactivation, OnShow and both change
                // events.
                if (currentPageViewModel == value)
                {
                    return;
                }

                // Deactivate the old CurrentPageViewModel, if there is one
                if (currentPageViewModel != null)
                {
                    // Unsubscribing means edits on pages that are no longer shown cannot mark
                    // anything dirty through this handler.
                    currentPageViewModel.PropertyChanged -= PageViewModelPropertyChanged;
                    currentPageViewModel.IsCurrentPage = false;
                }

                currentPageViewModel = value;

                // Activate the new CurrentPageViewModel, if there is one
                if (currentPageViewModel != null)
                {
                    currentPageViewModel.IsCurrentPage = true;
                    currentPageViewModel.OnShow();

                    // Subscribed after OnShow, so property changes raised while the page prepares
                    // itself are not counted as user edits.
                    currentPageViewModel.PropertyChanged += PageViewModelPropertyChanged;
                }

                RaisePageChanged();
                OnPropertyChanged("CurrentPageViewModel");
            }
        }

        private void PageViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsBusy"))
            {
                // Busy and dirty are recomputed over every page, not just the sender; for example,
                // page A idle and page B busy give a busy dialog.
                IsBusy = PageViewModelList.Any(p => p.IsBusy);
                Cursor.Current = IsBusy ? Cursors.WaitCursor : Cursors.Default;
            }
            else if (e.PropertyName == "IsDirty")
            {
                IsDirty = PageViewModelList.Any(p => p.IsDirty);
            }
            else
            {
                if (!PropertyDialogInternalProperties.Contains(e.PropertyName))
                {
                    // Any other property, such as a bound field value, marks the current page
                    // dirty; this handler only ever listens to the current page.
                    CurrentPageViewModel.IsDirty = true;
                }
            }
        }

        internal void MoveToPage(WizardPageBase newPage)
        {
            var newViewModel = newPage.DataContext as WizardPageViewModelBase;
            // Moving to the page already shown does nothing, not even validation.
            if (CurrentPageViewModel == newViewModel)
            {
                return;
            }

            // The page is flagged busy only while its validity flags are refreshed.
            CurrentPageViewModel.IsBusy = true;
            CurrentPageViewModel.UpdateIsValidFlags();
            CurrentPageViewModel.IsBusy = false;

            // An invalid page blocks the move and its InvalidReason is shown, so the user stays on
            // that page.
            if (!CurrentPageViewModel.IsValid)
            {
                messageBoxProvider.ShowWarning(CurrentPageViewModel.InvalidReason);
            }
            else
            {
                CurrentPage = newPage;
            }
        }

        private bool CommitChanges()
        {
            Logger.TraceInfo("PropertyDialogViewModel.CommitChanges");

            CurrentPageViewModel.IsBusy = true;

            // Validate all pages.
            foreach (WizardPageViewModelBase viewModel in PageViewModelList)
            {
                // Every page is validated, including hidden pages and pages never shown, before
                // anything is committed.
                viewModel.UpdateIsValidFlags();
            }

            // See if there are any invalid pages
            WizardPageViewModelBase invalidViewModel = PageViewModelList.FirstOrDefault(p => !p.IsValid);
            // Only the first invalid page in insertion order is reported and shown, and nothing is
            // committed while any page is invalid.
            if (invalidViewModel != null)
            {
                //Set CurrentPage to ensure the corresponding WizardPage gets displayed.
                int invalidViewModelIndex = PageViewModelList.IndexOf(invalidViewModel);
                WizardPageBase invalidPage = PageList[invalidViewModelIndex];
                // Setting CurrentPage directly bypasses MoveToPage, so the page being left is not
                // validated again.
                CurrentPage = invalidPage;

                messageBoxProvider.ShowWarning(invalidViewModel.InvalidReason);

                invalidViewModel.IsDirty = false;
                return false;
            }

            // Commit changes.
            List<WizardPageViewModelBase> visibleDirtyViewModels = GetVisibleDirtyViewModels();
            // The callback runs only when at least one visible page is dirty; hidden dirty pages
            // are neither passed to it nor saved below.
            if (visibleDirtyViewModels.Count > 0 && CommitChangesCallback != null)
            {
                try
                {
                    CommitChangesCallback(visibleDirtyViewModels);
                }
                catch (Exception ex)
                {
                    Logger.TraceException(ex, "[PropertyDialogViewModel::CommitChanges] Commit changes callback unexpectedly threw an exception");
                    // A callback failure is logged and rethrown, so no page's SaveChanges runs.
                    throw;
                }
            }

            // The list is computed again after the callback, so any change the callback makes to
            // IsDirty or IsVisible decides which pages save.
            foreach (WizardPageViewModelBase viewModel in GetVisibleDirtyViewModels())
            {
                try
                {
                    viewModel.SaveChanges();
                }
                catch (Exception ex)
                {
                    // A failed save is reported under the page's DisplayName and the loop moves
                    // on; that page is still marked clean, and CommitChanges still returns true.
                    var errorMessage = string.Format(Resources.CommonPropertyDialogError_AnErrorOccurredWhileSaving, viewModel.DisplayName);
                    messageBoxProvider.ShowError(errorMessage, ex);
                }
                viewModel.IsDirty = false;
            }
            IsDirty = false;

            CurrentPageViewModel.IsBusy = false;

            return true;
        }

        private List<WizardPageViewModelBase> GetVisibleDirtyViewModels()
        {
            return PageViewModelList.Where(viewModel => viewModel.IsDirty && viewModel.IsVisible).ToList();
        }

        public event EventHandler PageChanged;
        public event EventHandler OK;
        public event EventHandler Apply;
        public event EventHandler Cancel;

        public bool HasApplyButton { get; set; }

        public OkCommand OkCommand => okCommand;

        public ApplyCommand ApplyCommand => applyCommand;

        public CancelCommand CancelCommand => cancelCommand;

        protected void RaisePageChanged()
        {
            EventHandler handler = PageChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        private void ApplyCommand_OnExecuted(object sender, EventArgs e)
        {
            Logger.TraceInfo("PropertyDialogViewModel.ApplyCommand_OnExecuted");
            HandleCommitButtonExecuted(Apply);
        }

        private void OkCommand_OnExecuted(object sender, EventArgs e)
        {
            Logger.TraceInfo("PropertyDialogViewModel.OkCommand_OnExecuted");
            HandleCommitButtonExecuted(OK);
        }

        private void HandleCommitButtonExecuted(EventHandler handler)
        {
            if (!CommitChanges())
            {
                // A failed validation skips the OK or Apply event and clears the dialog's busy
                // flag.
                IsBusy = false;
                return;
            }

            handler?.Invoke(this, EventArgs.Empty);
        }

        private void CancelCommand_OnExecuted(object sender, EventArgs e)
        {
            Logger.TraceInfo("PropertyDialogViewModel.CancelCommand_OnExecuted");
            // Cancel commits nothing and does not look at IsDirty.
            EventHandler handler = Cancel;
            handler?.Invoke(this, EventArgs.Empty);
        }

        public void OnPropertyPageClosing(object sender, CancelEventArgs e)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([Localizable(false)] string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Disposes the view model behind each page in PageList; pages without one are skipped.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                // Clean up any pages which need to be disposed
                foreach (WizardPageBase page in pageList)
                {
                    var viewModel = page.DataContext as WizardPageViewModelBase;
                    if (viewModel != null)
                    {
                        viewModel.Dispose();
                    }
                }
            }
        }
    }
}
