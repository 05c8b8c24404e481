/*
 * Backs the dialog that edits the farm list for XML service authentication. InitializeViewModel
 * fills the nested DeliveryControllersViewModel with one FarmViewModel per FarmSettings.
 * ValidateInternal reports the dialog invalid while that list is empty. SaveChangesInternal does
 * nothing, so the edited list stays in DeliveryControllers for the code that opened the dialog to
 * read.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.ManageXmlServiceProviders
{
    public class ManageXmlServiceProviderDialogViewModel : DialogViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageXmlServiceProviderDialogViewModel" /> class.
        /// </summary>
        public ManageXmlServiceProviderDialogViewModel() : base(IoC.Resolve<IMessageBoxProvider>())
        {
            WindowTitle = Resources.ConfigureXMLServiceAuthenticationDialog_WindowTitle;
            Description = Resources.ConfigureXMLServiceAuthenticationDialog_DescriptionText;
            // The nested view model gets the same MessageBoxProvider that the constructor passed
            // to the base class, and IsForAuthService set to true.
            DeliveryControllersViewModel = new DeliveryControllersViewModel
            {
                MessageBoxProvider = MessageBoxProvider,
                IsForAuthService = true
            };
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets the DeliveryControllersViewModel.
        /// </summary>
        public DeliveryControllersViewModel DeliveryControllersViewModel { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize the ViewModel.
        /// </summary>
        /// <param name="farms">List of Farm</param>
        public void InitializeViewModel(List<FarmSettings> farms)
        {
            // Clearing first means a repeated call replaces the list instead of appending to it.
            DeliveryControllersViewModel.DeliveryControllers.Clear();

            // On null or empty input the list stays empty, which ValidateInternal then reports as
            // invalid.
            if (CollectionUtils.IsNullOrEmpty(farms))
            {
                return;
            }

            // Each farm is wrapped in input order, so two FarmSettings give a Count of 2.
            farms.ForEach(farm => DeliveryControllersViewModel.DeliveryControllers.Add(new FarmViewModel(farm)));
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Validates the view model before it is saved.
        /// </summary>
        protected override void ValidateInternal()
        {
            // Resetting to valid on every run stops a reason from an earlier empty list from
            // persisting once farms have been added.
            IsValid = true;
            InvalidReason = string.Empty;

            if (DeliveryControllersViewModel.DeliveryControllers.Count == 0)
            {
                IsValid = false;
                InvalidReason = Resources.ManageXmlServiceProviderDialog_InvalidText;
            }
        }

        /// <summary>
        /// Saves the changes done to deliver controller dialog.
        /// </summary>
        protected override void SaveChangesInternal()
        {
        }

        #endregion
    }
}
