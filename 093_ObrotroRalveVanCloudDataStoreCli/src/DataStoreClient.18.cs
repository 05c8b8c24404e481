/*
 * Reads and writes customer entries under a control-plane-scoped key path through HkmvClient. One
 * method links an alias key to a customer key and returns the link's HRef. The other patches a
 * customer's xdstate and falls back to a full write when the patch returns null.
 */
using Obrotro.RalveVan.Cloud.DataStore.Models;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
	public sealed partial class DataStoreClient : IDataStoreClient
	{
		public async Task<string> GetServiceUrlAsync(string customerId, string alias)
		{
			string path = string.Format("controlplanes/{0}/customers/", await GetControlPlaneIdAsync(customerId));

			// Both keys share the customers/ prefix, so the alias and the customer id resolve
			// within the same control plane.
			dynamic link = await HkmvClient.SetSymbolicLinkAsync(path + alias, path + customerId, HierarchicalKeyMultiValueKeyOutputFormat.Individual);
			return link.HRef;
		}

		public async Task<XdState> PushDataToHkmvAsync(string customerId, XdState data)
		{
			PatchValueAndConditionsParams patchData = new PatchValueAndConditionsParams
			{
				Values = JToken.FromObject(data),
				Conditions = null
			};

			dynamic x = await HkmvClient.PatchAsync(string.Format("controlplanes/{0}/customers/{1}/xdstate", await GetControlPlaneIdAsync(customerId), customerId), patchData, MergeArrayHandling.Merge, HierarchicalKeyMultiValueKeyOutputFormat.Individual);
			// On a null patch result the whole state is written with SetAsync, fetching the
			// control plane id again.
			if (x == null)
			{
				x = await HkmvClient.SetAsync(string.Format("controlplanes/{0}/customers/{1}/xdstate", await GetControlPlaneIdAsync(customerId), customerId), data, false, HierarchicalKeyMultiValueKeyOutputFormat.Individual);
			}

			// Returns null if both calls yield null.
			return x?.Values.ToObject<XdState>();
		}
	}
}
