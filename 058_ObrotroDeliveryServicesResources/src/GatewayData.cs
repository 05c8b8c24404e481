/*
 * Holds gateway settings that are fixed at construction: an address that must not be null, a name
 * that falls back to "Custom", and Secure Ticket Authority URLs copied into a read-only list. A
 * non-empty STA list turns on HDX routing and keeps the load-balancing, session-reliability and
 * two-ticket options. A null or empty list turns routing off and leaves those three flags false
 * whatever was passed. ToString prints either the full settings or a no-routing notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	public class GatewayData
	{
		public GatewayData(string name, Address address, IList<string> staUrls, bool useLoadBalancing = true, bool enableSessionReliability = true, bool useTwoTickets = false)
		{
			if (address == null) throw new ArgumentNullException("address");

			// A single null or empty URL rejects the whole list, and the exception message lists
			// every URL that was supplied.
			if (staUrls != null && staUrls.Any(string.IsNullOrEmpty))
				throw new ArgumentOutOfRangeException("staUrls", string.Format("Invalid Secure Ticket Authority URLs: {0}", staUrls.ToArrayString(",")));

			Name = name ?? "Custom";
			Address = address;

			if (staUrls != null && staUrls.Any())
			{
				StaUrls = new List<string>(staUrls).AsReadOnly();

				SupportsHdxRouting = true;
				UseLoadBalancing = useLoadBalancing;
				EnableSessionReliability = enableSessionReliability;
				UseTwoTickets = useTwoTickets;
			}
			else
			{
				StaUrls = new List<string>().AsReadOnly();
				SupportsHdxRouting = false;
			}
		}

		public string Name { get; private set; }
		public Address Address { get; private set; }
		public IReadOnlyList<string> StaUrls { get; private set; }
		public bool UseLoadBalancing { get; private set; }
		public bool EnableSessionReliability { get; private set; }
		public bool UseTwoTickets { get; private set; }
		public bool SupportsHdxRouting { get; private set; }


		public override string ToString()
		{
			return SupportsHdxRouting
				? string.Format("Gateway:'{0}' {1} STAs:{2} LoadBalanced:{3} EnableSessionReliability:{4} UseTwoTickets:{5}", Name, Address, StaUrls.ToArrayString(","), UseLoadBalancing, EnableSessionReliability, UseTwoTickets)
				: string.Format("Gateway:'{0}' {1} : No HDX Routing support", Name, Address);
		}
	}
}
