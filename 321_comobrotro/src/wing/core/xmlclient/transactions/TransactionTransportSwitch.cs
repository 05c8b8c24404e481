/*
 * Chooses the TransactionTransport that transactions send through, using process-wide static state
 * shared by every caller. getTransactionTransport first returns a transport installed through
 * setTransactionTransport, then asks a factory installed through setTransactionTransportFactory,
 * and only then builds a default. The default depends on the useDotNetHttp flag, a
 * socket-permission probe run once in the static constructor, and an app-settings override. The
 * setters must run before the transactions that should see them, since each lookup reads the
 * current fields.
 */
using System.Configuration;
using System.Net;
using System.Security;
using System.Security.Permissions;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using static Obrotro.DeliveryServices.WingImpl.Adaptors.WingTraceHelper;

namespace com.obrotro.wing.core.xmlclient.transactions
{
    public static class TransactionTransportSwitch
    {
        private static TransactionTransport trTransport;
        private static ITransactionTransportFactory transactionTransportFactory;

        /// <summary>
        /// Starts true and is cleared only by the static constructor, which C# allows for a static
        /// readonly field; the probe result then holds for the life of the process.
        /// </summary>
        private static readonly bool hasSocketPermission = true;
        /// <summary>
        /// Only the key's presence is tested, so any value, including "false" or an empty string,
        /// turns the override on.
        /// </summary>
        private static readonly bool overrideSocketPermissionDetection = ConfigurationManager.AppSettings["OVERRIDE_SOCKET_PERMISSION_DETECTION"] != null;

        static TransactionTransportSwitch()
        {
            try
            {
                // Demand throws SecurityException when the caller lacks unrestricted socket
                // permission, which is the only case that clears the flag.
                new SocketPermission(PermissionState.Unrestricted).Demand();
            }
            catch (SecurityException)
            {
                hasSocketPermission = false;
            }
        }

        public static void setTransactionTransport(TransactionTransport transactonTransport)
        {
            trTransport = transactonTransport;
        }
        public static void setTransactionTransportFactory(ITransactionTransportFactory factory)
        {
            transactionTransportFactory = factory;
        }

        public static TransactionTransport getTransactionTransport(bool useDotNetHttp,
            string serviceUrl)
        {
            // An installed transport takes priority over the factory and ignores both arguments;
            // the same instance is returned on every call.
            if (trTransport != null)
            {
                NetworkTracer.WriteVerbose("[TransactionTransportSwitch::getTransactionTransport] Using custom transport");
                return trTransport;
            }

            if (transactionTransportFactory != null)
            {
                NetworkTracer.WriteVerbose("[TransactionTransportSwitch::getTransactionTransport] Using custom transport factory");
                return transactionTransportFactory.GetTransactionTransport(useDotNetHttp, serviceUrl);
            }

            // fall back to default transaction transport
            return getDefaultTransactionTransport(useDotNetHttp);
        }

        public static TransactionTransport getDefaultTransactionTransport(bool useDotNetHttp)
        {
            if (useDotNetHttp)
            {
                NetworkTracer.WriteInformation("[TransactionTransportSwitch::getTransactionTransport] using DotNetTransactionTransport(true)");
                return new DotNetTransactionTransport(true);
            }

            // Example: useDotNetHttp false, the probe failed and the setting is absent gives
            // DotNetTransactionTransport(false); adding the setting gives CtxTransactionTransport
            // instead.
            if (!hasSocketPermission && !overrideSocketPermissionDetection)
            {
                NetworkTracer.WriteInformation("[TransactionTransportSwitch::getTransactionTransport] using DotNetTransactionTransport(false)");
                return new DotNetTransactionTransport(false);
            }

            NetworkTracer.WriteInformation("[TransactionTransportSwitch::getTransactionTransport] using CtxTransactionTransport");
            return new CtxTransactionTransport();
        }
    }
}
