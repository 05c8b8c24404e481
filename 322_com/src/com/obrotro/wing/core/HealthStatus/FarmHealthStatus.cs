/*
 * Pairs a farm name with a read-only snapshot of its server statuses; the constructor copies the
 * sequence, so later changes to the source are not seen.
 */
using System.Collections.Generic;

namespace com.obrotro.wing.core.HealthStatus
{
    public class FarmHealthStatus
    {
        public FarmHealthStatus(string name, IEnumerable<ServerHealthStatus> serverHealthStatuses)
        {
            Name = name;
            ServerHealthStatuses = new List<ServerHealthStatus>(serverHealthStatuses).AsReadOnly();
        }

        public string Name { get; private set; }
        public IReadOnlyList<ServerHealthStatus> ServerHealthStatuses { get; private set; }
    }
}
