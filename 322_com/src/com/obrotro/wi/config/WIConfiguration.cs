/*
 * Holds the WI server-side settings with defaults set at construction: customizing settings and
 * display in frames allowed, SHA1 for ICA file signing, and fresh sub-configuration objects, while
 * the two timeout setters enforce their ranges.
 */
using System;

using com.obrotro.wi.types;

namespace com.obrotro.wi.config
{
    /**
     * The server-side configuration for WI operations.
     */
	public class WIConfiguration : Configuration
	{
		/// <summary>
		/// Inclusive upper limit for WebSessionTimeout; the setter accepts 1 through this value.
		/// </summary>
		private const int MAX_WEB_SESSION_TIMEOUT = 524160;

		public int MultiLaunchTimeout
		{
			// Rejects only negative values, so 0 is stored; when it throws, the previous value
			// stays in place.
			set
			{
				if (value < 0)
				{
                    throw new ArgumentException("Multi launch timeout must be a positive value");
				}
				multiLaunchTimeout = value;
			}
			get
			{
				return multiLaunchTimeout;
			}
		}

		public int WebSessionTimeout
		{
			set
			{
				// Example: 0 and 524161 throw ArgumentException, while 1 and 524160 are stored.
				if (value <= 0 || value > MAX_WEB_SESSION_TIMEOUT)
				{
                    throw new ArgumentException("Web session timeout was outside of allowed range");
				}
				webSessionTimeout = value;
			}
			get
			{
				return webSessionTimeout;
			}
		}

		/// <summary>
		/// Defaults that apply when the setters are never called; they skip the setter checks but
		/// lie inside both ranges.
		/// </summary>
		private int multiLaunchTimeout = 2;
		private int webSessionTimeout = 20;

	    /// <summary>
	    /// Boolean properties not set here, such as KioskMode and IcaFileSigningEnabled, start
	    /// false, and IcaFileSigningThumbPrint starts null.
	    /// </summary>
	    public WIConfiguration()
	    {
			AllowCustomizeSettings = true;
			AllowDisplayInFrames = true;

			DesktopApplianceConfiguration = new DACConfiguration();
		    ClientDeploymentConfiguration = new ClientDeploymentConfiguration();
		    AccountSelfServiceConfiguration = new AccountSelfServiceConfiguration();
            IcaFileSigningHashAlgorithm = IcaFileSigningHashAlgorithm.SHA1;
            ClearTypeRemotingConfiguration = new ClearTypeRemotingConfiguration();
            AppAccessMethodConfiguration = new AppAccessMethodConfiguration();
	    }

		/// <summary>
		/// The sub-configurations have private setters, so each keeps the instance made in the
		/// constructor and callers edit it in place.
		/// </summary>
		public DACConfiguration DesktopApplianceConfiguration
		{
			get;
            private set;
		}

	    public ClientDeploymentConfiguration ClientDeploymentConfiguration
	    {
	        get;
	        private set;
	    }

        public AccountSelfServiceConfiguration AccountSelfServiceConfiguration
        {
            get;
            private set;
        }

        public bool AllowCustomizeSettings
        {
            get;
            set;
        }

        public bool AllowDisplayInFrames
        {
            get;
            set;
        }

	    public bool KioskMode
        {
            get;
            set;
        }

        public bool EnablePassthroughURLs
        {
            get;
            set;
        }

        public AppAccessMethodConfiguration AppAccessMethodConfiguration
        {
            get;
            private set;
        }

        public ClearTypeRemotingConfiguration ClearTypeRemotingConfiguration
        {
            get;
            private set;
        }

        public bool AutoLaunchDesktop
        {
            get;
            set;
        }

        public bool IcaFileSigningEnabled
        {
            get;
            set;
        }

        public string IcaFileSigningThumbPrint
        {
            get;
            set;
        }

        public IcaFileSigningHashAlgorithm IcaFileSigningHashAlgorithm
        {
            get;
            set;
        }
	}
}
