/*
 * Wraps a UsersControlViewModel as a wizard page. It builds the control from the shared mapping
 * and relays the control's property changes to the page, recomputing HasAllData each time. When
 * asked, it copies the control's validity and invalid reason into the page flags.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Model.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using System;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings.Wizard
{
    public class UserMappingPageViewModel : WizardPageViewModelBase
    {
        private UsersControlViewModel usersControlViewModel;

        public UserMappingPageViewModel(UserFarmMappingViewModel mapping, bool hasEveryoneMapping, Admin.Presentation.Dialogs.CustomMessageBox.ISimpleMessageBoxProvider messageBoxProvider) : base()
        {
            UsersControlViewModel = new UsersControlViewModel(mapping, hasEveryoneMapping, messageBoxProvider);
            // Every property change on the control refreshes HasAllData and re-raises the same
            // property name on the page, so bindings to the page see the control's changes. The
            // handler is attached only to the control built here; assigning UsersControlViewModel
            // later does not move it to the new control.
            UsersControlViewModel.PropertyChanged += (sender, args) =>
            {
                UpdateHasDataFlag();
                this.OnPropertyChanged(args.PropertyName);
            };

            // Called once up front so HasAllData reflects the control's initial validity before
            // any change event fires.
            UpdateHasDataFlag();
        }

        public UsersControlViewModel UsersControlViewModel
        {
            get
            {
                return usersControlViewModel;
            }
            set
            {
                usersControlViewModel = value;
                OnPropertyChanged("UsersControlViewModel");
            }
        }

        protected void UpdateHasDataFlag()
        {
            HasAllData = UsersControlViewModel.IsValid;
        }

        public override void UpdateIsValidFlags()
        {
            InvalidReason = UsersControlViewModel.InvalidReason;
            IsValid = UsersControlViewModel.IsValid;
        }

        public override String DisplayName
        {
            get { return Resources.UserMappingPage_DisplayName; }
        }

        public override String TitleText
        {
            get { return Resources.UserMappingPage_Title; }
        }

        public override String DescriptionText
        {
            get { return Resources.UserMappingPage_Description; }
        }

        /// <summary>
        /// Nothing is written here beyond a trace line; the page keeps no changes of its own to
        /// save.
        /// </summary>
        public override void SaveChanges()
        {
            Admin.Utils.Logging.Logger.TraceInfo("SaveChangesInternal: ");
        }

        #region Lifecycle Events
        public override void OnShow()
        {
        }
        #endregion
    }
}
