/*
 * Pushes a store's generic application settings through the Update-DSGenericApplications cmdlet.
 * The constructor flattens the site id and virtual path into named parameters, along with an
 * enabled flag and a delivery option for each of the three applications. SetResult ignores any
 * output.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class UpdateGenericApplicationsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateGenericApplicationsCommand(IISSiteDetails storeSiteDetails, GenericApplicationsOptions genericApplicationsOptions)
        {
            this.BuildParameters(storeSiteDetails, genericApplicationsOptions);
        }

        /// <summary>
        /// genericApplicationOptions and all three of its entries must be non-null, because each
        /// one is dereferenced while the parameters are added.
        /// </summary>
        private void BuildParameters(IISSiteDetails storeSiteDetails, GenericApplicationsOptions genericApplicationOptions)
        {
            this.Parameters.Add("StoreServiceSiteId", storeSiteDetails.Id);
            this.Parameters.Add("StoreServiceVirtualPath", storeSiteDetails.VirtualPath);

            this.Parameters.Add("GoToMeetingEnabled", genericApplicationOptions.GoToMeeting.Enabled);
            // Delivery options go out as enum names through ToString. GetStoreServicesSummary
            // turns that same text form back into GoToMeetingOption with Enum.Parse.
            this.Parameters.Add("GoToMeetingDeliveryOption", genericApplicationOptions.GoToMeeting.DeliveryOption.ToString());

            this.Parameters.Add("GoToWebinarEnabled", genericApplicationOptions.GoToWebinar.Enabled);
            this.Parameters.Add("GoToWebinarDeliveryOption", genericApplicationOptions.GoToWebinar.DeliveryOption.ToString());

            this.Parameters.Add("GoToTrainingEnabled", genericApplicationOptions.GoToTraining.Enabled);
            this.Parameters.Add("GoToTrainingDeliveryOption", genericApplicationOptions.GoToTraining.DeliveryOption.ToString());
        }
        
        public string CommandText
        {
            get { return "Update-DSGenericApplications";  } 
        }

        public void SetResult(Collection<PSObject> results)
        {
            // Update generic application doesn't return anything as a result.
        }
    }
}
