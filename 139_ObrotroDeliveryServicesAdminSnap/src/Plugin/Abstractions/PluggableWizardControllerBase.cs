/*
 * Adapts WizardControllerBase to plugins. Each base override forwards to a simpler virtual hook
 * and, for pages, wraps the returned view model in the matching wizard page type. Every hook
 * defaults to nothing, so a subclass overrides only the pieces it has. Content pages never come
 * back null, only empty, while the review, creating and summary pages come back null whenever
 * their hook returns null. The error view model is not a hook and is a fresh ErrorViewModel on
 * every call.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions
{
    public class PluggableWizardControllerBase : WizardControllerBase
    {
        #region Controller Stuff

        /// <summary>
        /// Forwards to InitializePluggableController, whose default does nothing. InitializeWizard
        /// follows the same pattern.
        /// </summary>
        protected override void InitializeController()
        {
            InitializePluggableController();
        }

        protected virtual void InitializePluggableController()
        {
        }

        #endregion Controller Stuff

        #region Wizard Stuff

        protected override void InitializeWizard()
        {
            InitializePluggableWizard();
        }

        protected virtual void InitializePluggableWizard()
        {
        }

        #endregion Wizard Stuff

        #region Pages Stuff

        /// <summary>
        /// Copies the hook's result into a new list, so a null from GetPluggableContentPages
        /// becomes an empty list and the log reports 0 pages. If the hook returns three pages, the
        /// log reports 3.
        /// </summary>
        protected override IList<WizardPageBase> GetContentPages()
        {
            Logger.TraceInfo("PluggableWizardControllerBase.GetContentPages");

            var contentPages = new List<WizardPageBase>();

            var pluggableContentPages = GetPluggableContentPages();
            if (pluggableContentPages != null)
            {
                contentPages.AddRange(pluggableContentPages);
            }

            Logger.TraceInfo("PluggableWizardControllerBase.GetContentPages: Loaded {0} Content Pages.", contentPages.Count);

            return contentPages;
        }

        protected virtual IList<WizardPageBase> GetPluggableContentPages()
        {
            return null;
        }

        #endregion Pages Stuff

        #region Review Stuff

        /// <summary>
        /// A null review view model yields a null page rather than an empty
        /// WizardPageReviewSettings. The creating and summary pages below follow the same rule.
        /// </summary>
        protected override WizardPageReviewSettings GetReviewPage()
        {
            var reviewPageBase = GetPluggableReviewSettingsViewModel();

            if (reviewPageBase == null)
            {
                return null;
            }

            return new WizardPageReviewSettings(reviewPageBase);
        }

        protected virtual ReviewSettingsViewModelBase GetPluggableReviewSettingsViewModel()
        {
            return null;
        }

        #endregion Review Stuff

        #region Creating Stuff

        protected override WizardPageCreating GetCreatingPage()
        {
            var creatingPageBase = GetPluggableCreatingViewModel();

            if (creatingPageBase == null)
            {
                return null;
            }

            return new WizardPageCreating(creatingPageBase);
        }

        protected virtual CreatingViewModel GetPluggableCreatingViewModel()
        {
            return null;
        }

        #endregion Creating Stuff

        #region Summary Stuff

        protected override WizardPageBase GetSummaryPage()
        {
            var summaryPageBase = GetPluggableSummaryViewModel();

            if (summaryPageBase == null)
            {
                return null;
            }

            return new WizardPageSummary(summaryPageBase);
        }

        protected virtual SummaryViewModelBase GetPluggableSummaryViewModel()
        {
            return null;
        }

        #endregion Summary Stuff

        #region Finish Stuff

        protected override ErrorViewModel GetErrorViewModel()
        {
            return new ErrorViewModel();
        }

        #endregion Finish Stuff
    }
}
