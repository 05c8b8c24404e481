/*
 * Base class for RADE transactions. Both constructors forward connection details to
 * ParsedTransaction and pin the request path to RadeProtocolPath, "/scripts/radexml.dll".
 * getProtocolMarshaller builds the RADE marshaller from the RadeDtd version, so subclasses such as
 * GenericRadeTransaction add only request and response handling.
 */
using com.obrotro.wing.core.mpssource;
using com.obrotro.xml.rt;

namespace com.obrotro.wing.core.xmlclient.transactions.rade
{
    public abstract class RadeProtocolTransaction : ParsedTransaction
    {
        public static readonly string RadeProtocolPath = "/scripts/radexml.dll";

        /// <summary>
        /// Takes every value from the service's ConnectionConfig; the server host is also passed as
        /// the proxy host, paired with SSLRelayPort.
        /// </summary>
        protected RadeProtocolTransaction(
            IOConfig ioConfig,
            MPSService mpsService
            )
            : base(ioConfig,
                   mpsService.ConnectionConfig.Transport.ToString(),
                   mpsService.ConnectionConfig.Address.Host,
                   mpsService.ConnectionConfig.Address.Port,
                   RadeProtocolPath,
                   mpsService.ConnectionConfig.Address.Host,
                   mpsService.ConnectionConfig.SSLRelayPort,
                   mpsService.ConnectionConfig.ScopeGuid,
                   mpsService.ConnectionConfig.ServiceUrl,
                   mpsService.ConnectionConfig.XMLValidationEnabled,
                   mpsService.ConnectionConfig.XMLValidationSecret)
        {
        }

        /// <summary>
        /// Takes each connection value separately, for callers without an MPSService.
        /// </summary>
        protected RadeProtocolTransaction(
            IOConfig ioConfig,
            string transport,
            string obrotroServer,
            int obrotroServerTcpPort,
            string proxyServer,
            int proxyServerTcpPort,
            string scopeGuid,
            string serviceUrl,
            bool xmlValidationEnabled,
            string xmlValidationSecret)
            : base(
                ioConfig,
                transport,
                obrotroServer,
                obrotroServerTcpPort,
                RadeProtocolPath,
                proxyServer,
                proxyServerTcpPort,
                scopeGuid,
                serviceUrl,
                xmlValidationEnabled,
                xmlValidationSecret)
        {
        }

        /// <summary>
        /// Builds a new marshaller on each call with version 1.0 from RadeDtd.
        /// </summary>
        protected override XmlMarshall getProtocolMarshaller()
        {
            return new RadeProtocol.RadeProtocolMarshaller(RadeDtd.currentRadeVersionMajor,
                                                           RadeDtd.currentRadeVersionMinor);
        }
    }
}
