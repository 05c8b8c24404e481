using com.obrotro.authentication.tokens;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// Provide a structure for the ICA launch caching of sessionSharingKey and MPSService along with
    /// the ICA file address decode info.
    /// </summary>
    public sealed class AddressInfoSSKAndMPSService
    {
        public AddressInfo AddressInfo { get; private set; }
        public core.mpssource.MPSService MPSService { get; private set; }
        public string SessionSharingKey { get; private set; }
        /// <summary>
        /// These stay settable after construction, unlike the first three, so the cached entry can
        /// be filled in step by step.
        /// </summary>
        public string LaunchReference { get; set; }
        public MPSAuthTicket Ticket { get; set; }
        public bool AppProtectionScreenCapture { get; set; }
        public bool AppProtectionKeyLogging { get; set; }

        public AddressInfoSSKAndMPSService(AddressInfo addressInfo, core.mpssource.MPSService mpsService, string sessionSharingKey)
        {
            AddressInfo = addressInfo;
            MPSService = mpsService;
            SessionSharingKey = sessionSharingKey;
        }
    }
}
