using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obrotro.RalveVan.Cloud.DataStore.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{

    public sealed partial class DataStoreClient : IDataStoreClient
    {
        /// <summary>
        /// Set raw feature of a given edition.
        /// Raw feature means feature data corresponding to the non-service element.
        /// </summary>
        /// <param name="edition">edition name</param>
        /// <param name="feature">feature name</param>
        /// <param name="data">feature data</param>
        /// <returns>Current feature data</returns>
        public Dictionary<string, string> SetFeatureForEdition(string edition, string feature, Dictionary<string, string> data)
        {
            // Conditions is null, so the patch is sent without preconditions. Arrays in the
            // feature data are merged into existing arrays rather than replacing them.
            var patchData = new PatchValueAndConditionsParams
            {
                Values = JToken.FromObject(data),
                Conditions = null
            };

            // A null customer id is passed, so the control plane used here is the one
            // GetControlPlaneId returns for null, not a customer's.
            var hkmv = this.HkmvClient.PatchAsync($"controlplanes/{(this.GetControlPlaneId(null))}/editions/{edition}/{feature}", patchData, MergeArrayHandling.Merge, HierarchicalKeyMultiValueKeyOutputFormat.RelativePath).Result;
            // A null patch result is taken to mean the entry does not exist yet, so it is created
            // with the same data. A failed patch that returns null also lands here.
            if (hkmv == null)
            {
                hkmv = this.HkmvClient.SetAsync($"controlplanes/{(this.GetControlPlaneId(null))}/editions/{edition}/{feature}", data, false, HierarchicalKeyMultiValueKeyOutputFormat.RelativePath).Result;
            }

            // Returns null when both calls return null.
            return hkmv?.Values.ToObject<Dictionary<string, string>>();
        }

        /// <summary>
        /// Set raw feature of a give customer.
        /// Raw feature means feature data corresponding to the non-service element.
        /// </summary>
        /// <param name="customerId">customer id</param>
        /// <param name="feature">feature name</param>
        /// <param name="data">feature data</param>
        /// <returns>Current feature data</returns>
        public Dictionary<string, string> SetFeatureForCustomer(string customerId, string feature, Dictionary<string, string> data)
        {
            // Blocks on the async version through .Result. Any failure arrives wrapped in an
            // AggregateException.
            return SetFeatureForCustomerAsync(customerId, feature, data).Result;
        }

        /// <summary>
        /// Set raw feature of a give customer.asynchronously.
        /// Raw feature means feature data corresponding to the non-service element.
        /// </summary>
        /// <param name="customerId">customer id</param>
        /// <param name="feature">feature name</param>
        /// <param name="data">feature data</param>
        /// <returns>Current feature data</returns>
        public async Task<Dictionary<string, string>> SetFeatureForCustomerAsync(string customerId, string feature, Dictionary<string, string> data)
        {
            var patchData = new PatchValueAndConditionsParams
            {
                Values = JToken.FromObject(data),
                Conditions = null
            };

            var hkmv = await this.HkmvClient.PatchAsync(
                $"controlplanes/{(await GetControlPlaneIdAsync(customerId))}/customers/{customerId}/features/{feature}", 
                patchData, MergeArrayHandling.Merge, HierarchicalKeyMultiValueKeyOutputFormat.RelativePath);
            if (hkmv == null)
            {
                // The control plane id is looked up again for the create path, so it costs a
                // second lookup.
                hkmv = await this.HkmvClient.SetAsync(
                $"controlplanes/{(await GetControlPlaneIdAsync(customerId))}/customers/{customerId}/features/{feature}", 
                data, 
                false, 
                HierarchicalKeyMultiValueKeyOutputFormat.RelativePath);
            }

            return hkmv?.Values.ToObject<Dictionary<string, string>>();
        }

        /// <summary>
        /// Set the given customer an edition
        /// </summary>
        /// <param name="customerId">Customer id</param>
        /// <param name="edition">EditionId</param>
        /// <returns>Edition id after set</returns>
        public string SetEdition(string customerId, string edition)
        {
            Dictionary<string, string> data = new Dictionary<string, string>{
                {"Edition", edition}
            };

            var patchData = new PatchValueAndConditionsParams
            {
                Values = JToken.FromObject(data),
                Conditions = null
            };

            var hkmv = this.HkmvClient.PatchAsync(
                $"controlplanes/{(this.GetControlPlaneId(customerId))}/customers/{customerId}/licensing", 
                patchData, MergeArrayHandling.Merge, HierarchicalKeyMultiValueKeyOutputFormat.RelativePath).Result;
            if (hkmv == null)
            {
                hkmv = this.HkmvClient.SetAsync(
                $"controlplanes/{(this.GetControlPlaneId(customerId))}/customers/{customerId}/licensing", 
                data, 
                false, 
                HierarchicalKeyMultiValueKeyOutputFormat.RelativePath).Result;
            }

            // Indexing "Edition" throws KeyNotFoundException if the stored licensing data lacks
            // that key. A null result from both calls throws a NullReferenceException at the
            // indexer, because the null-conditional stops before it.
            return hkmv?.Values.ToObject<Dictionary<string, string>>()["Edition"];
        }

        /// <summary>
        /// Creates new VirtualSiteId for customer
        /// </summary>
        /// <param name="customerId">Obrotro Cloud Id</param>
        /// <param name="edition">Id of the edition to be attached to the new VirtualSiteId</param>
        /// <param name="virtualSiteId">Optional existing virtualSiteId. If not specify a random Guid is used</param>
        /// <returns>The new/existing Guid</returns>
        public Guid CreateVirtualSiteId(string customerId, string edition, Guid? virtualSiteId = null)
        {
            // A caller-supplied id is reused unchanged. Only when none is given is a new random
            // Guid made, and that Guid is returned so the caller can find it.
            if (!virtualSiteId.HasValue) {
                virtualSiteId = Guid.NewGuid();
            }

            Dictionary<string, string> data = new Dictionary<string, string>{
                {"Edition", edition}
            };

            // Set writes the edition under licensing/{id} rather than patching it. No check is
            // made for an existing id before this write.
            var hkmv_customer = this.HkmvClient.SetAsync($"controlplanes/{(this.GetControlPlaneId(customerId))}/customers/{customerId}/licensing/{virtualSiteId}", data, false, HierarchicalKeyMultiValueKeyOutputFormat.RelativePath).Result;
            // Links the global virtualsiteids/{id} key to the customer node, so a site id can be
            // traced to its owning customer. It runs after the licensing entry is written. If it
            // fails, that entry is left without the link.
            var hkmv_virtualSiteId = this.HkmvClient.SetSymbolicLinkAsync($"virtualsiteids/{virtualSiteId}", $"controlplanes/{(this.GetControlPlaneId(customerId))}/customers/{customerId}", HierarchicalKeyMultiValueKeyOutputFormat.RelativePath).Result;

            return virtualSiteId.Value;
        }

        /// <summary>
        /// Deletes a given virtualSiteId
        /// </summary>
        /// <param name="customerId">Obrotro Cloud Id</param>
        /// <param name="virtualSiteId">Guid of VirtualSiteId to delete</param>
        /// <returns>Data of Licensing\virtualSiteId that was deleted</returns>
        public HierarchicalKeyMultiValue DeleteVirtualSiteId(string customerId, Guid virtualSiteId)
        {
            // The delete result is converted to HierarchicalKeyMultiValue to give back the data of
            // the removed licensing entry.
            dynamic deletedCustomerVirtualSiteId = this.HkmvClient.DeleteAsync($"controlplanes/{(this.GetControlPlaneId(customerId))}/customers/{customerId}/licensing/{virtualSiteId}", false, HierarchicalKeyMultiValueKeyOutputFormat.RelativePath).Result.ToObject<HierarchicalKeyMultiValue>();

            // The global virtualsiteids link is removed after the customer's licensing entry. Its
            // result is not used. Only the licensing entry's data is returned.
            var deletedVirtualSiteId = this.HkmvClient.DeleteAsync($"virtualsiteids/{virtualSiteId}", false, HierarchicalKeyMultiValueKeyOutputFormat.RelativePath).Result;

            return deletedCustomerVirtualSiteId;
        }

        /// <summary>
        /// Gets Licensing\VirtualSiteIds for the given customer
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <returns>Dictionary of the Lisensing\VirtualSiteIds</returns>
        public IDictionary<Guid, string> GetVirtualSiteIds(string customerId)
        {
            return GetVirtualSiteIdsAsync(customerId).Result;
        }

        /// <summary>
        /// Gets Licensing\VirtualSiteIds for the given customer asynchronously
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <returns>Dictionary of the Lisensing\VirtualSiteIds</returns>
        public async Task<IDictionary<Guid, string>> GetVirtualSiteIdsAsync(string customerId)
        {
            // Reads the licensing node with 100, 0 and 1 passed through to GetAsync. Any child
            // beyond what that read returns is left out of the result.
            var hkmv = await this.HkmvClient.GetAsync(
                $"controlplanes/{(await GetControlPlaneIdAsync(customerId))}/customers/{customerId}/licensing/", 
                100, 
                0, 
                1, 
                HierarchicalKeyMultiValueKeyOutputFormat.RelativePath, 
                null);
            return ParseLicensingVirtualSiteIds(((JObject)hkmv).ToObject<HierarchicalKeyMultiValue>());
        }

        /// <summary>
        /// Turns the licensing node's children into a map from virtual site id to edition. Each
        /// child's Self must parse as a Guid and carry an "Edition" value. Otherwise Guid parsing
        /// or the indexer throws. A repeated id makes Add throw. A null node or null Children gives
        /// an empty map.
        /// </summary>
        private static IDictionary<Guid, string> ParseLicensingVirtualSiteIds(HierarchicalKeyMultiValue licensing)
        {
            var result = new Dictionary<Guid, string>();
            if (licensing?.Children == null) return result;

            foreach (HierarchicalKeyMultiValue item in licensing.Children)
            {
                result.Add(new Guid(item.Self), ((HierarchicalKeyMultiValueSlim)item).Values.ToObject<Dictionary<string, string>>()["Edition"]);
            }

            return result;
        }
    }
}
