using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.CredentialWallet.Cloud
{
    /// <summary>
    /// Tracer for the Cloud Wallet
    /// </summary>
    public static class CloudWalletTracer
    {
        /// <summary>
        /// Name of the tracer for cloud credencial wallet.
        /// </summary>
        internal static readonly string CloudCredentialWalletTracerName
            = TracerManager.OBROTRO_PREFIX + "CredentialWallet.Cloud";

        /// <summary>
        /// Looked up once when the class is first used and shared by all wallet instances.
        /// </summary>
        private static readonly Tracer WalletTracer
            = TracerManager.GetTracer(CloudCredentialWalletTracerName);

        /// <summary>
        /// Gets the trace for the cloud Wallet implementations.
        /// </summary>
        public static Tracer Tracer => CloudWalletTracer.WalletTracer;
    }
}
