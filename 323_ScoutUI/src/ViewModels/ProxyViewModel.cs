/*
 * Edits the proxy setting. The constructor reads the current proxy type, address and port through
 * ProxyUtil, and DoneCommand writes them back and then invokes OnDone. Errors while loading or
 * saving are recorded in the upload journal instead of being thrown, so the dialog still opens and
 * still finishes.
 */
using System;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils;
using ScoutUtil.Utils.TelemetryService;

namespace ScoutUI.ViewModels
{
    class ProxyViewModel : BaseViewModel
    {
        private string _proxyAddress;

        public string ProxyAddress
        {
            get { return _proxyAddress; }
            set
            {
                _proxyAddress = value;
                OnPropertyChanged("ProxyAddress");
            }
        }

        private string _proxyPort;

        public string ProxyPort
        {
            get { return _proxyPort; }
            set
            {
                _proxyPort = value;
                OnPropertyChanged("ProxyPort");
            }
        }

        private ProxyType _currentProxy;

        public ProxyType CurrentProxy
        {
            get { return _currentProxy; }
            set
            {
                _currentProxy = value;
                OnPropertyChanged("CurrentProxy");
            }
        }


        public DelegateCommand DoneCommand { get; private set; }
        /// <summary>
        /// Set by the owner; setProxy invokes it after every save attempt, failed ones included, so
        /// it has to be assigned before DoneCommand runs.
        /// </summary>
        public Action OnDone;

        public ProxyViewModel()
        {
            // Initialize DoneCommand
            DoneCommand = new DelegateCommand();
            DoneCommand.ExecuteAction = setProxy;

            // Load proxy from current settings
            try
            {
                // Loading into the backing fields by reference raises no change notifications, so
                // the three assignments below set the values again through the properties to
                // notify bindings.
                ProxyUtil.LoadProxySetting(ref _currentProxy, ref _proxyAddress, ref _proxyPort);
                this.CurrentProxy = _currentProxy;
                this.ProxyAddress = _proxyAddress;
                this.ProxyPort = _proxyPort;
            }
            catch (Exception ex)
            {
                UploadContext.journal.AddMessage(this.GetType().Name, "Error loading Telemetry config: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Saves the current field values and then hands control back through OnDone.
        /// </summary>
        public void setProxy(object commandParam)
        {
            try
            {
                // Set Proxy
                ProxyUtil.SetProxySetting(_currentProxy, ProxyAddress, ProxyPort);
            }
            catch (Exception ex)
            {
                UploadContext.journal.AddMessage(this.GetType().Name, "Error setting Telemetry config: {0}", ex.Message);
            }

            // Reached whether or not SetProxySetting threw, because the catch above only logs.
            OnDone();
        }
    }
}
