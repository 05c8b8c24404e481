/*
 * Creates one named tracer for the credential wallet from the shared prefix during static
 * initialisation, so all wallet diagnostics write to the same instance.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Diagnostics
{
    public static class TraceHelper
    {
        internal static readonly string CredentialWalletTracerName = TracerManager.OBROTRO_PREFIX + "CredentialWallet";
        private static readonly Tracer WalletTracer = TracerManager.GetTracer(CredentialWalletTracerName);
        public static Tracer Tracer { get { return WalletTracer; } }
    }
}
