using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.CredentialWallet.Service.Diagnostics
{
	/// <summary>
	/// Logging constants and event methods for the Credential Wallet Service.
	/// The code underlying the logger system opens the assembly and checks the 
	/// constants as part of the log events.
	/// </summary>
	[LoggingConstantsClass]
	public class WalletLogger
	{
		/// <summary>
		/// Category for Credential Wallet Service events 
		/// </summary>
		[LoggingCategory("Credential Wallet Service")]
		public const short CredentialWalletServiceCategory = 2301;
	  
    /// <summary>
    /// CredentialWallet: The Service encountered an exception adding an entry to the store.
    /// </summary>
    private const short StoreEntryErrorCode = 8;
    
    /// <summary>
    /// CredentialWallet: The Service encountered an exception obtaining an entry from the store.
    /// </summary>
    private const short RetrieveEntryErrorCode = 9;

    /// <summary>
    /// CredentialWallet: The Service encountered an exception deleting an entry from the store
    /// </summary>
    private const short DeleteEntryErrorCode = 10;

    /// <summary>
    /// CredentialWallet: The Service encountered an exception obtaining the number of entries.
    /// </summary>
    private const short NumberOfEntriesErrorCode = 11;

    /// <summary>
    /// Event Id : 8 
    /// </summary>
    public static void StoreEntryError(Exception ex)
    {
      // Each failure is recorded twice: in the trace with the full exception, and in the logger
      // under event id 8 in category 2301 with the resource message.
      TraceHelper.Tracer.WriteError("An error occurred storing an entry: {0}", ex);
      // Event ids 8 to 11 and category 2301 are the identifiers the events are recorded under. The
      // logging system reads these constants from the assembly, so renumbering one changes how
      // existing events are identified.
      Logger.LogMessage(StoreEntryErrorCode, CredentialWalletServiceCategory, MessageType.Error, ex,
                        Properties.Resources.StoreError);
    }

    /// <summary>
    /// Event Id : 9 
    /// </summary>
    public static void RetrieveEntryError(Exception ex)
    {
      // Same pattern as StoreEntryError, with event id 9.
      TraceHelper.Tracer.WriteError("An error occurred retrieving an entry: {0}", ex);
      Logger.LogMessage(RetrieveEntryErrorCode, CredentialWalletServiceCategory, MessageType.Error, ex,
                        Properties.Resources.RetrieveError);
    }

    /// <summary>
    /// Event Id : 10
    /// </summary>
    public static void DeleteEntryError(Exception ex)
    {
      // Same pattern as StoreEntryError, with event id 10.
      TraceHelper.Tracer.WriteError("An error occurred deleting an entry: {0}", ex);
      Logger.LogMessage(DeleteEntryErrorCode, CredentialWalletServiceCategory, MessageType.Error, ex,
                        Properties.Resources.DeleteError);
    }

    /// <summary>
    /// Event Id: 11
    /// </summary>
    public static void NumberOfEntriesError(Exception ex)
    {
      // Same pattern as StoreEntryError, with event id 11. The caller rethrows as a FaultException
      // after this returns.
      TraceHelper.Tracer.WriteError("An error occurred obtaining the number of entries: {0}", ex);
      Logger.LogMessage(NumberOfEntriesErrorCode, CredentialWalletServiceCategory, MessageType.Error, ex,
                        Properties.Resources.NumberOfEntriesError);
    }
 }
}
