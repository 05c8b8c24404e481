namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings.Wizard
{
    using System;
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;
    using Obrotro.DeliveryServices.Admin.Stores.Model.UserFarmMapping;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;

    /// <summary>
    /// The view model for the Assign Controllers Page.
    /// </summary>
    public class AssignControllersPageViewModel : WizardPageViewModelBase
    {
        #region private data members
        private AssignControllersControlViewModel assignControllersControlViewModel;
        #endregion

        /// <summary>
        /// Initializes a new instance of the AssignControllersPageViewModel class.
        /// </summary>
        /// <param name="mapping">The UserFarmMappingViewModel associated with the page.</param>
        /// <param name="allControllers">A list of all controllers.</param>
        /// <param name="aggregatedControllers">A list of controllers assigned to an aggregation group.</param>
        /// <param name="aggregationGroupName">The aggregation group name.</param>
        /// <param name="loadBalanceAggregatedControllers">Whether or not to load-balance the aggregated controllers.</param>
        /// <param name="aggregatedControllersAreIdentical">Whether or not the controllers are identical to each other.</param>
        public AssignControllersPageViewModel(
            UserFarmMappingViewModel mapping, 
            IList<FarmViewModel> allControllers,
            IEnumerable<string> aggregatedControllers,
            string aggregationGroupName,
            bool loadBalanceAggregatedControllers,
            bool aggregatedControllersAreIdentical)
        {
            // All controllers and the mapping are required. The group name must also be non-empty,
            // since the control builds aggregated farm sets with it.
            if (allControllers == null)
            {
                throw new ArgumentNullException("allControllers");
            }

            if (mapping == null)
            {
                throw new ArgumentNullException("mapping");
            }

            if (string.IsNullOrEmpty(aggregationGroupName))
            {
                throw new ArgumentOutOfRangeException("aggregationGroupName");
            }

            this.AssignControllersControlViewModel = new AssignControllersControlViewModel(
                mapping, 
                allControllers, 
                aggregatedControllers,
                aggregationGroupName,
                loadBalanceAggregatedControllers,
                aggregatedControllersAreIdentical);

            // When the assigned controllers change, the page's HasAllData is refreshed and the
            // change is re-raised for bindings on this page.
            this.AssignControllersControlViewModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "AssignedControllers")
                {
                    UpdateHasDataFlag();
                    OnPropertyChanged("AssignedControllers");
                }
            };

            // Sets the initial HasAllData value, because the handler above runs only on later
            // changes.
            this.UpdateHasDataFlag();
        }

        /// <summary>
        /// Gets or sets the control view model.
        /// </summary>
        public AssignControllersControlViewModel AssignControllersControlViewModel
        {
            get
            {
                return this.assignControllersControlViewModel;
            }

            set
            {
                this.assignControllersControlViewModel = value;
                this.OnPropertyChanged("AssignControllersControlViewModel");
            }
        }

        #region protected helpers
        /// <summary>
        /// Updates the HasAllData flag based on the page view model's validity.
        /// </summary>
        protected void UpdateHasDataFlag()
        {
            // HasAllData reads the control's current IsValid value, which is updated only by
            // Validate.
            HasAllData = AssignControllersControlViewModel.IsValid;
        }
        #endregion

        /// <summary>
        /// Updates the IsValid property.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            // Validate must run first, so that the reason and validity copied below are current.
            this.AssignControllersControlViewModel.Validate();

            InvalidReason = this.AssignControllersControlViewModel.InvalidReason;
            IsValid = this.AssignControllersControlViewModel.IsValid;
        }

        /// <summary>
        /// Gets the display name for the page.
        /// </summary>
        public override string DisplayName
        {
            get { return Resources.AssignControllersPage_DisplayName; }
        }

        /// <summary>
        /// Gets the title text.
        /// </summary>
        public override string TitleText
        {
            get { return Resources.AssignControllersPage_Title; }
        }

        public override void SaveChanges()
        {
        }

        /// <summary>
        /// This method is called when the page is about to be shown.
        /// Since there is no task to perform, this does nothing.
        /// </summary>
        public override void OnShow()
        {
        }
    }
}
