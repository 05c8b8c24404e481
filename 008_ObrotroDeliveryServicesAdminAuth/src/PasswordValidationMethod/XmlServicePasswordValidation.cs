using System;
using System.Linq;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Dialogs;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.ManageXmlServiceProviders;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.PasswordValidationMethod;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.PasswordValidationMethod
{
    /// <summary>
    /// XML service password validator.
    /// </summary>
    public class XmlServicePasswordValidation : PasswordValidationMethodBase
    {
        #region Fields

        private const string ValidatorName = "xmlServiceAuthenticator";

        /// <summary>
        /// XmlServicePasswordValidationBL instance.
        /// </summary>
        private readonly XmlServicePasswordValidationBL xmlServicePasswordValidationBL;

        /// <summary>
        /// Indicates whether the farms are modified or not
        /// </summary>
        private bool areFarmsModified;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlServicePasswordValidation"/> class.
        /// </summary>
        public XmlServicePasswordValidation()
            : base(ValidatorName, Resources.Password_Validation_DisplayName)
        {
            Description = Resources.Password_Validation_Description;
            xmlServicePasswordValidationBL = IoC.Resolve<XmlServicePasswordValidationBL>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the validation bound to this validator is configurable or not.
        /// </summary>
        public override bool IsConfigurable
        {
            get { return true; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Configure the validator. Show the configuration options to the user and update configuration state.
        /// </summary>      
        public override void Configure()
        {
            try
            {
                using (var dlg = new MMCDialogHost<ManageXmlServiceProviderDialog, ManageXmlServiceProviderDialogViewModel>())
                {
                    // Once modified, the unsaved in-memory farms are shown again instead of being
                    // reloaded from the site, so a second edit starts from the first edit's
                    // result.
                    var farms = IsModified ? xmlServicePasswordValidationBL.DefaultFarmset.Farms : xmlServicePasswordValidationBL.UpdateDefaultFarmset(IisSiteDetails).Farms;
                    dlg.ViewModel.InitializeViewModel(farms);

                    // Cancelling leaves both the modified flags and the farm list untouched.
                    if (dlg.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    IsModified = true;

                    // mark farms to be modified
                    areFarmsModified = true;

                    // The list is replaced, not merged, so controllers removed in the dialog are
                    // dropped.
                    xmlServicePasswordValidationBL.DefaultFarmset.Farms.Clear();

                    var controllers = dlg.ViewModel.DeliveryControllersViewModel.DeliveryControllers;
                    // An empty selection leaves Farms empty, which IsValid then reports as missing
                    // farms.
                    if (!CollectionUtils.IsNullOrEmpty(controllers))
                    {
                        xmlServicePasswordValidationBL.DefaultFarmset.Farms.AddRange(controllers.Select(x => x.Farm));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Save changes done to the validator
        /// </summary>
        public override void SaveChanges()
        {
            xmlServicePasswordValidationBL.SetPasswordValidationMethod(IisSiteDetails);

            // The farmset is written only after an accepted dialog, so saving without configuring
            // never overwrites existing farms.
            if (areFarmsModified)
            {
                xmlServicePasswordValidationBL.UpdateFarmSet(IisSiteDetails);
            }

            // Each store using this authentication gets the same validation method as the site.
            foreach (var store in StoresUsingAuth)
            {
                xmlServicePasswordValidationBL.SetPasswordValidationMethod(store.IISSiteDetails);
            }

            // Flags are cleared only after every command has run; an exception leaves them set so
            // the next Configure keeps the pending edits.
            IsModified = false;
            areFarmsModified = false;
        }

        /// <summary>
        /// Indicates whether the validator has a valid set of information associated to it.
        /// </summary>
        /// <param name="reason">Returns a string containing the reason of failure if the validation returns false</param>
        /// <returns>True if the validation method is valid, otherwise false.</returns>
        public override bool IsValid(out string reason)
        {
            // Check if farms and controllers are empty
            if (xmlServicePasswordValidationBL.DefaultFarmset == null || CollectionUtils.IsNullOrEmpty(xmlServicePasswordValidationBL.DefaultFarmset.Farms))
            {
                reason = Resources.XmlService_Password_Validation_MissingFarms;
                return false;
            }

            reason = null;
            return true;
        }

        #endregion
    }
}
