/*
 * Pairs a farm name with its server list. ToString renders it as Farm:'name' followed by the
 * servers joined with commas.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	public class Farm
	{
		public Farm(string farmName, List<string> farmServers)
		{
			Name = farmName;
			Servers = farmServers;
		}

		public string Name { get; set; }
		public List<string> Servers { get; set; }

		public override string ToString()
		{
			return string.Format("Farm:'{0}' {1}", Name, Servers.ToArrayString(","));
		}
	}
}
