/*
 * A plain property bag for options shared by all farms in a farmset. Nothing sets defaults here,
 * so a new instance has false booleans, zero integers and a null mode string.
 */
namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    public class FarmsetSettings
    {
        public bool EnableFileTypeAssociation { get; set; }
        public bool PooledSockets { get; set; }
        public int ServerCommunicationAttempts { get; set; }
        public int CommunicationTimeout { get; set; }
        public int ConnectionTimeout { get; set; }
        public string MultiFarmAuthenticationMode { get; set; }

        public override string ToString()
        {
            // Prints every option as a bracketed name-value pair; a null mode string appears as
            // empty.
            return string.Format("[EnableFileTypeAssociation: {0}][PooledSockets: {1}][ServerCommunicationAttempts:{2}][CommunicationTimeout: {3}][ConnectionTimeout:{4}][MultiFarmAuthenticationMode: {5}]", EnableFileTypeAssociation, PooledSockets, ServerCommunicationAttempts, CommunicationTimeout, ConnectionTimeout, MultiFarmAuthenticationMode);
        }
    }
}
