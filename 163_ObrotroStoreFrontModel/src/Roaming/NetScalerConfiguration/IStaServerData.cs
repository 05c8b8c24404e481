using System;
using System.Collections.Generic;

namespace Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration
{
	/// <summary>
	/// Interface containing the list of Sta and Authority configurations on a NetScaler gateway object
	/// </summary>
	public interface IStaServerData
	{
		List<Sta> GetStaUrls();

		/// <summary>
		/// Both replace methods take a string-to-string map and report their outcomes as
		/// StaReplacementResult items.
		/// </summary>
		IEnumerable<StaReplacementResult> ReplaceStaUrls(Dictionary<String, String> replacements);

		IEnumerable<StaReplacementResult> ReplaceStaAuthorityIds( Dictionary<String, String> replacements );
	}
}
