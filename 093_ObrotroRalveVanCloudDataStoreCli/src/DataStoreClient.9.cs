/*
 * Builds a flat string-keyed dictionary about the tenant from two control-plane entries fetched in
 * one bulk request, blocking until it completes. The first entry's routingTemplateUri is stored
 * as-is and also turned into ticketing and identity URIs by filling the [service] and [customer]
 * placeholders. The second entry's values are then copied in key by key. If the bulk response is
 * null, an empty dictionary is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.RalveVan.Cloud.DataStore.Models;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        /// <summary>
        /// This method will generate CWC identity dictionary object
        /// </summary>        
        /// <returns>CWC Identity dictionary object</returns>
        public Dictionary<string, object> GetCwcIdentity()
        {
            Dictionary<string, object> cwcIdentity = new Dictionary<string, object>();

            // this bulk request will gather routing template uri and cwc identity information for the tenant
            var mhkBatch = new List<BulkQueryParams>
                        {
                            new BulkQueryParams
                                            {
                                                // The response is read by position, so this services
                                                // entry must stay first (index 0) and the identity
                                                // entry second (index 1).
                                                Key = $@"controlplanes/{ GetControlPlaneId() }/services/cwc",
                                                Depth = 0
                                            },
                            new BulkQueryParams
                                            {
                                                Key = $@"controlplanes/{ GetControlPlaneId() }/customers/{ HkmvClient.CustomerId }/identity",
                                                Depth = 0
                                            }
                        };

            // Result blocks the calling thread until the async bulk fetch finishes.
            var response = HkmvClient.BulkGetAsync(mhkBatch).Result;
            var bulkResponse = response ?.ToObject<List<BulkQueryParamsResponse>>();

            if (bulkResponse != null)
            {
                string routingTemplateUri = null;
                if (bulkResponse[0].Result.Values?.ToObject<Dictionary<string, string>>().TryGetValue("routingTemplateUri", out routingTemplateUri))
                {
                    cwcIdentity.Add("RoutingTemplateUri", routingTemplateUri);
                    // For example, a template "[service]/[customer]" with customer id "c1" gives
                    // "ticketing/c1" here and "identity/c1" on the next line.
                    cwcIdentity.Add("TicketingUri", routingTemplateUri.Replace("[service]", "ticketing").Replace("[customer]", HkmvClient.CustomerId));
                    cwcIdentity.Add("IdentityUri", routingTemplateUri.Replace("[service]", "identity").Replace("[customer]", HkmvClient.CustomerId));
                    cwcIdentity.Add("Tenant", HkmvClient.CustomerId);
                }

                // Dictionary.Add throws if an identity key matches one already added, such as
                // "Tenant".
                if (bulkResponse[1].Result != null)
                {
                    ((Dictionary<string, object>)bulkResponse[1].Result?.Values?.ToObject<Dictionary<string, object>>())?.ToList().ForEach(x => cwcIdentity.Add(x.Key, x.Value));
                }
            }

            // Keys that neither entry supplied are left out of the dictionary rather than set to
            // null.
            return cwcIdentity;
        }
    }
}
