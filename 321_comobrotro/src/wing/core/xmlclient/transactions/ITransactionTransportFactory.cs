/*
 * Supplies a TransactionTransport for a service URL and a useIntegrated flag.
 */
namespace com.obrotro.wing.core.xmlclient.transactions
{
    public interface ITransactionTransportFactory
    {
        TransactionTransport GetTransactionTransport(bool useIntegrated, string serviceUrl);
    }
}
