/*
 * Serves customer store configuration from a JSON file on local disk in place of a remote lookup,
 * while keeping the base customer-client flow. The constructor first reads a registry flag that
 * decides whether the base client is still called. It then loads the file once and indexes its
 * stores by their first storefront domain. Each GetAsync call may run the base lookup, then clears
 * the populated flag and hands a canned lookup delegate to PopulateCustomerData. The domain lookup
 * is the one that can return data; the store-id lookup always throws.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CloudServices.Interfaces;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Newtonsoft.Json;
using System.IO;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store;
using Microsoft.Win32;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.CloudServices
{
    public class CannedCustomerDataClient : CloudCustomerClient
    {
        private const string CannedDataPath = @"C:\CannedCustomerData.json";
        private const string ObrotroConfigKeyPath = @"SOFTWARE\Obrotro\Config";

        private readonly Tracer tracer;
        private readonly bool skipSfConfig;

        /// <summary>
        /// Keys are the first entry of each store's StoreFrontDomains, compared with the default
        /// case-sensitive string comparer, so a host name must match the file's spelling exactly.
        /// </summary>
        private Dictionary<string, CcStoreConfiguration> StoreMappings; 

        public CcShardConfiguration ShardConfiguration { get; set; }

        public CannedCustomerDataClient(IStoreConfigurationServiceClient configurationServiceClient, Tracer dsTracer = null) : base(configurationServiceClient, dsTracer)
        {
            tracer = dsTracer ?? TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "CCClient");

            // A missing registry key is fatal, so the client cannot be constructed on a machine
            // without it.
            using (var key = Registry.LocalMachine.OpenSubKey(ObrotroConfigKeyPath))
            {
                if (key == null)
                {
                    throw new Exception("Could not open Obrotro config reg key");
                }
                var value = (string) key.GetValue("SkipSFConfig");

                // Anything other than "true" in any letter case, a missing value included, leaves
                // skipSfConfig false, and then the base lookup runs.
                skipSfConfig = "true".Equals(value, StringComparison.OrdinalIgnoreCase);
                tracer.WriteError("SkipSFConfig value: " + skipSfConfig);
            }
            StoreMappings = new Dictionary<string, CcStoreConfiguration>();
            // Runs inside the constructor, so a missing or unparsable file fails construction
            // rather than the first request.
            LoadCannedShardData();           
        }

        public override async Task GetAsync(int storeId, ICloudCustomer cloudCustomer, IFeatureCanary canaryClient)
        {
            tracer.WriteVerbose($"[CannedCustomerDataClient] GetAsync(storeId:{storeId})");
            
            if (!skipSfConfig)
            {
                // The base lookup is always called with store id 1, not with the caller's id or
                // host.
                await base.GetAsync(1, cloudCustomer, canaryClient);
            }
            // Resets the flag after the base call, whatever that call left in it, before the
            // canned data is applied.
            cloudCustomer.IsPopulated = false;
            // GetCannedCustomerData(int) throws NotSupportedException, so this overload has no
            // canned data to supply.
            await PopulateCustomerData(() => GetCannedCustomerData(storeId), cloudCustomer, canaryClient);
        }


        public override async Task GetAsync(string hostbase, ICloudCustomer cloudCustomer, IFeatureCanary canaryClient)
        {
            try
            {
                tracer.WriteVerbose($"[CannedCustomerDataClient] GetAsync(hostbase:{hostbase} servicetemplateuri:{cloudCustomer.ServiceTemplateUri})");

                if (!skipSfConfig)
                {
                    await base.GetAsync(1, cloudCustomer, canaryClient);
                }
                cloudCustomer.IsPopulated = false;
                await PopulateCustomerData(() => GetCannedCustomerData(hostbase), cloudCustomer, canaryClient);
            }
            catch (Exception ex)
            {
                tracer.WriteError($"[CannedCustomerDataClient] Exception thrown by GetAsync(hostbase:{hostbase}): {ex}");
                throw;
            }
        }

        private async Task<CcStoreConfiguration> GetCannedCustomerData(int storeId)
        {
            throw new NotSupportedException("Unexpected call to get store by store id");
        }

        private async Task<CcStoreConfiguration> GetCannedCustomerData(string domain)
        {
            CcStoreConfiguration store;
            // A domain mapped to a null entry is treated the same as an absent domain.
            if (!StoreMappings.TryGetValue(domain, out store) || store == null)
            {
                throw new Exception("[CannedCustomerDataClient] Store data not found for domain " + domain);
            }
            return store;
        }

        private void LoadCannedShardData()
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            var data = File.ReadAllText(CannedDataPath);
            ShardConfiguration = JsonConvert.DeserializeObject<CcShardConfiguration>(data);
            
            stopWatch.Stop();
            foreach (var store in ShardConfiguration.Stores)
            {
                // Dictionary.Add throws if two stores share a first domain, and a store with an
                // empty StoreFrontDomains list fails on index 0; either case aborts construction.
                // A store can only be found through its first domain.
                StoreMappings.Add(store.StoreFrontDomains[0], store);         
            }
        }
    }
}
