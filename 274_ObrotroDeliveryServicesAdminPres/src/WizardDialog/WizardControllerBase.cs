/*
 * Base controller that builds a wizard from virtual page hooks and shows it in a modal
 * WizardDialogHost. ShowWizard runs the once-only Initialize (store the service name, then
 * InitializeController) and then InitializeWizard. It creates the host, pushes it onto
 * ScopeNodeBase's modal stack and calls PopulateWizardPages. That adds content, review, creating,
 * summary and error pages in that order from the Get* hooks, which return null unless overridden.
 * The started wizard is shown modally through the snap-in console, over a parent wizard host, or
 * with no owner. Any exception is traced, shown through MessageBoxProvider and turned into a
 * Cancel result. Dispose releases both view models.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;

using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;


namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    public class WizardControllerBase : IDisposable
    {
        #region Fields

        /// <summary>
        /// Set only while ShowWizard's dialog is up, so that CancelWizard has a host to act on.
        /// </summary>
        private WizardDialogHost currentWizardHost;
        private bool isInitialized;
        #endregion

        #region Con/Destructors

        protected WizardControllerBase()
        {
            // Resolved at construction; the public setter lets it be replaced afterwards.
            MessageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
            isInitialized = false;
        }
            
        private void Initialize(string serviceName)
        {
            // Runs once per instance: a second ShowWizard with another serviceName keeps the first
            // name and does not run InitializeController again.
            if (!isInitialized)
            {
                ServiceName = serviceName;
                InitializeController();
                isInitialized = true;
            }
        }
        #endregion


        #region Properties

        /// <summary>
        /// Used to allow us to switch or mock out a MessageBoxProvider
        /// </summary>
        public IMessageBoxProvider MessageBoxProvider { get; set; }

        /// <summary>
        /// Wizard control hosted in the dialog.
        /// </summary>
        protected WizardDialogControl Wizard { get; private set; }

        /// <summary>
        /// Identifies the service(s) for which this WizardController provides services.
        /// </summary>
        protected string ServiceName { get; private set; }
        
        /// <summary>
        /// Model for the form (as per MVC)
        /// </summary>
        public WizardViewModelBase ViewModel { get; protected set; }

        #endregion

       
        #region Main Controller Methods - May need Overriding

        /// <summary>
        /// Initializes the Controller. This is called from the Initialize routine after service identification
        /// </summary>
        protected virtual void InitializeController()
        { 
        }

        #endregion

        #region Details

        /// <summary>
        /// Initializes the Wizard. This function is called after the controller has been initialized.
        /// </summary>
        protected virtual void InitializeWizard()
        {
        }

        /// <summary>
        /// Returns a list of content (not summary, review, or error) pages for the wizard
        /// </summary>
        /// <returns></returns>
        protected virtual IList<WizardPageBase> GetContentPages()
        {
            // If every hook is left null, no page is added and AddErrorPage throws; ShowWizard
            // catches and reports that, then returns Cancel.
            return null;
        }

        /// <summary>
        /// Returns the Review page for the wizard
        /// </summary>
        /// <returns></returns>
        protected virtual WizardPageReviewSettings GetReviewPage()
        {
            return null;
        }

        /// <summary>
        /// Returns the Creating page for the wizard
        /// </summary>
        /// <returns></returns>
        protected virtual WizardPageCreating GetCreatingPage()
        {
            return null;
        }

        /// <summary>
        /// Returns the summary (complete) page for the wizard
        /// </summary>
        /// <returns></returns>
        protected virtual WizardPageBase GetSummaryPage()
        {
            return null;
        }

        /// <summary>
        /// Returns the error page for the wizard
        /// </summary>
        /// <returns></returns>
        protected virtual ErrorViewModel GetErrorViewModel()
        {
            return null;
        }
        #endregion

        #region Display Form / Helper Methods

        /// <summary>
        /// Show the Wizard as a modal dialog
        /// </summary>
        /// <param name="serviceName">Name of the service being configured</param>
        /// <param name="scopeNode">Node for the service</param>
        /// <param name="caption">caption for the window</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double", Justification = "Done for consistency across all applications")]
        public DialogResult ShowWizard(string serviceName, ScopeNodeBase scopeNode, string caption)
        {
            Logger.TraceInfo("WizardControllerBase.ShowWizard");
            // Stays Cancel if anything below throws.
            DialogResult wizardResult = DialogResult.Cancel;
            
            // A null node means no snap-in, which rules out the console-owned dialog and leaves
            // the error box without a snap-in.
            NamespaceSnapInBase nextSnapIn = scopeNode == null ? null : scopeNode.SnapIn;


            try
            {
                var currentCursor = System.Windows.Forms.Cursors.WaitCursor;
                // The wait cursor covers initialization and page building and is reset just before
                // the dialog shows.
                System.Windows.Forms.Cursor.Current = currentCursor;

                // Controller initialization comes before InitializeWizard, so the wizard hook can
                // rely on ServiceName and on whatever InitializeController set up.
                Initialize(serviceName);
                InitializeWizard();

                // The host is disposed when the dialog closes or fails.
                using (var wizardHost = new WizardDialogHost())
                {
                    try
                    {
                        currentWizardHost = wizardHost;

                        // Read before this host is pushed; reading it afterwards would return the
                        // new host itself.
                        Form parentWindow = ScopeNodeBase.ParentModalWindow;
                        ScopeNodeBase.AddModalWindow(wizardHost);
                        wizardHost.FormCaption = caption;

                        // Must be set before PopulateWizardPages, whose helpers add pages through
                        // Wizard.
                        Wizard = wizardHost.WizardDialog;
                        PopulateWizardPages();
                        Wizard.Start();

                        var currentCursor2 = System.Windows.Forms.Cursors.Default;
                        System.Windows.Forms.Cursor.Current = currentCursor2;

                        // The console owns the dialog only when no modal form is open and a
                        // snap-in is known.
                        if (parentWindow == null && nextSnapIn != null)
                        {
                            // just because we don't have a current window doesn't mean we shouldn't be modal to the SnapIn window
                            // it is potentially the case that the window is cached
                            Logger.TraceInfo("WizardControllerBase.ShowWizard: Showing wizard from SnapIn");
                            wizardResult = nextSnapIn.Console.ShowDialog(wizardHost);
                        }
                        else
                        {
                            string parentName = parentWindow != null ? parentWindow.Text : "unspecified window";
                            Logger.TraceInfo("WizardControllerBase.ShowWizard: Showing wizard from {0}", parentName);
                            // Only a parent wizard host gets relative positioning and becomes the
                            // owner; any other parent form, or none, gives a ShowDialog with no
                            // owner passed.
                            var parentHost = parentWindow as WizardDialogHost;
                            if(parentHost != null)
                            {
                                wizardHost.SetStartPositionRelativeTo(parentHost);
                                wizardResult = wizardHost.ShowDialog(parentHost);
                            }
                            else
                            {
                                wizardResult = wizardHost.ShowDialog();
                            }

                        }

                          
                    }
                    finally
                    {
                        // Runs even if showing fails, so CancelWizard becomes a no-op and the
                        // modal stack loses this host.
                        currentWizardHost = null;
                        ScopeNodeBase.RemoveModalWindow(wizardHost);
                    }
                }

                
            }
            catch (Exception oops)
            {
                // Catches failures from initialization, page population and display alike.
                Logger.TraceException(oops, "WizardControllerBase.ShowWizard");
                // caption fills the placeholder in the localized message.
                string errorMessage = String.Format(Resources.WizardDialogError_An_error_occurred, caption);
                MessageBoxProvider.ShowError(errorMessage, oops, nextSnapIn);
            }

            return wizardResult;
        }

        public void CancelWizard()
        {
            // Returns quietly when no wizard is currently shown.
            if (currentWizardHost == null)
            {
                return;
            }
            // Executes the cancel command of the shown dialog's view model, with a null parameter.
            currentWizardHost.WizardDialog.ViewModel.CancelCommand.Execute(null);
        }

        private void PopulateWizardPages()
        {
            Logger.TraceInfo("PopulateWizardPages called.");
            IList<WizardPageBase> contentPages = GetContentPages();
            Logger.TraceInfo("Adding ContentPages.");
            // Pages are added in the list's order, dummy pages included.
            if (contentPages != null && contentPages.Count > 0)
            {
                foreach (WizardPageBase contentPage in contentPages)
                {
                    Wizard.AddPage(contentPage);
                }

                // For example, with [Dummy, A, B], A is the first real page and gets ShowBack
                // false.
                WizardPageBase firstContentPage = contentPages.FirstOrDefault(page => !(page is WizardPageDummy));
                if (firstContentPage != null)
                {
                    WizardPageViewModelBase firstContentPageViewModel = firstContentPage.DataContext as WizardPageViewModelBase;
                    if (firstContentPageViewModel != null)
                    {
                        firstContentPageViewModel.ShowBack = false;
                    }
                }
                
            }
            Logger.TraceInfo("ContentPages added.");
            // The review page comes before the creating page, and whether it exists decides how
            // showBack and CanCreate are derived.
            WizardPageReviewSettings reviewPage = AddReviewPage(contentPages);
            bool showBack = true;
            WizardPageBase lastContentPage = null;
            // showBack is taken from the last non-dummy content page only when there is no review
            // page; otherwise it stays true.
            if (reviewPage == null && contentPages != null && contentPages.Count > 0)
            {
                lastContentPage = contentPages.LastOrDefault(page => !(page is WizardPageDummy));
                if (lastContentPage != null)
                {
                    WizardPageViewModelBase lastContentPageViewModel = lastContentPage.DataContext as WizardPageViewModelBase;
                    if (lastContentPageViewModel != null)
                    {
                        showBack = lastContentPageViewModel.ShowBack;
                    }
                }
            }
            AddCreatingPage(contentPages, lastContentPage, showBack);

            // The summary page gets the same showBack as the creating page.
            AddSummaryPage(showBack);
            AddErrorPage();
        }

        private WizardPageReviewSettings AddReviewPage(IList<WizardPageBase> contentPages)
        {
            Logger.TraceInfo("Adding ReviewPage.");
            WizardPageReviewSettings reviewPage = GetReviewPage();
            //add reviewpage if any
            if (reviewPage != null)
            {
                //When application not allow non-block mode option (like Zero Config), the reviewPage will be set in derived class
                Wizard.AddPage(reviewPage);
            }
            // Otherwise, enable "Create" button on the last content page
            else if (contentPages != null && contentPages.Count > 0)
            {
                // Uses the literal last page, dummy or not, unlike the non-dummy searches in
                // PopulateWizardPages.
                WizardPageViewModelBase lastContentPageViewModel = contentPages[contentPages.Count - 1].DataContext as WizardPageViewModelBase;
                if (lastContentPageViewModel != null)
                {
                    // Lets the last content page offer Create when there is no review step.
                    lastContentPageViewModel.CanCreate = true;
                }
            }
            Logger.TraceInfo("ReviewPage added.");
            return reviewPage;
        }

        private void AddCreatingPage(IList<WizardPageBase> contentPages, WizardPageBase lastContentPage, bool showBack)
        {
            Logger.TraceInfo("Adding CreatingPage.");
            WizardPageCreating creatingPage = GetCreatingPage();
            if (creatingPage != null)
            {
                Logger.TraceInfo("CreatingPage is of type: {0}", creatingPage.GetType().ToString());
                
                WizardPageViewModelBase creatingPageViewModel = creatingPage.DataContext as WizardPageViewModelBase;
                if (creatingPageViewModel != null)
                {
                    creatingPageViewModel.ShowBack = showBack;
                    bool canCreate = true;
                    // Example without a review page: [A, B] gives lastContentPage B at index 1,
                    // which equals Count-1, so canCreate is true; [A, B, Dummy] compares index 1
                    // against 2, so it is false. With a review page, lastContentPage is null and
                    // canCreate stays true.
                    if (lastContentPage != null)
                    {
                        int lastContentPageIndex = contentPages.IndexOf(lastContentPage);
                        canCreate = (lastContentPageIndex == contentPages.Count - 1);
                    }
                    creatingPageViewModel.CanCreate = canCreate;
                }
                
                Wizard.AddPage(creatingPage);
            }
            else if (contentPages != null && contentPages.Count <= 0)
            {
                Logger.TraceError("WizardControllerBase: No creating page returned in PopulateWizardPages");
                throw new Exception(Resources.WizardController_No_creating_page_error);
            }
            Logger.TraceInfo("CreatingPage added.");
        }

        private void AddSummaryPage(bool showBack)
        {
            Logger.TraceInfo("Adding SummaryPage.");
            var summaryPage = GetSummaryPage();
            if (summaryPage != null)
            {
                WizardPageViewModelBase summaryPageViewModel = summaryPage.DataContext as WizardPageViewModelBase;
                if (summaryPageViewModel != null)
                {
                    summaryPageViewModel.ShowBack = showBack;
                }
                Wizard.AddPage(summaryPage);
            }
            Logger.TraceInfo("SummaryPage added.");
        }

        private void AddErrorPage()
        {
            Logger.TraceInfo("Adding ErrorPage.");
            ErrorViewModel errorViewModel = GetErrorViewModel();
            if (errorViewModel != null)
            {
                // The error page is built from the hook's view model and appended after the
                // summary page.
                Wizard.AddPage(new WizardPageError(errorViewModel));
            }
            Logger.TraceInfo("ErrorPage added.");

            // Final guard: the wizard must end up with at least one page of any kind.
            if (Wizard.ViewModel.WizardPageList == null || Wizard.ViewModel.WizardPageList.Count <= 0)
            {
                Logger.TraceError("WizardControllerBase: No Wizard page is defined");
                throw new Exception(Resources.WizardController_No_wizard_page_error);                
            }
        }

        #endregion
        #region Dispose Method and Fields

        public void Dispose()
        {
            Dispose(true);
        }
        private bool disposed;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    //these objects reference each other and cause memory leaks - dispose of them if not null.
                    if (Wizard != null && Wizard.ViewModel != null)
                    {
                        // Only the wizard's view model is disposed; the Wizard reference is kept,
                        // while ViewModel below is also cleared.
                        Wizard.ViewModel.Dispose();
                    }

                    if(ViewModel != null)
                    {
                        ViewModel.Dispose();
                        ViewModel = null;
                    }
                }
            }
            // Set on every call, so only the first Dispose does any work.
            disposed = true;

        }
        #endregion
    }
}
