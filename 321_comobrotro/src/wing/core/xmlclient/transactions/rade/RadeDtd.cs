/*
 * Holds the RADE protocol version 1.0 passed to the RADE marshaller.
 */
namespace com.obrotro.wing.core.xmlclient.transactions.rade
{
    public class RadeDtd
    {
        public static readonly int currentRadeVersionMajor = 1;
        public static readonly int currentRadeVersionMinor = 0;
    }
}
