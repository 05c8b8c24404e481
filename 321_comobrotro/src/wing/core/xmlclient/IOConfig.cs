/*
 * Holds the network timeouts, request limit, certificate revocation policy and environment adaptor
 * used for XML client I/O, along with a SocketFactory built from the same timeouts and pooling
 * settings. The socket factory also serves as the liveness flag. Every property getter checks that
 * it is non-null and throws InvalidOperationException once dispose has released it and cleared the
 * field. Only the first dispose call touches the factory; later calls do nothing.
 * EncryptedVdaLogonData is a plain property bag with no behaviour of its own.
 */
using static com.obrotro.sslsdk.dotnet.ConnectionModel;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core.xmlclient.socketpool;
using System;
using com.obrotro.xml.rt;

namespace com.obrotro.wing.core.xmlclient
{
    public class EncryptedVdaLogonData
    {
        public Obrotro.DeliveryServices.Authentication.VdaLogonDataProvider.Interfaces.AccountInfo AccountInfo { get; set; }
        public string EncryptedData { get; set; }
        public string EncryptedDataEncoding { get; set; }
        public string Ticket { get; set; }
        public string TicketHash { get; set; }
        public string LogonDataType { get; set; }
    }

    public class IOConfig
    {
        private SocketFactory socketFactory;

        private readonly int networkTimeoutMillis;
        private readonly int networkConnectionTimeoutMillis;
        private readonly int requestLimitCount;
        private readonly RevocationPolicyTypes certRevocationPolicy;
        private readonly StaticEnvironmentAdaptor env;

        /// <summary>
        /// Takes explicit values. No policy parameter exists here, so the revocation policy falls
        /// back to the enum's default value. Both timeouts are in milliseconds and are used for the
        /// stored fields and the socket settings alike.
        /// </summary>
        public IOConfig(int networkTimeoutMillis, int networkConnectionTimeoutMillis,
            int requestLimitCount, bool socketPooling, int numPooledSockets, StaticEnvironmentAdaptor env)
        {
            this.env = env;
            this.requestLimitCount = requestLimitCount;
            this.networkTimeoutMillis = networkTimeoutMillis;
            this.networkConnectionTimeoutMillis = networkConnectionTimeoutMillis;
            this.certRevocationPolicy = default(RevocationPolicyTypes);
            SocketIoConfig socketIoConfig = new SocketIoConfig(socketPooling, numPooledSockets,
                networkTimeoutMillis, networkConnectionTimeoutMillis);
            socketFactory = new SocketFactory(socketIoConfig);
        }

        /// <summary>
        /// Reads every setting from globalConfig, which must not be null; env is stored as given,
        /// without a null check.
        /// </summary>
        public IOConfig(GlobalConfiguration globalConfig, StaticEnvironmentAdaptor env)
        {
            if (globalConfig == null)
            {
                throw new ArgumentNullException("globalConfig");
            }
            this.env = env;
            this.requestLimitCount = globalConfig.RequestLimitCount;
            this.networkTimeoutMillis = globalConfig.NetworkTimeoutMillis;
            this.networkConnectionTimeoutMillis = globalConfig.NetworkConnectTimeoutMillis;
            this.certRevocationPolicy = globalConfig.CertRevocationPolicy;
            SocketIoConfig socketIoConfig = new SocketIoConfig(globalConfig.SocketPooling, globalConfig.NumberOfPooledSockets,
                networkTimeoutMillis, networkConnectionTimeoutMillis);
            socketFactory = new SocketFactory(socketIoConfig);
        }

        public int RequestLimitCount
        {
            get
            {
                checkIsAlive();
                return requestLimitCount;
            }
        }

        public int NetworkConnectionTimeoutMillis
        {
            get
            {
                checkIsAlive();
                return networkConnectionTimeoutMillis;
            }
        }

        public int NetworkTimeoutMillis
        {
            get
            {
                checkIsAlive();
                return networkTimeoutMillis;
            }
        }

        public RevocationPolicyTypes CertRevocationPolicy
        {
            get
            {
                checkIsAlive();
                return certRevocationPolicy;
            }
        }

        public SocketFactory SocketFactory
        {
            get
            {
                checkIsAlive();
                return socketFactory;
            }
        }

        public StaticEnvironmentAdaptor StaticEnvironmentAdaptor
        {
            get
            {
                checkIsAlive();
                return env;
            }
        }

        /// <summary>
        /// Nulling the field after disposing makes repeat calls no-ops and switches the object into
        /// the disposed state that checkIsAlive rejects.
        /// </summary>
        public void dispose()
        {
            if (socketFactory != null)
            {
                socketFactory.dispose();
                socketFactory = null;
            }
        }

        private bool isAlive()
        {
            return socketFactory != null;
        }

        private void checkIsAlive()
        {
            if (!isAlive())
            {
                throw new InvalidOperationException("IOConfig used after disposal");
            }
        }

        /// <summary>
        /// This is an ordinary protected method, not a C# finalizer, so it runs only when something
        /// calls it; it then behaves exactly like dispose.
        /// </summary>
        protected void finalize()
        {
            dispose();
        }
    }

}
