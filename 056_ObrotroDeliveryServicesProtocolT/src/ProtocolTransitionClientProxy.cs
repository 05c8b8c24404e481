namespace Obrotro.DeliveryServices.ProtocolTransition.Client
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Obrotro.DeliveryServices.ProtocolTransition.Client.Helpers;
    using Obrotro.DeliveryServices.ProtocolTransition.Contract;

    /// <summary>
    ///     WCF client proxy (allows access to the WCF service)
    /// </summary>
    public class ProtocolTransitionClientProxy : ClientBase<IProtocolTransitionService>, IProtocolTransitionService
    {
        /// <summary>
        ///     Number of attempts at WCF Protocol Transition call per invocation.
        /// </summary>
        private const int WCFRetries = 2;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ProtocolTransitionClientProxy" /> class.
        /// </summary>
        public ProtocolTransitionClientProxy()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ProtocolTransitionClientProxy" /> class.
        /// </summary>
        /// <param name="binding">WCF client binding</param>
        /// <param name="endpointAddress">WCF endpoint address</param>
        public ProtocolTransitionClientProxy(Binding binding, EndpointAddress endpointAddress) : base(binding, endpointAddress)
        {
        }

        /// <summary>
        ///     Performs protocol transition (active to logon) based on the supplied user principal name (UPN)
        /// </summary>
        /// <param name="upn">User principal name (UPN)</param>
        /// <param name="callerProcessId">Process identifier of the calling process (see remarks) needed to duplicate the handle properly</param>
        /// <returns> user handle </returns>
        /// <remarks> User handle  returned on the client is a COPY of the original handle duplicated on the Protocol Transition server before being transferred over the wire </remarks>
        public IntPtr DoTransitionFromUPN(string upn, uint callerProcessId)
        {
            // The lambda captures upn and callerProcessId, so each attempt resends the same
            // values.
            return PTServiceChannelWithRetries(() => Channel.DoTransitionFromUPN(upn, callerProcessId));
        }
        
        /// <summary>
        ///     Performs protocol transition (active to logon) based on the supplied X.509 certificate
        /// </summary>
        /// <param name="certificate">User X.509 certificate</param>
        /// <param name="callerProcessId">Process identifier of the calling process (see remarks) needed to duplicate the handle properly</param>
        /// <returns> user handle </returns>
        /// <remarks> User handle  returned on the client is a COPY of the original handle duplicated on the Protocol Transition server before being transferred over the wire </remarks>
        public IntPtr DoTransitionFromCertificate(byte[] certificate, uint callerProcessId)
        {
            return PTServiceChannelWithRetries(() => Channel.DoTransitionFromCertificate(certificate, callerProcessId));
        }
        
        /// <summary>
        ///     PT service call (channel) with retries: retries in case of the WCF communication problems
        /// </summary>
        /// <param name="channelFunc">PT service call (channel)</param>
        /// <returns>user handle, or a zero handle if all attempts failed</returns>
        private static IntPtr PTServiceChannelWithRetries(Func<IntPtr> channelFunc)
        {
            // WCFRetries counts total attempts, not extra ones: with 2, the call is sent once and
            // retried at most once.
            for (int wcfCallRetry = 0; wcfCallRetry < WCFRetries; ++wcfCallRetry)
            {
                try
                {
                    // Returns on the first attempt that does not throw; later attempts never run.
                    return channelFunc.Invoke();
                }
                catch (CommunicationException commException)
                {
                    ProtocolTransitionClientTracer.Tracer.WriteError("ProtocolTransitionClientProxy.PTServiceChannelWithRetries ({0}) The following WCF fault occurred: {1}", 
                            channelFunc.Method.Name, commException);
                }
            }

            // Reached only when every attempt threw a CommunicationException. The faults are
            // traced but not rethrown, so a zero handle is the only failure signal and callers
            // must test for it.
            return IntPtr.Zero;
        }
    }
}
