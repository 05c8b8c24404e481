/*
 * Base class for admin-protocol transactions. Both constructors forward connection details to
 * ParsedTransaction and pin the request path to ADMIN_PROTOCOL_PATH, so subclasses supply only
 * their own request and response handling. getProtocolMarshaller supplies the admin-protocol
 * marshaller.
 */
using com.obrotro.wing.config;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.xml.rt;

namespace com.obrotro.wing.core.xmlclient.transactions.admin
{
    public abstract class AdminProtocolTransaction : ParsedTransaction
    {
        public static readonly string ADMIN_PROTOCOL_PATH = "/scripts/ctxadmin/ctxadmin.dll";

        /// <summary>
        /// Fills every base argument from connConfig; the connection host is also passed as the
        /// proxy host, paired with SSLRelayPort as its port.
        /// </summary>
        protected AdminProtocolTransaction(
            IOConfig ioConfig,
            MPSConnectionConfig connConfig)
            :base(
                ioConfig,
                connConfig.Transport.ToString(),
                connConfig.Address.Host,
                connConfig.Address.Port,
                ADMIN_PROTOCOL_PATH,
                connConfig.Address.Host,
                connConfig.SSLRelayPort,
                connConfig.ScopeGuid,
                connConfig.ServiceUrl,
                connConfig.XMLValidationEnabled,
                connConfig.XMLValidationSecret
            )
        {
        }

        /// <summary>
        /// Takes each connection value separately, for callers that have no MPSConnectionConfig;
        /// only the path is fixed here.
        /// </summary>
        protected AdminProtocolTransaction(
            IOConfig ioConfig,
            string transport,
            string obrotroServer,
            int obrotroServerTcpPort,
            string proxyServer,
            int proxyServerTcpPort,
            string farmScopeGuid,
            string serviceUrl,
            bool xmlValidationEnabled,
            string xmlValidationSecret)
            : base(
                ioConfig,
                transport,
                obrotroServer,
                obrotroServerTcpPort,
                ADMIN_PROTOCOL_PATH,
                proxyServer,
                proxyServerTcpPort,
                farmScopeGuid,
                serviceUrl,
                xmlValidationEnabled,
                xmlValidationSecret)
        {
        }

        /// <summary>
        /// Builds a new marshaller on each call with the fixed arguments 5 and 8.
        /// </summary>
        protected override XmlMarshall getProtocolMarshaller()
        {
            return new AdminProtocol.AdminProtocolMarshaller(
                5,
                8);
        }
    }
}
