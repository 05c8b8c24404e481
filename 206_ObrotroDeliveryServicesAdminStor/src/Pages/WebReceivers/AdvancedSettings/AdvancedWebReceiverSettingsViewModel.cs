/*
 * Bridges a web receiver's stored configuration and the AdvancedWebReceiverSettings object that is
 * edited in the property grid. OnSetWebReceiverModel reads the server and client settings from
 * WebReceiverModel into a new AdvancedSettings instance. On the way in it converts ints to uints,
 * the icon size number to the IconSize enum, and the resource-details string to the
 * ResourceDetails enum. SaveChanges reloads the receiver object from the site's IIS details,
 * copies every AdvancedSettings property back with the reverse conversions, and persists it.
 * AdvancedSettings must therefore have been built before any save.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AdvancedSettings
{
    /// <summary>
    /// AdvancedWebReceiverSettingsViewModel
    /// </summary>
    public class AdvancedWebReceiverSettingsViewModel : WebReceiverPageViewModelBase
    {
        public AdvancedWebReceiverSettingsViewModel()
        {
            // TimeSpan(days, hours, minutes, seconds), so the default is one minute; it is fixed
            // here because the setter is private.
            this.DefaultStrictTransportSecurityPolicyDuration = new TimeSpan(0, 0, 1, 0); 
        }

        #region Public Properties & Fields
        
        public AdvancedWebReceiverSettings AdvancedSettings
        {
            get;
            set;
        }

        public TimeSpan DefaultStrictTransportSecurityPolicyDuration
        {
            get;
            private set;
        }
       
        #endregion

        #region Wizard Page Methods

        public override void OnShow()
        {
            Logger.TraceInfo("AdvancedStoreSettingsViewModel.OnShow");
        }

        public override string DisplayName
        {
            get { return Resources.AdvancedSettings_PageName; }
        }

        public override string TitleText
        {
            get { return Resources.AdvancedSettings_TitleText; }
        }

        public override string DescriptionText
        {
            get { return Resources.AdvancedSettings_PageDescription; }
        }

        public override void UpdateIsValidFlags()
        {
            // Every value here is accepted by its type or editor, so the page always reports
            // itself as valid.
            this.IsValid = true;
        }

        public override void SaveChanges()
        {
            this.SaveChanges(this.WebReceiverSiteSummary);
        }

        public void SaveChanges(WebReceiverSiteSummary siteSummary)
        {
            // Works on a freshly loaded receiver object rather than on WebReceiverModel, so only
            // the fields set in UpdateSettings are changed before the save.
            WebReceiverService receiverService = WebReceiversBL.GetWebReceiverObject(siteSummary.IISSiteDetails);

            //Update the settings
            this.UpdateSettings(receiverService);

            //Save the changes
            WebReceiversBL.SaveWebReceiverObject(receiverService);
        }

        private void UpdateSettings(WebReceiverService model)
        {
            ServerSettings serverSettings = model.WebReceiver.ServerSettings;
            ClientSettings clientSettings = model.WebReceiver.ClientSettings;

            serverSettings.Communication.Loopback = this.AdvancedSettings.Loopback;
            // The uint values from the grid are cast back to the int fields of the model, which
            // reverses the casts made on load.
            serverSettings.Communication.LoopbackPortUsingHttp = (int)this.AdvancedSettings.LoopbackPortUsingHttp;
            serverSettings.Communication.Proxy.Enabled = this.AdvancedSettings.EnableFiddlerTracing;

            serverSettings.ResourcesService.IcaFileCacheExpiry = (int)this.AdvancedSettings.IcaFileCacheExpiry;
            // Turns the enum name back into a number, for example IconSize._48 gives "_48", then
            // "48", then 48.
            serverSettings.ResourcesService.IconSize = int.Parse(this.AdvancedSettings.IconSize.ToString().Substring(1));  // Drops the "_" from the "_16" enum

            serverSettings.ApplicationShortcuts.PromptForUntrustedShortcuts = this.AdvancedSettings.PromptForUntrustedShortcuts;

            serverSettings.StrictTransportSecurity.Enabled = this.AdvancedSettings.StrictTransportSecurityEnabled;
            serverSettings.StrictTransportSecurity.PolicyDuration = this.AdvancedSettings.StrictTransportSecurityPolicyDuration;

            // Stored in lower case, so Full is saved as "full" and Default as "default"; on load
            // only "full" is recognised, so the value round-trips.
            clientSettings.StoreProxy.ResourcesProxy.ResourceDetails = this.AdvancedSettings.ResourceDetails.ToString().ToLower();
            clientSettings.PluginAssistant.ProtocolHandler.Enabled = this.AdvancedSettings.ProtocolHandlerEnabled;
            clientSettings.PluginAssistant.ProtocolHandler.SkipDoubleHopCheckWhenDisabled = this.AdvancedSettings.ProtocolHandlerSkipDoubleHopCheckWhenDisabled;
            clientSettings.UserInterface.EnableAppsFolderView = this.AdvancedSettings.EnableAppsFolderView;
            clientSettings.PluginAssistant.ShowAfterLogin = this.AdvancedSettings.ShowPluginAssistantAfterLogin;
            
        }

        protected override void OnSetWebReceiverModel()
        {
            ServerSettings serverSettings = WebReceiverModel.WebReceiver.ServerSettings;
            ClientSettings clientSettings = WebReceiverModel.WebReceiver.ClientSettings;

            // Any stored value other than "full", including null, is read as Default (summary details).
            ResourceDetails resourceDetails = ResourceDetails.Full.ToString().Equals(clientSettings.StoreProxy.ResourcesProxy.ResourceDetails, StringComparison.OrdinalIgnoreCase) ? ResourceDetails.Full : ResourceDetails.Default;

            // A stored size with no matching IconSize member is replaced by 128, for example a
            // stored 20 loads as 128 and is saved as 128 unless it is edited.
            IconSize iconsize = (IconSize)(Enum.IsDefined(typeof(IconSize), serverSettings.ResourcesService.IconSize)
                    ? serverSettings.ResourcesService.IconSize
                    : 128);

            AdvancedSettings = new AdvancedWebReceiverSettings
            {
                Loopback = serverSettings.Communication.Loopback,
                LoopbackPortUsingHttp = (uint)serverSettings.Communication.LoopbackPortUsingHttp,
                EnableFiddlerTracing = serverSettings.Communication.Proxy.Enabled,

                IcaFileCacheExpiry = (uint)serverSettings.ResourcesService.IcaFileCacheExpiry,
                IconSize = iconsize,

                PromptForUntrustedShortcuts = serverSettings.ApplicationShortcuts.PromptForUntrustedShortcuts,

                StrictTransportSecurityEnabled = serverSettings.StrictTransportSecurity.Enabled,
                StrictTransportSecurityPolicyDuration = serverSettings.StrictTransportSecurity.PolicyDuration,

                ResourceDetails = resourceDetails,
                ProtocolHandlerEnabled = clientSettings.PluginAssistant.ProtocolHandler.Enabled,
                ProtocolHandlerSkipDoubleHopCheckWhenDisabled = clientSettings.PluginAssistant.ProtocolHandler.SkipDoubleHopCheckWhenDisabled,
                EnableAppsFolderView = clientSettings.UserInterface.EnableAppsFolderView,
                ShowPluginAssistantAfterLogin = clientSettings.PluginAssistant.ShowAfterLogin
            };
        }

        #endregion
    }
}
