/*
 * Groups a list of farms with a list of equivalent farm sets.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	public class FarmSetsContext
	{
		public List<Farm> Farms { get; set; }
		public List<EquivalentFarmSet> EquivalentFarmSets { get; set;}
	}
}
