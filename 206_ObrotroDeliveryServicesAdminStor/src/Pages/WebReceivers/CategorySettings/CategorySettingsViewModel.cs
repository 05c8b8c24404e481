/*
 * Holds a choice between an expanded and a collapsed category view, plus a move-to-uncategorized
 * flag, for one web receiver. OnSetWebReceiver copies the current state from the site summary into
 * SelectedOption and the two flags, which the page binds to. Picking an option through
 * SelectedOption re-derives both flags. SaveChanges pushes the selection through WebReceiversBL
 * and, when the summary is a WebReceiverSiteSummary, mirrors it there so later reads see the new
 * values.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.CategorySettings
{
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    /// <summary>
    /// Logic for the category settings page
    /// </summary>
    public class CategorySettingsViewModel : WebReceiverPageViewModelBase
    {
        #region Private members

        /// <summary>
        /// Current choice, taken from CategorySettingsOptions. After OnSetWebReceiver it is never
        /// null, because the two options cover both values of the collapsed flag.
        /// </summary>
        private CategoryViewOption selectedOption;

        private bool uncategorizedOptionEnabled;
        private bool moveAppToUncategorized;

        #endregion

        public CategorySettingsViewModel()
        {
            // Exactly two options are built, with RepresentsState false and true. A lookup by any
            // boolean collapsed state therefore always finds a match.
            this.CategorySettingsOptions = new List<CategoryViewOption>
                                       {
                                           new CategoryViewOption
                                               {
                                                   Caption =
                                                       Properties.Resources
                                                       .CategorySettings_Page_Option_Expanded_Title,
                                                   InfoText =
                                                       Properties.Resources.CategorySettings_Page_Option_Expanded_Text,
                                                   RepresentsState = false
                                               },
                                           new CategoryViewOption
                                               {
                                                   Caption =
                                                       Properties.Resources
                                                       .CategorySettings_Page_Option_Collapsed_Title,
                                                   InfoText =
                                                       Properties.Resources
                                                       .CategorySettings_Page_Option_Collapsed_Text,
                                                   RepresentsState = true
                                               }
                                       };
        }

        #region Properties

        public List<CategoryViewOption> CategorySettingsOptions { get; private set; }

        public CategoryViewOption SelectedOption
        {
            get
            {
                return this.selectedOption;
            }
         
            set
            {
                this.selectedOption = value;
                
                // Picking an option enables the uncategorized setting only for the collapsed
                // option (RepresentsState true). Every assignment, even re-picking the same
                // option, also resets MoveAppToUncategorized to true. The value must not be null,
                // because RepresentsState is read from it.
                UncategorizedOptionEnabled = value.RepresentsState;
                MoveAppToUncategorized = true;

                OnPropertyChanged("SelectedOption");
            }
        }

        public bool UncategorizedOptionEnabled
        {
            get { return uncategorizedOptionEnabled; }
            set
                {
                    uncategorizedOptionEnabled = value;
                    OnPropertyChanged("UncategorizedOptionEnabled");
                }
        }

        public bool MoveAppToUncategorized 
        {
            get { return this.moveAppToUncategorized; }

            set
            {
                this.moveAppToUncategorized = value;
                this.OnPropertyChanged("MoveAppToUncategorized");
            }
        }

        #endregion

        #region IWebReceiverPageViewModel members

        /// <summary>
        /// Name of the page
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return Properties.Resources.CategorySettings_Page_Title;
            }
        }

        /// <summary>
        /// Title at the top of the page
        /// </summary>
        public override string TitleText
        {
            get
            {
                return Properties.Resources.CategorySettings_Page_Title;
            }
        }

        /// <summary>
        /// Description at the top of the page
        /// </summary>
        public override string DescriptionText
        {
            get
            {
                return Properties.Resources.CategorySettings_Page_Description;
            }
        }

        /// <summary>
        /// Allow the current page to update the "this.IsValid" and "this.InvalidReason" flags
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            // Nothing on this page can be invalid, so it always reports valid with an empty
            // reason.
            this.IsValid = true;
            this.InvalidReason = string.Empty;
        }

        /// <summary>
        /// Loads the current category settings from the site summary
        /// </summary>
        protected override void OnSetWebReceiver()
        {
            // The collapsed state is logged before it is applied, so the trace shows what was
            // loaded.
            Logger.TraceInfo("CategorySettingsViewModel.OnSetWebReceiver: CategoryViewCollapsed = {0}.", this.WebReceiverSiteSummary.CategoryViewCollapsed);

            // The SelectedOption setter forces MoveAppToUncategorized to true. The two lines below
            // must run after it to restore the stored values.
            this.SelectedOption = this.CategorySettingsOptions.FirstOrDefault(x => x.RepresentsState == this.WebReceiverSiteSummary.CategoryViewCollapsed);
            this.UncategorizedOptionEnabled = this.WebReceiverSiteSummary.CategoryViewCollapsed;
            // Worked values: expanded (false) always gives true. Collapsed with a stored false
            // gives false, and collapsed with a stored true gives true.
            this.MoveAppToUncategorized = !this.WebReceiverSiteSummary.CategoryViewCollapsed || this.WebReceiverSiteSummary.MoveAppToUncategorized;
        }

        /// <summary>
        /// Saves all configured values
        /// </summary>
        public override void SaveChanges()
        {
            // Both SaveChanges overloads share DoSaveChanges. This one targets the summary the
            // page was loaded from.
            this.DoSaveChanges(this.WebReceiverSiteSummary);
        }

        /// <summary>
        /// Saves all configured values
        /// </summary>
        /// <param name="siteSummary">Site summary for which to save</param>
        public override void SaveChanges(SiteSummaryBase siteSummary)
        {
            this.DoSaveChanges(siteSummary);
        }

        /// <summary>
        /// Actual implementation of saving category settings changes
        /// </summary>
        /// <param name="siteSummary">Site summary</param>
        private void DoSaveChanges(SiteSummaryBase siteSummary)
        {
            // SelectedOption must be set before saving, since its Caption and RepresentsState are
            // read here.
            Logger.TraceInfo("CategorySettingsViewModel.DoSaveChanges: Changing category view to {0}.", this.SelectedOption.Caption);

            // The business layer is written first, using the site's IIS details. If this call
            // throws, the cached summary fields below keep their old values.
            this.WebReceiversBL.SetCategorySettings(siteSummary.IISSiteDetails, this.SelectedOption.RepresentsState, this.MoveAppToUncategorized);
            // Only a WebReceiverSiteSummary carries the cached category fields. Other
            // SiteSummaryBase types are saved but not mirrored.
            if (siteSummary is WebReceiverSiteSummary)
            {
                var wrss = siteSummary as WebReceiverSiteSummary;
                wrss.CategoryViewCollapsed = this.SelectedOption.RepresentsState;
                // The cached flag is true only for the collapsed view. Expanded with the flag on
                // stores false; collapsed with the flag on stores true.
                wrss.MoveAppToUncategorized = this.SelectedOption.RepresentsState && this.MoveAppToUncategorized;
            }
        }

        /// <summary>
        /// Sub-title text and move-to-uncategorized label come from resources and are exposed for
        /// binding.
        /// </summary>
        public string CategoryViewSubTitle
        {
            get
            {
                return Properties.Resources.CategorySettings_Page_Sub_Title;
            }
        }

        public string MoveAppToUncategorizedText
        {
            get
            {
                return Properties.Resources.CategorySettings_Move_App_To_Uncategorized_Text;
            }
        }

        #endregion
    }
}
