using System.ComponentModel;

namespace Obrotro.StoreFront.Model.Store
{
    [Description("A .NET class representing the configuration of Launch settings in a StoreFront Store service")]
    public class Launch : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        /// <summary>
        /// Gets or sets if SF will set the no load bias flag (0x10000000) in TicketResponse. In typical cases, users can try to launch a resource on a particular farm, 
        /// but should a farm not have the required server in its preferred pool to support the resource, LB hides the farm's server pool presence from NetScaler to execute the launch. 
        /// When this option is set, without load bias, appfarm bit is preserved and NetScaler can determine whether an app farm is down. In some cases where multiple farms overlap, 
        /// this means that there is a possibility of the desired farm's pool server being used to service the launch request.
        /// </summary>
        public bool SetNoLoadBiasFlag { get; set; }

        /// <summary>
        /// Gets or sets how SF will resolve the provided address to an IPAddress to be used by clients.
        /// Allows control over how addresses discovered in Farm servers are resolved (InternalDns used)
        /// </summary>
        public AddressResolutionType AddressResolutionType { get; set; }

        /// <summary>
        /// Gets or sets the Request ICA Client Secure Channel option. Requests client encrypt sensitive ICA data.
        /// </summary>
        public RequestICAClientSecureChannel RequestICAClientSecureChannel { get; set; }

        /// <summary>
        /// Treats the provided address as a default. Setting the value to true
        /// tells SF to always use an empty IP address in all STA tickets.
        /// </summary>
        public bool IgnoreClientProvidedClientAddress { get; set; }

        /// <summary>
        /// Gets or sets whether to overlay autologin (XenApp) or Explicit Credentials (RalveVan) with the STA ticket
        /// if the XenApp or RalveVan Server support the asUserName content.
        /// <para>Set to false  (XA/XD 7.0) for sites that want to generate a ticket for the VDA alone to avoid users being prompted twice.</para>
        /// <para>Set to true (XA/XD 7.1) for head-to-toe authentication between the Receiver and the VDA.</para>
        /// </summary>
        public bool OverlayAutoLoginCredentialsWithTicket { get; set; }

        /// <summary>
        /// Gets or sets whether to overwrite any client ica.ClientName on the .ica request with the clientProvidedName returned on the FRE/ER request. 
        /// This must also be set to true if the client installed is using a Workspace control.
        /// </summary>
        public bool OverrideIcaClientName { get; set; }

        /// <summary>
        /// Gets or sets that LaunchReferenceid is required for launch. Only applicable for a site that is Subscription enabled
        /// </summary>
        public bool RequireLaunchReference { get; set; }

        /// <summary>
        /// Set to true to allow font smoothing
        /// </summary>
        public bool AllowFontSmoothing { get; set; }

        /// <summary>
        /// Set to true to show the content of the desktop in the viewer
        /// </summary>
        public bool ShowDesktopViewer { get; set; }

        /// <summary>
        /// Gets or Sets whether To allow Special Folder Redirection
        /// </summary>
        public bool AllowSpecialFolderRedirection { get; set; }

        public ClientProxyPolicy ClientProxyPolicy { get; set; }

        public RoutingPolicy RoutingPolicy { get; set; }

        public string VdaLogonDataProviderName { get; set; }

        /// <summary>
        /// RoutingPolicy and ClientProxyPolicy start non-null, which Clone depends on.
        /// </summary>
        public Launch()
        {
            this.RoutingPolicy = new RoutingPolicy();
            this.ClientProxyPolicy = new ClientProxyPolicy();
        }

        public Launch Clone()
        {
            // The nested policies are cloned; the other settings are value or string copies.
            return new Launch()
                {
                    SetNoLoadBiasFlag = this.SetNoLoadBiasFlag,
                    AddressResolutionType = this.AddressResolutionType,
                    RequestICAClientSecureChannel = this.RequestICAClientSecureChannel,
                    IgnoreClientProvidedClientAddress = this.IgnoreClientProvidedClientAddress,
                    OverlayAutoLoginCredentialsWithTicket = this.OverlayAutoLoginCredentialsWithTicket,
                    OverrideIcaClientName = this.OverrideIcaClientName,
                    RequireLaunchReference = this.RequireLaunchReference,
                    AllowFontSmoothing = this.AllowFontSmoothing,
                    ShowDesktopViewer = this.ShowDesktopViewer,
                    AllowSpecialFolderRedirection = this.AllowSpecialFolderRedirection,
                    RoutingPolicy = this.RoutingPolicy.Clone(),
                    ClientProxyPolicy = this.ClientProxyPolicy.Clone(),
                    VdaLogonDataProviderName = this.VdaLogonDataProviderName
                };
        }

        public override string ToString()
        {
            // Only the three viewer and redirection flags appear in the output.
            return string.Format("SDtopV:{0},SFRdr:{1},FntSm:{2}", this.ShowDesktopViewer,
                                 this.AllowSpecialFolderRedirection, this.AllowFontSmoothing);
        }
    }
}
