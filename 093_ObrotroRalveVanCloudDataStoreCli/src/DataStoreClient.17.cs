/*
 * Reads and writes per-customer records through HkmvClient, building paths of the form
 * controlplanes/{control plane id}/customers/{customer id}/... and converting the returned node's
 * Values token into string dictionaries or an XdState. Feature getters pass fixed names to
 * GetFeature or GetFeatureAsync, and the credential getters ask GetXdState for only two fields.
 * Synchronous methods block on the client's async calls through .Result, while the Async variants
 * await them. Writes send a merge patch first and, when the patch returns null, write the whole
 * object with SetAsync. Overloads without a customer id use HkmvClient.CustomerId.
 */
using System;
using System.Collections.Generic;
using RestSharp;
using Newtonsoft.Json;
using System.Web;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Obrotro.RalveVan.Cloud.DataStore.Models;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        /// <summary>
        /// Keys are matched case-sensitively with the default comparer, so "opt_in" maps to
        /// Status.Optin but "Opt_In" is not found.
        /// </summary>
        public static readonly Dictionary<string, Status> OptionDict = new Dictionary<string, Status>() { { "testing", Status.Testing },{ "opt_in", Status.Optin },{ "default", Status.Default },{ "opt_out", Status.Optout } };

        /// <summary>
        /// Each string is used twice: as a field name requested from the xdstate record and as a
        /// key of the dictionary returned to the caller.
        /// </summary>
        private static readonly string _studioUserUsername = "studioUserUsername";
        private static readonly string _studioUserPassword = "studioUserPassword";

        private static readonly string _fullAdminUsername = "xdFullAdminUsername";
        private static readonly string _fullAdminPassword = "xdFullAdminPassword";

        public string GetVirtualSiteIdEdition(string customerId, Guid virtualSiteId)
        {

            // A null response makes the ?. return null, but a record whose values lack "Edition"
            // makes the indexer throw KeyNotFoundException.
            dynamic hkvmSite = HkmvClient.GetAsync(String.Format("controlplanes/{0}/customers/{1}/licensing/{2}", GetControlPlaneId(customerId), customerId, virtualSiteId)).Result;

            return hkvmSite?.Values.ToObject<Dictionary<String, String>>()["Edition"];
        }

        public Dictionary<string,string> GetWebSocket()
        {
            return GetFeature("websocket");
        }

        public Dictionary<string, string> GetNetScalerGatewayService()
        {
            return GetFeature("netscalergatewayservice");
        }

        public Dictionary<string, string> GetStorefrontState()
        {
            return GetFeature("storefrontstate");
        }

        public async Task<Dictionary<string, string>> GetWebSocketAsync()
        {
            return await GetFeatureAsync("websocket");
        }

        public async Task<Dictionary<string, string>> GetNetScalerGatewayServiceAsync()
        {
            return await GetFeatureAsync("netscalergatewayservice");
        }

        public async Task<Dictionary<string, string>> GetStorefrontStateAsync()
        {
            return await GetFeatureAsync("storefrontstate");
        }

        public Dictionary<string, string> GetFeatureSettings(string feature)
        {
            var featureDictionary = new Dictionary<string, string>();
            
            // The control plane id is resolved with a null customer id while the path uses
            // HkmvClient.CustomerId.
            dynamic hkvmSite = HkmvClient.GetAsync(String.Format("controlplanes/{0}/customers/{1}/features/{2}", GetControlPlaneId(null), HkmvClient.CustomerId, feature)).Result;
            // With no record the caller gets an empty dictionary, not null.
            if(hkvmSite != null)
            {
                // If the record exists but Values is null, the ?. replaces the empty dictionary
                // with null, so callers can receive either.
                featureDictionary = hkvmSite.Values?.ToObject<Dictionary<String, String>>();

            }
            return featureDictionary;
        }

        public NetscalerGatewayConfiguration GetNetScalerGateway()
        {
            var netScalerGateway = new NetscalerGatewayConfiguration();
            var xdState = GetXdState();
            // With no xdstate the caller gets a new, empty configuration; otherwise it gets the
            // record's own NetscalerGateway, which may itself be null.
            if(xdState != null)
            {
                netScalerGateway = xdState.NetscalerGateway;
            }
            return netScalerGateway;
        }
        
        private async Task<String> GetCloudGatewayUrlAsync()
        {
                // Throws KeyNotFoundException when the stored value has no "baseurl" key.
                return (await GetKeyValueAsync<Dictionary<string, string>>(DataStoreGatewayServicePath))["baseurl"];
        }

                public Dictionary<string, string> GetStudioUser()
        {
            var studioUser = new Dictionary<string, string>();

            // Only the two credential field names are passed as valuesToReturn.
            var xdState = GetXdState(new[] { _studioUserUsername, _studioUserPassword });
            if (xdState != null)
            {
                var studioUserUsername = xdState.StudioUserUsername;
                var studioUserPassword = xdState.StudioUserPassword;

                // The pair is added only when both values are present, so the result is either
                // empty or complete, never half-filled.
                if (studioUserUsername != null && studioUserPassword != null)
                { 
                studioUser.Add(_studioUserUsername, studioUserUsername);
                studioUser.Add(_studioUserPassword, studioUserPassword);
                }
             }
            return studioUser;
        }
         

                public Dictionary<string, string> GetFullAdmin()
        {

            var fullAdmin = new Dictionary<string, string>();

            var xdState = GetXdState(new[] { _fullAdminUsername, _fullAdminPassword });
            if (xdState != null)
            {
                // XdState exposes these as xd-prefixed properties whose names match the requested
                // field names.
                var fullAdminUsername = xdState.xdFullAdminUsername;
                var fullAdminPassword = xdState.xdFullAdminPassword;

                if (fullAdminUsername != null && fullAdminPassword != null)
                {
                    fullAdmin.Add(_fullAdminUsername, fullAdminUsername);
                    fullAdmin.Add(_fullAdminPassword, fullAdminPassword);
                }
            }
            return fullAdmin;
        }

                public XdState GetXdState()
        {
            return GetXdState(HkmvClient.CustomerId);
        }

                public XdState GetXdState(string[] fields)
        {
            return GetXdState(HkmvClient.CustomerId, fields);
        }

                public XdState GetXdState(string customerId, string[] fields = null)
        {
            // Uses the fixed arguments 100, skip 0 and depth 1 on every read; fields stays null
            // unless the caller narrows the request.
            dynamic hkvmSite = HkmvClient.GetAsync(String.Format("controlplanes/{0}/customers/{1}/xdstate", GetControlPlaneId(customerId), customerId), 100, skip: 0, depth: 1, valuesToReturn: fields).Result;
            // A null response yields a null XdState, so every caller checks for null before
            // reading properties.
            var site = hkvmSite == null ? null : ((dynamic)hkvmSite).Values.ToObject<XdState>();
            return site;
        }

                public Task<XdState> GetXdStateAsync()
        {
            return GetXdStateAsync(HkmvClient.CustomerId);
        }

                public Task<XdState> GetXdStateAsync(string[] fields)
        {
            return GetXdStateAsync(HkmvClient.CustomerId, fields);
        }

                public async Task<XdState> GetXdStateAsync(string customerId, string[] fields= null)
        {
            // Awaits the control plane lookup before building the path, so neither step blocks a
            // thread.
            dynamic hkvmSite = await HkmvClient.GetAsync(String.Format("controlplanes/{0}/customers/{1}/xdstate", await GetControlPlaneIdAsync(customerId), customerId), 100, skip: 0, depth: 1, valuesToReturn: fields);
            var site = hkvmSite == null ? null : ((dynamic)hkvmSite).Values.ToObject<XdState>();
             
            return site;
        }

        public Task<XdState> SetXdStateAsync(XdState data)
        {
            return SetXdStateAsync(HkmvClient.CustomerId, data);
        }

        public async Task<XdState> SetXdStateAsync(string customerId, XdState data)
        {
            // Conditions is null, so the patch has no precondition; MergeArrayHandling.Merge is
            // the Newtonsoft setting that merges arrays item by item at the same index instead of
            // replacing them.
            var updateResult = await HkmvClient.PatchAsync(String.Format("controlplanes/{0}/customers/{1}/xdstate", await GetControlPlaneIdAsync(customerId), customerId), new PatchValueAndConditionsParams { Values = JToken.FromObject(data), Conditions = null }, MergeArrayHandling.Merge);

            // A null patch result triggers a full write of data, so the record is replaced rather
            // than merged.
            if(updateResult == null)
            {
                updateResult = await HkmvClient.SetAsync(String.Format("controlplanes/{0}/customers/{1}/xdstate", await GetControlPlaneIdAsync(customerId), customerId), data);
            }

            // The converted Values of whichever call succeeded are returned; if both return null,
            // the result is null.
            var site = updateResult == null ? null : ((dynamic)updateResult).Values.ToObject<XdState>();
            return site;
        }

        public XdState SetXdState(XdState data)
        {
            return SetXdState(HkmvClient.CustomerId, data);
        }

        public XdState SetXdState(string customerId, XdState data)
        {
            XdStatePatch patch = new XdStatePatch();
            patch.Values = new Dictionary<string, Object> { { "NetscalerGateway", data.NetscalerGateway }, { "StoreFront", data.StoreFront} };
            // The whole data object is serialized into the patch, with the same merge rules as
            // SetXdStateAsync.
            dynamic updateResult = HkmvClient.PatchAsync(String.Format("controlplanes/{0}/customers/{1}/xdstate", GetControlPlaneId(customerId), customerId), new PatchValueAndConditionsParams { Values = JToken.FromObject(data), Conditions = null }, MergeArrayHandling.Merge).Result;
            if (updateResult == null)
            {
                // The control plane id is looked up again for the fallback write.
                updateResult = HkmvClient.SetAsync(String.Format("controlplanes/{0}/customers/{1}/xdstate", GetControlPlaneId(customerId), customerId), data).Result;
            }

            var site = updateResult == null ? null : ((dynamic)updateResult).Values.ToObject<XdState>();
            return site;
        }

        #region Internal

        /// <summary>
        /// Shape of a store node as returned by HkmvClient: its path, symbolic link target,
        /// revision, last modified time, a free-form Values token and nested child nodes.
        /// </summary>
        public class hkmv
        {
            public String Self { get; set; }
            public String SymbolicLinkTarget { get; set; }
            public Int64 Revision { get; set; }
            public DateTime LastModified { get; set; }
            public JToken Values { get; set; }
            public IList<hkmv> Children { get; set; }

            /// <summary>
            /// Starts Children as an empty list so code walking the tree need not check for null
            /// when a node has no children.
            /// </summary>
            public hkmv()
            {
                Children = new List<hkmv>();
            }
        }

        #endregion

    }
}
