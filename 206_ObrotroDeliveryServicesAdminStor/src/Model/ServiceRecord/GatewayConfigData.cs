/*
 * Wraps a gateway DTO as a checkable list item whose checked changes reach its parent remote
 * access view model. The default constructor sets the default access gateway version and logon
 * type, then subscribes to the event raised when IsChecked is set through its property. The copy
 * constructor chains to it, so every instance gets that subscription. The handler first tells the
 * parent, when there is one, and then raises the IsChecked change notification.
 */
using System;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord
{
    public class GatewayConfigData : ExtendedGatewayDTO
    {
        public GatewayConfigData()
        {
            this.AccessGatewayVersion = AccessGatewayVersion.Version10_0_69_4;
            this.GatewayKnowsLogonType = LogonType.None;
            //// Connect the dots for when the IsChecked property is set.
            this.IsCheckedChangedViaProperty += this.GatewayConfigData_IsCheckedChangedViaProperty;
        }

        /// <summary>
        /// Forwards the item to the parent only while ParentViewModel is assigned. IsChecked change
        /// notification is raised either way, so bindings refresh even for unparented items.
        /// </summary>
        private void GatewayConfigData_IsCheckedChangedViaProperty(object sender, EventArgs e)
        {
            if (this.ParentViewModel != null)
            {
                Logger.TraceInfo("Checked changed notification being published for item: {0}", this.Name);
                this.ParentViewModel.OnItemCheckedChanged(this);
            }

            this.RaisePropertyChanged("IsChecked");
        }

        /// <summary>
        /// Chaining to this() hooks up the checked handler, and the defaults it sets are then
        /// overwritten by the DTO's values field by field.
        /// </summary>
        public GatewayConfigData(ExtendedGatewayDTO gatewayDTO):this()
        {
            this.ID = gatewayDTO.ID;
            this.Name = gatewayDTO.Name;
            this.Address = gatewayDTO.Address;
            this.AccessGatewayVersion = gatewayDTO.AccessGatewayVersion;
            this.Logon = gatewayDTO.Logon;
            this.SmartCardFallback = gatewayDTO.SmartCardFallback;
            this.Default = gatewayDTO.Default;
            this.ClusterNodes = gatewayDTO.ClusterNodes;
            this.DeploymentType = gatewayDTO.DeploymentType;
            this.RequestTicketTwoSTA = gatewayDTO.RequestTicketTwoSTA;
            this.SecureTicketAuthorityURLs = gatewayDTO.SecureTicketAuthorityURLs;
            this.SessionReliability = gatewayDTO.SessionReliability;
            this.CallbackURL = gatewayDTO.CallbackURL;
            this.SilentAuthenticationURLs = gatewayDTO.SilentAuthenticationURLs;
            this.IPAddress = gatewayDTO.IPAddress;
            this.GslbAddress = gatewayDTO.GslbAddress;
        }

        /// <summary>
        /// Stays null until assigned after construction; until then checked changes are not
        /// reported to any parent.
        /// </summary>
        public RemoteAccessViewModel ParentViewModel { get; set; }
    }
}
