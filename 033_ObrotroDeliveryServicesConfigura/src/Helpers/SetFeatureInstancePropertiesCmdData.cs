/*
 * Pairs a feature instance id with the key-value data to set on that instance.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers
{
    public class SetFeatureInstancePropertiesCmdData
    {
         public Dictionary<string, string> Data { get; set; }
        public Guid InstanceId { get; set; }
    }
}
