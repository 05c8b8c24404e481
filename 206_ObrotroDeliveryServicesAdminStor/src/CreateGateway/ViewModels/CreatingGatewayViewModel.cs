/*
 * Performs the gateway creation when the creating page is shown. OnShow starts a background
 * thread, and everything else runs on that thread. The thread first copies the Secure Ticket
 * Authority settings from SecureTicketAuthorityViewModel into the DTO. It then calls the roaming
 * repository's add method chosen by gateway usage and version. Next it refreshes the roaming data,
 * reads the new gateway back into CreatedObject, refreshes beacons and raises Completed. Any
 * exception is logged and reported through RaiseError with a generic localized message.
 */
using System;
using System.Threading;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils;


namespace Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels
{
    using Obrotro.DeliveryServices.Admin.Stores.Properties;

    public class CreatingGatewayViewModel : CreatingViewModel
    {
        private readonly ExtendedGatewayDTO gatewayDTO;
        private readonly SecureTicketAuthorityViewModel secureTicketAuthorityViewModel;

        public CreatingGatewayViewModel(ExtendedGatewayDTO gatewayDTO, SecureTicketAuthorityViewModel secureTicketAuthorityViewModel)
        {            
            this.gatewayDTO = gatewayDTO;
            this.secureTicketAuthorityViewModel = secureTicketAuthorityViewModel;
            // Progress text is set once, at construction, and is not changed afterwards.
            ProgressText = Resources.WizardPageCreating_Adding_Gateway_Server;
        }

        public override void OnShow()
        {
            // OnShow returns immediately. RaiseCompleted or RaiseError is later called from the
            // new thread, not from the caller's.
            var threadStart = new ThreadStart(CreateGateway);
            var thread = new Thread(threadStart) { Name = "Create Gateway" };
            thread.Start();
        }

        public ExtendedGatewayDTO Gateway
        {
            get
            {
                // This is null until CreateGateway succeeds. The cast throws if CreatedObject
                // holds another type.
                return (ExtendedGatewayDTO)CreatedObject;
            }
        }

        private void CreateGateway()
        {
            try
            {
                Logger.TraceInfo("Inside AddGatewayWizardCreatingViewModel CreateGateway");

                var roamingBL = IoC.Resolve<IRoamingBL>();
                Logger.TraceInfo("add new gateway");
                // Silent authentication URLs and cluster nodes are emptied on the DTO before it is
                // added.
                if (gatewayDTO.SilentAuthenticationURLs != null)
                {
                    gatewayDTO.SilentAuthenticationURLs.Clear();                    
                }
                if (gatewayDTO.ClusterNodes != null)
                {
                    gatewayDTO.ClusterNodes.Clear();                    
                }
                // The STA URLs are appended to whatever list the DTO already holds, not assigned
                // over it.
                gatewayDTO.SecureTicketAuthorityURLs.AddRange(secureTicketAuthorityViewModel.SecureTicketAuthoritys);
                gatewayDTO.SessionReliability = secureTicketAuthorityViewModel.SessionReliability;
                gatewayDTO.RequestTicketTwoSTA = secureTicketAuthorityViewModel.RequestTicketTwoSTA;
                // The bypass duration is built from hours, minutes and seconds: 1, 30, 0 gives
                // 01:30:00. TimeSpan carries overflow, so 0, 90, 0 also gives 01:30:00.
                gatewayDTO.StaBypassDuration = new TimeSpan(secureTicketAuthorityViewModel.BypassFailedSTAHours, secureTicketAuthorityViewModel.BypassFailedSTAMinutes, secureTicketAuthorityViewModel.BypassFailedSTASeconds);
                gatewayDTO.StasUseLoadBalancing = secureTicketAuthorityViewModel.AreStaServersLoadBalanced;

                if (gatewayDTO.GatewayUsage == NetscalerUsage.HDX_routing_only)
                {
                    roamingBL.AddHDXGateway(gatewayDTO);
                }
                else
                {
                    switch (gatewayDTO.AccessGatewayVersion)
                    {
                        case AccessGatewayVersion.Version10_0_69_4:
                            {
                                roamingBL.AddV10Gateway(gatewayDTO);
                            }
                            break;

                        case AccessGatewayVersion.Version9x:
                            {
                                roamingBL.AddV9Gateway(gatewayDTO);
                            }
                            break;
                    }
                }

                // Roaming data is refreshed before looking up gatewayDTO.ID. The found gateway is
                // wrapped in a new ExtendedGatewayDTO that becomes CreatedObject.
                StoresController.RefreshRoaming();
                CreatedObject = new ExtendedGatewayDTO(StoresController.GetGateway(gatewayDTO.ID));
                Logger.TraceInfo("Gateway '{0}' is created", Gateway.Name);
                BeaconsController.RefreshBeacons();
                // Completed is raised only after CreatedObject is set, so completion handlers can
                // read Gateway.
                RaiseCompleted();
            }
            catch (Exception exception)
            {
                // Every failure above, from the add call through the beacon refresh, yields the
                // same generic message. The exception details go only to the log.
                var message = Resources.Error_AddGatewayWizard_ErrorCreatingGateway;
                Logger.LogException(exception, message);
                RaiseError(new WizardErrorEventArgs(message));
            }
        }
    }
}
