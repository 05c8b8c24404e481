using System.Collections.Generic;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.transactions.nfuse;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.util.leasing;


namespace com.obrotro.wing.core.xmlclient.util
{
    public static class CapabilitiesDiscoverer
    {
        public static List<MPSServiceCapabilityType> discoverCapabilities(
            MPSService mpsService, IOConfig ioConfig, AccessToken accessToken = null, LeasingStatusTracker<MPSService> leasingTracker = null)
        {
            return mpsService.GetCapabilities(() => GetCapabilities(mpsService, ioConfig, accessToken, leasingTracker));
        }

        private static List<MPSServiceCapabilityType> GetCapabilities(
            MPSService mpsService, IOConfig ioConfig, AccessToken accessToken, LeasingStatusTracker<MPSService> leasingTracker)
        {
            try
            {
                var transaction = new CapabilitiesTransaction(ioConfig, mpsService, accessToken);
                transaction.Transact();
                transaction.UpdateLeasingStatus(leasingTracker, mpsService);
                return transaction.Capabilities;
            }
            catch (WireException e)
            {
                WingTraceHelper.NetworkTracer.WriteError("getCapabilities - WireException: {0}", e.Message);
                if (e.isEqual("HttpErrorPacket405") ||
                    e.isEqual("CharlotteErrorBadRequest")) // charlotte doesn't support capabilities
                {
                    // A 405 (not allowed) error means we're talking to some server with
                    // the existing path (not the path "MetaFrame" in this case).
                    // We'll return an empty set and hope the subsequent handling 
                    // in MPSServiceProvider.handleHttpStatusCode works the way 
                    // it should.
                    //
                    // A CharlotteErrorBadRequesterror means we're probably talking to
                    // Charlotte, and it is known that Charlotte doesn't support the 
                    // capabilities transaction yet.  The same handler 
                    // (MPSServiceProvider.handleHttpStatusCode) will handle the
                    // empty capability set correctly to indicate that Charlotte is up.
                    return new List<MPSServiceCapabilityType>();
                }
                throw;
            }
        }
    }
}
