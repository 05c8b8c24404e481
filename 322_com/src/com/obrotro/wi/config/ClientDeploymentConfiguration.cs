/*
 * Collects the settings for delivering clients. These cover legacy client support, the client
 * wizard and detection flags, the install caption state, Java package customisation, the fallback
 * download URL, the Java fallback mode and upgrade-at-login. Enabled clients form an ordered,
 * duplicate-free list, and its first entry serves as the default client. Each other setting is a
 * plain get/set pair that starts at the value given in its field initializer.
 */
using System.Collections.Generic;
using com.obrotro.wi.types;

namespace com.obrotro.wi.config
{
    public class ClientDeploymentConfiguration
	{
		/**Default value for client detection.  For backwards compatibility, we use a default of false. */
		private bool legacyClientSupportEnabled;

        /// <summary>
        /// Defaults to true, unlike most of the other flags here.
        /// </summary>
        private bool enableClientWizardAuto = true;
        private bool enableClientDetectionForAG = true;

		private InstallCaptionState showInstallCaption = InstallCaptionState.AUTO;
        private bool allowCustomizeJavaPackages = false;

		/// <summary>
		/// Starts at a fixed download URL; the setter accepts any value, including null.
		/// </summary>
		private string clientDefaultUrl = "http://www.vendor.example/download";

		/// <summary>
		/// The order of addition matters, because getDefaultClient picks index 0.
		/// </summary>
		private readonly List<MPSClientType> enabledClients = new List<MPSClientType>();

		private JavaFallbackMode javaFallbackMode = JavaFallbackMode.NONE;

		private bool upgradeClientsAtLogin = false;

        public bool getLegacyClientSupportEnabled() {
			return legacyClientSupportEnabled;
		}

		public void setLegacyClientSupportEnabled(bool supportEnabled) {
			legacyClientSupportEnabled = supportEnabled;
		}

        public bool getEnableClientWizardAuto() {
            return enableClientWizardAuto;
        }

        public void setEnableClientWizardAuto(bool enable) {
            enableClientWizardAuto = enable;
        }

        public bool getClientDetectionForAGEnabled()
        {
            return enableClientDetectionForAG;
        }

        public void setClientDetectionForAGEnabled(bool value) {
            enableClientDetectionForAG = value;
        }

        public bool getAllowCustomizeJavaPackages() {
            return allowCustomizeJavaPackages;
        }

        public void setAllowCustomizeJavaPackages(bool value) {
            allowCustomizeJavaPackages = value;
        }

        public InstallCaptionState getShowInstallCaption() {
			return showInstallCaption;
		}

		public void setShowInstallCaption(InstallCaptionState d) {
			showInstallCaption = d;
		}

		/// <summary>
		/// Returns null while no client has been enabled. For example, after adding JAVA and then
		/// LOCAL_ICA it returns JAVA.
		/// </summary>
		public MPSClientType getDefaultClient() {
			MPSClientType result = null;
			if (enabledClients.Count > 0)
			{
				result = enabledClients[0];
			}
			return result;
		}

		public string getClientDefaultUrl() {
			return clientDefaultUrl;
		}

		public void setClientDefaultUrl(string value) {
			clientDefaultUrl = value;
		}

		/// <summary>
		/// Returns the live list; adding through it skips the null and duplicate checks in
		/// addEnabledClient.
		/// </summary>
		public List<MPSClientType> getEnabledClients() {
			return enabledClients;
		}

		public bool isEnabledClient(MPSClientType clientType) {
			if (clientType == null) {
				// A null client raises ArgumentException rather than ArgumentNullException.
				throw new System.ArgumentException("Cannot have null client");
			} 
			else {
				// MPSClientType does not override Equals, so Contains matches by reference. Its
				// private constructor limits the values to its three static instances.
				return enabledClients.Contains(clientType);
			}
		}

		public void addEnabledClient(MPSClientType clientType) {
			if (clientType == null) {
				throw new System.ArgumentException("Cannot have null client");
			}
			else if (!isEnabledClient(clientType)) {
				enabledClients.Add(clientType);
			}
		}

		public JavaFallbackMode getJavaFallbackMode() 
		{
			return javaFallbackMode;
		}

		public void setJavaFallbackMode(JavaFallbackMode value) 
		{
			javaFallbackMode = value;
		}

		public bool isUpgradeClientsAtLogin() 
		{
			return upgradeClientsAtLogin;
		}

		public void setUpgradeClientsAtLogin(bool value) 
		{
			upgradeClientsAtLogin = value;
		}
    }
}
