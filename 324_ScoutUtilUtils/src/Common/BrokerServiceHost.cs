/*
 * Finds out on a background task whether a machine, named by its FQDN, hosts the connector role or
 * the DDC role, and stores the answer in BrokerServiceType. FillServiceType returns at once, so
 * callers that read BrokerServiceType right after calling it may still see the earlier value.
 */
using ScoutUtil.Utils.TelemetryService;
using System.Threading.Tasks;

namespace ScoutUtil.Utils.Common
{
    public class BrokerServiceHost
    {
        public string FQDN { get; set; }

        public BrokerServiceType BrokerServiceType { get; set; }

        //Task could be very slow through internet
        public void FillServiceType()
        {
            // The role lookup may be remote, so it runs on a pool thread, and the property is
            // written from that thread.
            Task.Run(() =>
            {
                Logging.Debug("Fill service type for " + FQDN);

                // Detect the service type from the roles installed on the machine
                string msg = "DetectDeploymentType";
                // msg is passed by reference and starts as "DetectDeploymentType"; the call may
                // replace it, but the value is not read here.
                var roles = PSUtils.GetMachineRoles(FQDN, CommonUtil.isLocalMachine(FQDN), ref msg);
                
                // Connector is tested first, so a machine that reports both roles is classed as
                // Connector.
                if (roles.Contains(InstallationType.XDConnector))
                {
                    BrokerServiceType = BrokerServiceType.Connector;
                }
                else if (roles.Contains(InstallationType.XDDDC))
                {
                    BrokerServiceType = BrokerServiceType.DDC;
                }
                else
                {
                    BrokerServiceType = BrokerServiceType.Unknown;
                }
                Logging.Debug("Detected service type is " + this.BrokerServiceType);
            });
        }
    }
}
