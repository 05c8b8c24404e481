/*
 * Plain holder for the data used to create a feature instance through a cmdlet: editable and
 * read-only values, parameters, the cmdlet and snap-in names, a name, and the instance id to use.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers
{
    public class AddFeatureInstanceCmdData
    {
        public Dictionary<string, string> Data { get; set; }
        public ReadOnlyDictionary<string, string> ReadOnlyData { get; set; }
        public ReadOnlyDictionary<string, string> Parameters { get; set; }
        public string CmdletName { get; set; }
        public string Name { get; set; }
        public Guid DefinedInstanceId { get; set; }
        public string Snapin { get; set; }
    }
}
