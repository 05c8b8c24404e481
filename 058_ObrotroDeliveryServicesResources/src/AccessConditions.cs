/*
 * Pairs a farm name with a list of access condition strings, stored as given with no copying or
 * null checks.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	public class AccessConditions
	{
		public AccessConditions(List<string> conditions, string farmName)
		{
			FarmName = farmName;
			Conditions = conditions;
		}

		public string FarmName { get; set; }

		public List<string> Conditions { get; set; }
	}
}
