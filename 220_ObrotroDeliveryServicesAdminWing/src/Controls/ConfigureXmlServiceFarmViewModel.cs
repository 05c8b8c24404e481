/*
 * View model for a dialog that edits an XML service farm: transport type, XML service port, SSL
 * relay port, load balancing, XML validation secret and an ordered server list. The constructor
 * builds the transport list, then copies the farm's settings and servers, attaches the
 * collection-change handler and validates. Most setters, and any change to Servers, call Validate,
 * which recomputes HasAllData and IsValid; InvalidReason holds the message for the first check
 * that fails. The server commands are created lazily and take this instance, which they reach
 * through the explicit list-interface members that map to Servers and SelectedServer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Wing.Common.Commands;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Controls
{
    public class ConfigureXmlServiceFarmViewModel : IAddEditRemoveListViewModel<string>, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as true so that the first Validate raises a change notification if the loaded
        /// farm turns out to be invalid.
        /// </summary>
        private bool isValid = true;
        private const string DefaultHttpPort = "80";
        private const string DefaultHttpsPort = "443";
        readonly ObservableCollection<string> servers = new ObservableCollection<string>(); 
        /// <summary>
        /// Servers from these farms are checked for clashes on the same effective port; this list
        /// is never modified here.
        /// </summary>
        private readonly IList<FarmViewModel> existingFarms;
        private string invalidReason;
        private string xmlServicePort;
        private string selectedServer;
        private TransportType transportType;
        private List<TransportType> transportList = new List<TransportType>();
        private string sslRelayPort;
        private bool sslRelayPortEnabled;
        private bool showSslRelayPortField;
        private ICommand addServerCommand;
        private ICommand editServerCommand;
        private ICommand removeServerCommand;
        private ICommand moveUpCommand;
        private ICommand moveDownCommand;
        private bool hasAllData;
        private bool isLoadBalanced;
        private bool xmlValidationEnabled;
        private string xmlValidationSecret;

        public ConfigureXmlServiceFarmViewModel(FarmViewModel farmToEdit, IList<FarmViewModel> existingFarms)
        {
            // This must run before SetTransportType, which looks up its entry in TransportList.
            // Setting ShowSSLRelayPortField here already calls Validate before existingFarms is
            // assigned. That call returns at the empty-server check, so it never reads
            // existingFarms.
            UpdateAvailableTransportTypes(new List<XmlServiceTransport>{XmlServiceTransport.Http, XmlServiceTransport.Https, XmlServiceTransport.SslRelay});
            this.existingFarms = existingFarms;
            // At this point xmlServicePort is still null, so UpdatePortNumber leaves it alone. The
            // farm's stored port, assigned on the next line, is therefore not swapped between the
            // defaults.
            SetTransportType(farmToEdit.TransportType);
            XmlServicePort = farmToEdit.Port;
            SSLRelayPort = farmToEdit.SSLRelayPort;
            IsLoadBalanced = farmToEdit.LoadBalance;
            XMLValidationEnabled = farmToEdit.XMLValidationEnabled;
            XMLValidationSecret = farmToEdit.XMLValidationSecret;
            // The stored servers go through DistinctPreservingOrder with a case-insensitive
            // comparer before they are added.
            foreach (string server in farmToEdit.Servers.DistinctPreservingOrder(StringComparer.OrdinalIgnoreCase))
            {
                Servers.Add(server);
            }
            // The handler is attached after the initial fill, so loading does not validate once
            // per server. Later adds, removes and moves each trigger validation.
            servers.CollectionChanged += ServersCollectionChanged;
            Validate();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when something has subscribed; otherwise the call does nothing.
        /// </summary>
        protected void InvokePropertyChanged([Localizable(false)] string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool IsValid
        {
            get { return isValid; }
            protected set
            {
                if (isValid != value)
                {
                    isValid = value;
                    InvokePropertyChanged("IsValid");
                }
            }
        }

        public bool HasAllData
        {
            get { return hasAllData; }
            protected set
            {
                if (hasAllData != value)
                {
                    hasAllData = value;
                    InvokePropertyChanged("HasAllData");
                }
            }
        }

        public string SelectedServer
        {
            get { return selectedServer; }
            set
            {
                if (selectedServer != value)
                {
                    selectedServer = value;
                    InvokePropertyChanged("SelectedServer");
                    Validate();
                }
            }
        }

        public ObservableCollection<string> Servers
        {
            get { return servers; }
        }

        /// <summary>
        /// Builds a list of the existing and new servers for validation.
        /// </summary>
        public IList<string> AllServers
        {
            // Recomputed on every read: servers of existing farms on the same effective port plus
            // this farm's servers, with case-insensitive duplicates removed.
            get { return existingFarms.
                Where(IsSamePort).
                SelectMany(efvm => efvm.Servers).
                Concat(Servers).Distinct(StringComparer.OrdinalIgnoreCase).ToList(); }
        }

        private bool IsSamePort(FarmViewModel efvm)
        {
            // Example: this farm uses SSL relay with relay port 443, and an existing HTTPS farm
            // uses port 443. Both effective ports are "443", so that farm's servers count as
            // clashes.
            string portToMatch = TransportType.XmlServiceTransport == XmlServiceTransport.SslRelay ? sslRelayPort : XmlServicePort;
            string efvmPort = efvm.TransportType == XmlServiceTransport.SslRelay ? efvm.SSLRelayPort : efvm.Port;
            return portToMatch == efvmPort;
        }

        public string XmlServicePort
        {
            get { return xmlServicePort; }
            set
            {
                if (xmlServicePort != value)
                {
                    xmlServicePort = value;
                    InvokePropertyChanged("XmlServicePort");
                    Validate();
                }
            }
        }

        public List<TransportType> TransportList
        {
            get { return transportList; }
            protected set
            {
                if (transportList != value)
                {
                    transportList = value;
                    InvokePropertyChanged("TransportList");
                }
            }
        }

        public TransportType TransportType
        {
            get { return transportType; }
            set
            {
                // Reference comparison: assigning a different TransportType object with the same
                // transport still runs the updates below.
                if (transportType != value)
                {
                    transportType = value;
                    // This may change XmlServicePort, and that setter raises its own notification
                    // and validates. Validate then runs again below with the final transport.
                    UpdatePortNumber();
                    UpdateRequiresSSLRelayPort();
                    InvokePropertyChanged("TransportType");
                    Validate();
                }
            }
        }

        /// <summary>
        /// Only the two default values are swapped; a custom port is kept. Example: switching to
        /// HTTP with port "443" gives "80", switching to HTTPS with "80" gives "443", and "8080"
        /// stays as it is.
        /// </summary>
        private void UpdatePortNumber()
        {
            if (TransportType.XmlServiceTransport == XmlServiceTransport.Http && XmlServicePort == DefaultHttpsPort)
            {
                XmlServicePort = DefaultHttpPort;
            }
            else if (TransportType.XmlServiceTransport == XmlServiceTransport.Https && XmlServicePort == DefaultHttpPort)
            {
                XmlServicePort = DefaultHttpsPort;
            }
            else if (TransportType.XmlServiceTransport == XmlServiceTransport.SslRelay && XmlServicePort == DefaultHttpsPort)
            {
                XmlServicePort = DefaultHttpPort;
            }
        }

        private void UpdateRequiresSSLRelayPort()
        {
            // TransportType is null when the setter receives null; in that case the relay port
            // field is disabled.
            if (TransportType != null)
            {
                SSLRelayPortEnabled = TransportType.RequiresSSLRelayPort;
                return;
            }
            SSLRelayPortEnabled = false;
        }

        public string SSLRelayPort
        {
            get { return sslRelayPort; }
            set
            {
                if (sslRelayPort != value)
                {
                    sslRelayPort = value;
                    InvokePropertyChanged("SslRelayPort");
                    Validate();
                }
            }
        }

        public bool ShowSSLRelayPortField
        {
            get { return showSslRelayPortField; }
            set
            {
                if (showSslRelayPortField != value)
                {
                    showSslRelayPortField = value;
                    InvokePropertyChanged("ShowSSLRelayPortField");
                    Validate();
                }
            }
        }

        public bool SSLRelayPortEnabled
        {
            get { return sslRelayPortEnabled; }
            protected set
            {
                if (sslRelayPortEnabled != value)
                {
                    sslRelayPortEnabled = value;
                    InvokePropertyChanged("SSLRelayPortEnabled");
                    Validate();
                }
            }
        }

        /// <summary>
        /// Each command is created on first access and then reused, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand AddServer
        {
            get { return addServerCommand ?? (addServerCommand = new AddServerCommand(this)); }
        }

        public ICommand EditServer
        {
            get { return editServerCommand ?? (editServerCommand = new EditServerCommand(this)); }    
        }

        public ICommand RemoveServer
        {
            get { return removeServerCommand ?? (removeServerCommand = new RemoveCommand<string>(this)); }
        }

        public ICommand MoveUp
        {
            get { return moveUpCommand ?? (moveUpCommand = new MoveServerUpCommand(this)); }
        }

        public ICommand MoveDown
        {
            get { return moveDownCommand ?? (moveDownCommand = new MoveServerDownCommand(this)); }
        }

        public void SetTransportType(XmlServiceTransport serviceTransport)
        {
            // First throws InvalidOperationException when the transport is not in TransportList,
            // for example after UpdateAvailableTransportTypes has removed it.
            TransportType = TransportList.First(x => x.XmlServiceTransport == serviceTransport);
        }

        /// <summary>
        /// Handles every kind of collection change: add, remove, replace, move or reset.
        /// </summary>
        private void ServersCollectionChanged(object sender, EventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// HasAllData is computed first; both values are always recomputed together.
        /// </summary>
        protected void Validate()
        {
            HasAllData = GetHasAllData();
            IsValid = GetIsValid();
        }

        private bool GetHasAllData()
        {
            // The SSL relay port must be filled in even when the chosen transport does not use it.
            if (Servers.Count == 0 || string.IsNullOrEmpty(XmlServicePort) || string.IsNullOrEmpty(SSLRelayPort))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The checks run in order and stop at the first failure. Ports here may be 0 to 65535. The
        /// secret is checked only when XML validation is enabled, and the clash with existing farms
        /// is checked last.
        /// </summary>
        protected virtual bool GetIsValid()
        {
            if (Servers.Count == 0)
            {
                InvalidReason = Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_You_must_specify_at_least_one_server;
                return false;
            }

            // This catches case-variant repeats such as "a" and "A" added after loading.
            if (Servers.Duplicates(StringComparer.OrdinalIgnoreCase).Any())
            {
                InvalidReason = Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_You_must_not_have_one_server_in_the_server_list_more_than_once;
                return false;
            }

            int xmlPort;
            bool isParsedPort = int.TryParse(XmlServicePort, out xmlPort);
            if (!isParsedPort || xmlPort < 0 || xmlPort > 65535)
            {
                InvalidReason = Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_You_must_specify_a_valid_XML_Service_Port;
                return false;
            }

            int sslRelayPort;
            bool isParsedSslRelayPort = int.TryParse(SSLRelayPort, out sslRelayPort);
            if(!isParsedSslRelayPort || sslRelayPort < 0 || sslRelayPort > 65535)
            {
                InvalidReason = Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_You_must_specify_a_valid_SSL_Relay_Port;
                return false;
            }

            if (XMLValidationEnabled)
            {
                // A secret made only of whitespace trims to an empty string and is rejected.
                if (String.IsNullOrEmpty(XMLValidationSecret?.Trim()))
                {
                    InvalidReason = Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_You_must_specify_a_valid_Secret;
                    return false;
                }
            }

            // Intersect keeps the order of the existing farms' servers, so the message names the
            // first clashing server found there, matched case-insensitively.
            string serverAlreadyInUse = existingFarms.Where(IsSamePort)
                .SelectMany(efvm => efvm.Servers)
                .Intersect(Servers, StringComparer.OrdinalIgnoreCase)
                .FirstOrDefault();
            if (serverAlreadyInUse != null)
            {
                InvalidReason = string.Format(Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_Server_already_used_Format, serverAlreadyInUse);
                return false;
            }

            // Cleared only when every check passes, so a stale message never remains next to
            // IsValid being true.
            InvalidReason = null;
            return true;
        }

        public string InvalidReason
        {
            get { return invalidReason; }
            protected set
            {
                if (invalidReason != value)
                {
                    invalidReason = value;
                    InvokePropertyChanged("InvalidReason");
                }
            }
        }

        public bool IsLoadBalanced
        {
            get { return isLoadBalanced; }
            set
            {
                if (isLoadBalanced != value)
                {
                    isLoadBalanced = value;
                    InvokePropertyChanged("IsLoadBalanced");
                }
            }
        }

        public bool XMLValidationEnabled
        {
            get { return xmlValidationEnabled; }
            set
            {
                if (xmlValidationEnabled != value)
                {
                    xmlValidationEnabled = value;
                    InvokePropertyChanged("XMLValidationEnabled");
                    Validate();
                }
            }
        }

        public string XMLValidationSecret
        {
            get { return xmlValidationSecret; }
            set
            {
                if (xmlValidationSecret != value)
                {
                    xmlValidationSecret = value;
                    InvokePropertyChanged("XMLValidationSecret");
                    Validate();
                }
            }
        }


        /// <summary>
        /// Builds the entries in a fixed order (HTTP, HTTPS, SSL relay) whatever the order of
        /// availableTypes. Only the SSL relay entry requires a relay port, and the relay port field
        /// is shown only when that entry is present. The current TransportType is not chosen again
        /// here.
        /// </summary>
        internal void UpdateAvailableTransportTypes(List<XmlServiceTransport> availableTypes)
        {
            List<TransportType> listOfTransportTypes = new List<TransportType>();
            if (availableTypes.Contains(XmlServiceTransport.Http))
            {
                listOfTransportTypes.Add(new TransportType
                {
                    Caption = Resources.ConfigureXmlServiceFarmViewModel_ConfigureXmlServiceFarmViewModel_HTTP,
                    XmlServiceTransport = XmlServiceTransport.Http
                });
            }

            if (availableTypes.Contains(XmlServiceTransport.Https))
            {
                listOfTransportTypes.Add(new TransportType
                {
                    Caption = Resources.ConfigureXmlServiceFarmViewModel_ConfigureXmlServiceFarmViewModel_HTTPS,
                    XmlServiceTransport = XmlServiceTransport.Https
                });
            }

            if (availableTypes.Contains(XmlServiceTransport.SslRelay))
            {
                listOfTransportTypes.Add(new TransportType
                {
                    Caption = Resources.ConfigureXmlServiceFarmViewModel_ConfigureXmlServiceFarmViewModel_SSL_Relay,
                    RequiresSSLRelayPort = true,
                    XmlServiceTransport = XmlServiceTransport.SslRelay
                });
                ShowSSLRelayPortField = true;
            }
            else
            {
                ShowSSLRelayPortField = false;
            }

            TransportList = listOfTransportTypes;
        }

        string IAddEditRemoveListViewModel<string>.SelectedItem
        {
            get { return SelectedServer; }
            set { SelectedServer = value; }
        }

        bool IAddEditRemoveListViewModel<string>.HasSelectedItem
        {
            // A null or empty selection counts as no selection, which the commands can use to
            // decide whether they can run.
            get { return !string.IsNullOrEmpty(SelectedServer);}
        }

        Collection<string> IAddEditRemoveListViewModel<string>.Items
        {
            get { return Servers; }
        }
    }
}
