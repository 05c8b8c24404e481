using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.CredentialWallet.Service.Diagnostics
{
	/// <summary>
	/// Provides simple service tracing to aid in Support issues and functional testing.
	/// </summary>
	public static class TraceHelper
	{
		/// <summary>
		/// The name is the shared prefix plus "CredentialWallet". The tracer is fetched once at
		/// type initialisation and reused by every call.
		/// </summary>
		internal static readonly string CredentialWalletTracerName = TracerManager.OBROTRO_PREFIX + "CredentialWallet";
		private static readonly Tracer WalletTracer = TracerManager.GetTracer(CredentialWalletTracerName);

		/// <summary>
		/// Allows explicit tracing outside of unexpected error conditions.
		/// </summary>
		/// <value>CredentialWallet tracer.</value>
		public static Tracer Tracer
		{
			get { return WalletTracer; }
		}
	}
}
