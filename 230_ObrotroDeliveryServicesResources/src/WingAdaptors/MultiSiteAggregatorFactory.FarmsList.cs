// The rest of MultiSiteAggregatorFactory, written from its callers: the farm lookup of an equivalent farm set.
using System.Collections.Generic;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.ResourcesCommon.WingWeb.Properties;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public partial class MultiSiteAggregatorFactory
    {
        /// <summary>
        /// The source chains of the named farms, in the order named; a farm with no source chain is left out.
        /// </summary>
        private static List<IProvider> BuildFarmsList(List<string> farmNames, Dictionary<string, IProvider> sourceLookup)
        {
            var farms = new List<IProvider>();
            foreach (var farmName in farmNames ?? new List<string>())
            {
                IProvider sourceChain;
                if (sourceLookup.TryGetValue(farmName, out sourceChain))
                {
                    farms.Add(sourceChain);
                }
                else
                {
                    TraceHelper.Tracer.WriteWarning(Resources.MissingFarmsMessage, farmName);
                }
            }

            return farms;
        }
    }
}
