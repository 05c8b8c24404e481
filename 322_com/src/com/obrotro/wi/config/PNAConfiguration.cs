/*
 * Holds the PNAgent server-side settings, with defaults set at construction: fresh
 * sub-configuration objects and the DIRECT_ONLY password change method.
 */
using com.obrotro.wi.types;

namespace com.obrotro.wi.config
{
    /**
     * The server-side configuration for PNAgent operations.
     */
	public class PNAConfiguration : Configuration
	{
        public PNAConfiguration()
        {
            AppAccessMethodConfiguration = new AppAccessMethodConfiguration();
            ChangePasswordMethod = PNAChangePasswordMethod.DIRECT_ONLY;

            ClearTypeRemotingConfiguration = new ClearTypeRemotingConfiguration();
        }

        /// <summary>
        /// The private setter is only used by the constructor, so callers change this object in
        /// place and it is never null.
        /// </summary>
        public AppAccessMethodConfiguration AppAccessMethodConfiguration
        {
            get;
            private set;
        }

        public PNAChangePasswordMethod ChangePasswordMethod
        {
            get;
            set;
        }

        public ClearTypeRemotingConfiguration ClearTypeRemotingConfiguration
        {
            get;
            private set;
        }
 	}
}
