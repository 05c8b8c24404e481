/*
 * Edits one server name and port for a delivery-controller entry and keeps IsValid and
 * InvalidReason up to date. The constructor takes the port and the first server from an existing
 * farm, or uses an empty server on port 443 when none is given, then validates once. Each change
 * to Server or Port validates again. The checks run in this order: host name, then port range,
 * then whether the server already belongs to an existing farm that has the same effective port.
 * The transport is set to HTTPS in the constructor and never changed, so on this side the port
 * match always uses Port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.CoreUtilities;


namespace Obrotro.DeliveryServices.Admin.Wing.Common.Controls
{

    public class ConfigureAppControllerViewModel : ControlViewModelBase
    {
        private const string HttpsDefaultPort = "443";
        private string server;
        private string port;
        public string SSLRelayPort { get; private set; }
        public TransportType TransportType { get; private set; }
        /// <summary>
        /// Used only to detect servers that are already taken; it is read on every validation, so
        /// the constructor needs a non-null list.
        /// </summary>
        private readonly IList<FarmViewModel> existingFarms;

        public ConfigureAppControllerViewModel(FarmViewModel farm, IList<FarmViewModel> existingFarms)
        {
            this.existingFarms = existingFarms;
            if (farm != null)
            {
                port = farm.Port;
                // Only the first server of the farm is edited here; a farm with no servers starts
                // with an empty name.
                server = farm.Servers.Count == 0 ? string.Empty : farm.Servers[0];
            }
            else
            {
                port = HttpsDefaultPort;
                server = string.Empty;
            }
            // These are set once and have private setters, so IsSamePort always sees HTTPS for
            // this instance.
            SSLRelayPort = HttpsDefaultPort;
            TransportType = new TransportType { XmlServiceTransport = XmlServiceTransport.Https };
            // Validating here means IsValid and InvalidReason describe the initial values before
            // the user edits anything.
            ValidateInternal();
        }

        public string Server
        {
            get { return server; }
            set
            {
                if (server != value)
                {
                    server = value;
                    OnPropertyChanged("Server");
                    ValidateInternal();
                }
            }
        }

        public string Port
        {
            get { return port; }
            set
            {
                if (port != value)
                {
                    port = value;
                    OnPropertyChanged("Port");
                    ValidateInternal();
                }
            }
        }

        protected void ValidateInternal()
        {
            IsValid = GetIsValid();
        }

        /// <summary>
        /// Stops at the first failing check and sets InvalidReason for it; on success InvalidReason
        /// is left as it was.
        /// </summary>
        protected bool GetIsValid()
        {
            if (!HostnameUtilities.IsValidHostName(Server))
            {
                InvalidReason = Resources.ConfigureAppControllerViewModel_InvalidReason_Enter_a_valid_server_name;
                return false;
            }
            int port;
            bool isParsedPort = int.TryParse(Port, out port);
            // A blank or non-numeric port fails the parse, and 0 or 70000 fail the range check;
            // "8080" passes.
            if (!isParsedPort || port < 1 || port > 65535)
            {
                InvalidReason = Resources.ConfigureAppControllerViewModel_InvalidReason_Enter_a_valid_port;
                return false;
            }

            // The name is compared case-insensitively, so "Srv1" clashes with "SRV1" in any farm
            // on the same effective port.
            if (existingFarms.Where(IsSamePort).SelectMany(efvm => efvm.Servers).Contains(Server, StringComparer.OrdinalIgnoreCase))
            {
                InvalidReason = string.Format(Resources.ConfigureAppControllerViewModel_InvalidReason_Server_already_used_Format, Server);
                return false;
            }

            return true;
        }

        private bool IsSamePort(FarmViewModel efvm)
        {
            // The effective port is the SSL relay port for SSL-relay transport and the plain port
            // otherwise; existing farms are resolved the same way so the two values can be
            // compared.
            string portToMatch = TransportType.XmlServiceTransport == XmlServiceTransport.SslRelay ? SSLRelayPort : Port;
            string efvmPort = efvm.TransportType == XmlServiceTransport.SslRelay ? efvm.SSLRelayPort : efvm.Port;
            return portToMatch == efvmPort;
        }
    }

}
