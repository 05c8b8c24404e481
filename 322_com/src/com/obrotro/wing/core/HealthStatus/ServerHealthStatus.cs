/*
 * Records a server's name, health flag and optional leasing status. All three are set once in the
 * constructor, and the leasing status may be null.
 */
using com.obrotro.wi.types;

namespace com.obrotro.wing.core.HealthStatus
{
    public class ServerHealthStatus
    {
        public ServerHealthStatus(string name, bool healthy, LeasingStatus? leasingStatus)
        {
            Name = name;
            Healthy = healthy;
            LeasingStatus = leasingStatus;
        }
        public string Name { get; private set; }
        public bool Healthy { get; private set; }
        public LeasingStatus? LeasingStatus { get; private set; }
    }
}
