/*
 * Shows a modal property dialog built from the WizardPageBase instances placed in Pages before the
 * call. ShowPropertyPage creates a PropertyDialogHost and registers it as a modal window. It then
 * loads every page into the dialog's view model, attaches CommitChangesCallbackAction, selects the
 * requested page and shows the dialog against the first available owner. While the dialog is open,
 * the Up and Down keys cycle through the pages. Pages and CommitChangesCallbackAction must be set
 * before ShowPropertyPage, and Dispose releases the view model of the last dialog shown.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.Windows.Input;

    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Properties;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    using Cursor = System.Windows.Forms.Cursor;
    using Cursors = System.Windows.Forms.Cursors;
    using KeyEventArgs = System.Windows.Input.KeyEventArgs;

    public class PropertyDialogController : IDisposable
    {
        /// <summary>
        /// Set only while ShowPropertyPage runs; its finally block clears it, so it never outlives
        /// the dialog it points at.
        /// </summary>
        private PropertyDialogHost currentPropertyDialogHost;
        private bool disposed;
        /// <summary>
        /// Filled by callers; each page is handed to the dialog view model again on every
        /// ShowPropertyPage call.
        /// </summary>
        private readonly List<WizardPageBase> pages = new List<WizardPageBase>();

        public PropertyDialogController()
        {
            // put an IMessageBoxProvider property on the PropertyDialogController
            // mock it in the tests for the PropertyDialogController
            MessageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
        }

        private IMessageBoxProvider MessageBoxProvider { get; set; }

        /// <summary>
        /// Points at the dialog of the most recent host and is not cleared after that host is
        /// disposed, which is how Dispose still reaches its view model.
        /// </summary>
        private PropertyDialog PropertyDialog { get; set; }

        public List<WizardPageBase> Pages => pages;

        public Action<IEnumerable<WizardPageViewModelBase>> CommitChangesCallbackAction { get; set; }

        public DialogResult ShowPropertyPage(ScopeNodeBase scopeNode, string caption)
        {
            // An empty page id keeps whichever page the view model selected first; see ShowPage.
            return ShowPropertyPage(scopeNode, caption, string.Empty);
        }

        public DialogResult ShowPropertyPage(ScopeNodeBase scopeNode, string caption, string showPageId)
        {
            Logger.TraceInfo("PropertyDialogController.ShowPropertyPage");
            // Null when no scope node is given; the console is then skipped as dialog owner, and
            // the error box gets no console.
            var console = scopeNode?.SnapIn;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                using (var dialogHost = new PropertyDialogHost())
                {
                    try
                    {
                        this.currentPropertyDialogHost = dialogHost;
                        // The owner is captured before this host is itself registered through
                        // AddModalWindow.
                        Form dialogOwner = ScopeNodeBase.ParentModalWindow;
                        ScopeNodeBase.AddModalWindow(dialogHost);

                        dialogHost.FormCaption = caption;

                        PropertyDialog = dialogHost.PropertyDialog;

                        // Pages must be in the view model before ShowPage, which searches its
                        // PageList by id.
                        InitializePropertyPages();
                        SetSaveChangesCallback();
                        ShowPage(showPageId);

                        // Restores the cursor before the modal call, because ShowDialog does not
                        // return until the dialog closes.
                        Cursor.Current = Cursors.Default;

                        // Owner precedence: an already open modal window first, then the snap-in
                        // console, then no owner at all.
                        if (dialogOwner != null)
                        {
                            return dialogHost.ShowDialog(dialogOwner);
                        }
                        else if (console != null)
                        {
                            return console.Console.ShowDialog(dialogHost);
                        }
                        else
                        {
                            return dialogHost.ShowDialog();
                        }
                    }
                    finally
                    {
                        this.currentPropertyDialogHost = null;
                        // Runs whether showing succeeded or threw, so the host is never left
                        // registered as a modal window.
                        ScopeNodeBase.RemoveModalWindow(dialogHost);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one raised inside ShowDialog, is reported with the
                // caption and then rethrown, so the caller still sees the exception.
                var errorMessage = string.Format(Resources.CommonPropertyDialogError_AnErrorOccurred, caption);
                MessageBoxProvider.ShowError(errorMessage, ex, console);
                throw;
            }
        }

        public void CancelPropertyPage()
        {
            PropertyDialogHost propertyDialog = this.currentPropertyDialogHost;
            if (propertyDialog == null)
            {
                return;
            }
        }

        private void InitializePropertyPages()
        {
            Logger.TraceInfo("PropertyDialogController.InitializePropertyPages");

            foreach (WizardPageBase page in Pages)
            {
                PropertyDialog.ViewModel.AddPage(page);
            }
            // Subscribed on each new dialog as its pages are loaded, so the arrow keys work in
            // every dialog this controller shows.
            PropertyDialog.PreviewKeyDown += PropertyDialog_PreviewKeyDown;
        }

        private void PropertyDialog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (IsNavigationKey(e))
            {
                DoNavigation(e);
            }
        }

        private bool IsNavigationKey(KeyEventArgs e)
        {
            if (e.Key != Key.Up && e.Key != Key.Down)
            {
                return false;
            }

            return true;
        }

        private void DoNavigation(KeyEventArgs e)
        {
            // Marking the key handled stops the dialog's controls from also acting on Up or Down.
            e.Handled = true;

            int direction = 1;
            if (e.Key == Key.Up)
            {
                direction = -1;
            }

            PropertyDialogViewModel viewModel = PropertyDialog.ViewModel;
            // Wraps around both ends. With 3 pages, Down on index 2 gives 3, which resets to 0,
            // and Up on index 0 gives -1, which resets to 2. If CurrentPage is not in the list,
            // IndexOf yields -1, so Down lands on 0 and Up on the last page.
            int index = viewModel.PageList.IndexOf(viewModel.CurrentPage);
            index += direction;

            if (index >= viewModel.PageList.Count)
            {
                index = 0;
            }
            if (index < 0)
            {
                index = viewModel.PageList.Count - 1;
            }

            viewModel.CurrentPage = viewModel.PageList[index];
        }

        /// <summary>
        /// Attach the CommmitChangesCallback action.
        /// </summary>
        private void SetSaveChangesCallback()
        {
            // Only replaces the view model's callback when one was supplied; otherwise the view
            // model keeps its own value.
            if (CommitChangesCallbackAction != null)
            {
                PropertyDialog.ViewModel.CommitChangesCallback = CommitChangesCallbackAction;
            }
        }

        /// <summary>
        /// Display the specified page to the user.
        /// </summary>
        private void ShowPage(string showPageId)
        {
            Logger.TraceInfo("PropertyDialogController.ShowPage");
            if (String.IsNullOrEmpty(showPageId))
            {
                return;
            }

            // An unknown id leaves the current page unchanged, which is the first page AddPage
            // accepted.
            WizardPageBase page = PropertyDialog.ViewModel.PageList.FirstOrDefault(page1 => page1.Id == showPageId);
            if (page != null)
            {
                PropertyDialog.ViewModel.CurrentPage = page;
            }
        }

        public void Dispose()
        {
            if (!disposed)
            {
                // Disposing the view model in turn disposes the view model behind each of its
                // pages.
                if (PropertyDialog != null && PropertyDialog.ViewModel != null)
                {
                    PropertyDialog.ViewModel.Dispose();
                }

                disposed = true;
            }
        }
    }
}
