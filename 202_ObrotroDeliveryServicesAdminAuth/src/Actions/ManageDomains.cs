/*
 * Adds an admin action for the list of trusted domains. Execute shows the domains dialog bound to
 * the model from GetDataModel, which is the object the BL caches. When the dialog's view model
 * saves, it writes the user's edits into that same object. Any OK sets IsModified, whether or not
 * anything changed. SaveChanges then sends the domains, default domain and show-domain flag from
 * the BL's cached model through UpdateDomains, and only does so when the action is modified and
 * enabled.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions
{
    public class ManageDomains : ActionHandlerBase
    {
        public const string ActionId = "ManageDomains";

        public ManageDomains() : base (ActionId, Resources.ManageDomains_ConfigTrustedDomains_ActionName)
        {
            
        }

        public override void Execute(object parameter)
        {
            if (this.ExplicitCommonBL == null)
            {
                Logger.TraceError(Resources.ActionHandler_No_ExplicitBL);
                return;
            }

            using (var pwOptionsDialog = new MMCDialogHost<DomainsControl, DomainsFormViewModel>())
            {
                ExplicitCommonModel dataModel = GetDataModel();

                pwOptionsDialog.ViewModel.SetExplicitCommonModel(dataModel);
                pwOptionsDialog.ViewModel.WindowTitle = Resources.Manage_Domains;

                if (pwOptionsDialog.ShowDialog(parameter) == System.Windows.Forms.DialogResult.OK)
                {
                    this.IsModified = true;
                }
            }
        }

        public override void SaveChanges()
        {
            if (this.IsModified && this.Enabled)
            {
                // UpdateDomains throws ArgumentNullException if the site details or the domain
                // list is null.
                ExplicitCommonBL.UpdateDomains(AuthenticationSiteSummary.IISSiteDetails, ExplicitCommonBL.DataModel.Domains, ExplicitCommonBL.DataModel.DefaultDomain, ExplicitCommonBL.DataModel.ShowDomainField);
            }
        }
    }
}
