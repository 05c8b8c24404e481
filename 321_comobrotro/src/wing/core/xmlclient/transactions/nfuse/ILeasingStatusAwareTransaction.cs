using com.obrotro.wi.types;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    /// <summary>
    /// Interface for objects that are capable of receiving a licensing server's leasing status for the purposes of being a final resource 
    /// launching stopping point.
    /// </summary>
    public interface ILeasingStatusAwareTransaction
    {
        /// <summary>
        /// Gets the Leasing Status value. If nothing is set, the value of this propertery is null.
        /// </summary>
        LeasingStatus? LeasingStatus { get; }
    }
}
