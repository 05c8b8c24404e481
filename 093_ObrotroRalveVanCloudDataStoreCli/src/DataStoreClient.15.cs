using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Obrotro.RalveVan.Cloud.DataStore.Models;
using Newtonsoft.Json.Linq;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        /// <summary>
        /// Merge the features per key by using the spread operator(feature1:{a,b,c}, feature2: {g,h,i}=> feature1: {a,b,c,g,h,i})
        /// </summary>
        /// <param name="featuresList"></param>
        /// <returns></returns>
        private static Dictionary<string, Dictionary<string, string>> EffectiveFeatureMerge(
            List<Dictionary<string, Dictionary<string, string>>> featuresList)
        {
            Dictionary<string, Dictionary<string, string>> mergedFeatures = new Dictionary<string, Dictionary<string, string>>();
            // The order of featuresList is the order of precedence: settings from later entries
            // override earlier ones for the same feature and key.
            foreach (Dictionary<string, Dictionary<string, string>> feature in featuresList)
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> f in feature)
                {
                    MergeFeatureSettings(mergedFeatures, f.Value, f.Key);
                }
            }
            return mergedFeatures;
        }

        /// <summary>
        /// This method will merge settings at the feature level. If the feature already exist the incoming parameter the settings will be added to existing features.
        /// If it's new settings key then new key will be added for feature
        /// </summary>
        /// <param name="features">Features</param>
        /// <param name="featureSettings">Feature settings</param>
        /// <param name="feature">Feature to which settings need to be added</param>
        private static void MergeFeatureSettings(IDictionary<string, Dictionary<string, string>> features, Dictionary<string, string> featureSettings, string feature)
        {
            if (features.ContainsKey(feature))
            {
                foreach (KeyValuePair<string, string> setting in featureSettings)
                {
                    // if settings are already present update it otherwise add it. 
                    if (features[feature].ContainsKey(setting.Key))
                    {
                        // The later source wins when both sources hold the same setting key.
                        features[feature][setting.Key] = setting.Value;
                    }
                    else
                    {
                        features[feature].Add(setting.Key, setting.Value);
                    }
                }
            }
            else
            {
                // The incoming dictionary itself is stored, not a copy. Settings merged later for
                // the same feature are written into that dictionary, which the caller passed in.
                features.Add(feature, featureSettings);
            }
        }

        /// <summary>
        /// Formulates the bulk query params in a standard format that is used to make the bulk call. 
        /// The call can be made for a customer, edition and control plane.
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <param name="edition">The edition.</param>
        /// <param name="cpkey">The key indicating the control plane for which the parameters are being constructed.</param>
        /// <param name="editionkey">The key indicating the edition for which the parameters are being constructed.</param>
        /// <param name="customerFeaturekey">The key indicating the customer features of the product.</param>
        /// <param name="customerCanaryKey">The key indicating the canary values of the customer.</param>
        /// <returns>The list of <see cref="BulkQueryParams"/>.</returns>
        private static List<BulkQueryParams> CreateBulkQueryParams(string customerId, string edition, string cpkey, string editionkey, string customerFeaturekey, string customerCanaryKey)
        {
            List<BulkQueryParams> bulkRequest = new List<BulkQueryParams>
                                                    {
                                                        new BulkQueryParams
                                                            {
                                                                // The control-plane entry is always requested first.
                                                                // The edition and customer entries are added only
                                                                // when those values are given, so the list holds one
                                                                // to four entries.
                                                                Key = cpkey,
                                                                Depth = 1
                                                            }
                                                            
                                                    };

            if (!string.IsNullOrEmpty(edition))
            {
                bulkRequest.Add(new BulkQueryParams
                                    {
                                        Key = editionkey,
                                        Depth = 1
                                    });
            }

            // if customer id is passed, make call to bulk call passing customer id/features key and customer id/canary key
            if (!string.IsNullOrEmpty(customerId))
            {
                bulkRequest.Add(new BulkQueryParams
                                    {
                                        Key = customerFeaturekey,
                                        Depth = 0
                                    });
                bulkRequest.Add(new BulkQueryParams
                                    {
                                        Key = customerCanaryKey,
                                        Depth = 0
                                    });
            }
            return bulkRequest;
        }

        /// <summary>
        ///  Reads the customer opt-in setting.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <param name="canaryOptionKey">The canary option key.</param>        
        /// <returns></returns>
        private static Status CustomerOption(IEnumerable<BulkQueryParamsResponse> results, string canaryOptionKey)
        {
            foreach (BulkQueryParamsResponse result in results)
            {
                HierarchicalKeyMultiValue item = result.Result;
                if (item != null)
                {
                    // The first result whose key matches and whose stored option is known to
                    // OptionDict decides the status.
                    if (item.Key.Equals(canaryOptionKey, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Dictionary<string, string> valuesInDict = item.Values?.ToObject<Dictionary<string, string>>();
                        if (valuesInDict != null && valuesInDict.ContainsKey(OptionKeyName))
                        {
                            // An option value that is not in OptionDict is ignored and does not
                            // throw, so the lookup ends at Status.Default.
                            if (OptionDict.ContainsKey(valuesInDict[OptionKeyName]))
                            {
                                return OptionDict[valuesInDict[OptionKeyName]];
                            }
                        }
                    }
                }
            }
            return Status.Default;
        }

        private static IEnumerable<HierarchicalKeyMultiValue> GetFeaturesFromResult(HierarchicalKeyMultiValue result, string featureName)
        {
            // If the returned node is the requested feature itself, it is wrapped as a one-item
            // list. Otherwise its children are taken as the features. The comparison is ordinal
            // and case-sensitive.
            if (!result.Self.Equals(featureName))
            {
                return result.Children;
            }
            IList<HierarchicalKeyMultiValue> list = new List<HierarchicalKeyMultiValue>();
            list.Add(result);
            return list;

        }

        /// <summary>
        /// Read all canary features
        /// </summary>
        /// <param name="results">HKMV response from data stor</param>
        /// <param name="key">Query Key in HKMV datastore format </param>
        /// <param name="customerId">Customer id for whom effective feature is requested</param>
        /// <param name="customerOption">Customer optin option</param>
        /// <param name="featureName"> ex. SystemHealth, FMA, StoreFront</param>
        /// <returns>features in case if all canary features are rolled out</returns>
        private static Dictionary<string, Dictionary<string, string>> CanaryFeatures(IEnumerable<BulkQueryParamsResponse> results, string key, string customerId, Status customerOption, string featureName)
        {
            Dictionary<string, Dictionary<string, string>> canaryFeatures = new Dictionary<string, Dictionary<string, string>>();

            foreach (BulkQueryParamsResponse result in results)
            {
                // The key is matched case-insensitively here. CustomerFeatures, by contrast, uses
                // an ordinal comparison.
                if (result.Result != null && result.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase))
                {
                    foreach (HierarchicalKeyMultiValue item in GetFeaturesFromResult(result.Result, featureName))
                    {
                        if (item.Values != null)
                        {
                            Dictionary<string, string> canaryDict = IsCanaryOnForFeature(item, customerId, customerOption);
                            // When the canary is off, the feature's own values are used. Add
                            // throws if two matching results hold a feature with the same Self.
                            canaryFeatures.Add(item.Self, canaryDict.Count > 0 ? canaryDict : item.Values?.ToObject<Dictionary<string, string>>());
                        }
                    }
                }
            }
            return canaryFeatures;
        }

        /// <summary>
        /// Read customer features
        /// </summary>
        /// <param name="results">HKMV response from data stor</param>
        /// <param name="key">Query Key in HKMV datastore format </param>
        /// <param name="featureName"> ex. SystemHealth, FMA, StoreFront</param>
        /// <returns>features</returns>
        private static Dictionary<string, Dictionary<string, string>> CustomerFeatures(IEnumerable<BulkQueryParamsResponse> results, string key, string featureName)
        {
            Dictionary<string, Dictionary<string, string>> customerFeatures = new Dictionary<string, Dictionary<string, string>>();

            foreach (BulkQueryParamsResponse result in results)
            {
                if (result.Result != null && result.Key.Equals(key))
                {
                    // Only the first result whose key matches is used. Any later result with the
                    // same key is ignored.
                    return HkmvToDictFeatures(GetFeaturesFromResult(result.Result, featureName));
                }
            }
            return customerFeatures;
        }

        private static Dictionary<string, Dictionary<string, string>> HkmvToDictFeatures(
            IEnumerable<HierarchicalKeyMultiValue> hkmvList)
        {
            Dictionary<string, Dictionary<string, string>> features = new Dictionary<string, Dictionary<string, string>>();

            foreach (HierarchicalKeyMultiValue hkmv in hkmvList)
            {
                if (hkmv.Values != null)
                {
                    Dictionary<string, string> dictSetting = hkmv.Values?.ToObject<Dictionary<string, string>>();

                    // Features that do not state Enabled default to "False", which is the string
                    // that false.ToString() returns. This lets readers always find the key.
                    if (!dictSetting.ContainsKey("Enabled"))
                    {
                        dictSetting.Add("Enabled", false.ToString());
                    }

                    // Add throws if two nodes share the same Self.
                    features.Add(hkmv.Self, dictSetting);
                }
            }
            return features;
        }

        /// <summary>
        /// Checks if the Canary is on for a feature
        /// </summary>
        /// <param name="feature">
        /// The feature.
        /// </param>
        /// <param name="customerId">
        /// The customer Id.
        /// </param>
        /// <param name="customerOption">
        /// The customer Option.
        /// </param>
        /// <returns>
        /// Returns empty dictionary if canary is set to off(default is off) otherwise returns feature settings dictionary
        /// </returns>
        private static Dictionary<string, string> IsCanaryOnForFeature(HierarchicalKeyMultiValue feature, string customerId, Status customerOption)
        {
            string featureName = feature.Self;
            Dictionary<string, string> dicCanary = new Dictionary<string, string>();
            // Without a customer id there is no score to compare, so the canary is always treated
            // as off.
            if (string.IsNullOrEmpty(customerId))
            {
                return dicCanary;
            }

            // Find the Canary host 
            foreach (HierarchicalKeyMultiValue canary in feature.Children)
            {
                // This is a substring match, so any child whose name contains CanaryKeyName counts
                // as a canary entry. The first qualifying child decides the result, and later
                // canary children are never looked at.
                if (!canary.Self.Contains(CanaryKeyName))
                {
                    continue;
                }
                Dictionary<string, object> dicCanaryValues = canary.Values?.ToObject<Dictionary<string, object>>();
                // check if either stage or rollout percentage is present
                if (dicCanaryValues == null || !dicCanaryValues.ContainsKey(StageKeyName) && !dicCanaryValues.ContainsKey(PercentageKeyName))
                {
                    return dicCanary;
                }

                string stage = "testing";
                int rollout = 0;

                if (dicCanaryValues.ContainsKey(StageKeyName))
                {
                    stage = dicCanaryValues[StageKeyName].ToString();
                }
                // If the stage's rank in OptionDict is above the customer's option, the canary is
                // on for the customer without any percentage check. A stage name missing from
                // OptionDict throws KeyNotFoundException here. When no stage is given, the default
                // "testing" must also be a key in OptionDict.
                if (OptionDict[stage] > customerOption)
                {
                    return ExtractCanarySettings(dicCanaryValues);
                }

                if (dicCanaryValues.ContainsKey(PercentageKeyName))
                {
                    // int.Parse throws if the stored percentage is not a whole number.
                    rollout = int.Parse(dicCanaryValues[PercentageKeyName].ToString());
                }

                int score = GetHashScore(customerId, featureName);
                // The check is score <= rollout and the score runs from 0 to 99. A rollout of 0
                // still admits customers whose score is 0, which is about 1 in 100. A rollout of
                // 99 or more admits everyone. For example, rollout 25 admits scores 0 to 25.
                if (OptionDict[stage] == customerOption && score <= rollout)
                {
                    return ExtractCanarySettings(dicCanaryValues);
                }
            }

            return dicCanary;
        }

        private static Dictionary<string, string> ExtractCanarySettings(Dictionary<string, object> featureObj)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (!featureObj.ContainsKey(SettingsKeyName) || featureObj[SettingsKeyName] == null)
            {
                // A canary with no settings still yields one entry, Enabled = "False". That makes
                // the count non-zero, so CanaryFeatures uses it instead of falling back to the
                // feature's own values.
                result.Add("Enabled", false.ToString());
                return result;
            }
            result = ((JToken)featureObj[SettingsKeyName]).ToObject<Dictionary<string, string>>();
            if (!result.ContainsKey("Enabled"))
            {
                result.Add("Enabled", false.ToString());
            }
            return result;
        }

        /// <summary>
        /// Gets the hash score based on customerId and feature name.
        /// </summary>
        /// <param name="customerId">
        /// The customer id.
        /// </param>
        /// <param name="featureName">
        /// The feature name.
        /// </param>
        /// <returns>
        /// The calculated hash score.
        /// </returns>
        private static int GetHashScore(string customerId, string featureName)
        {
            // Only when both inputs are empty does the score become 100, which is above any
            // rollout from 0 to 99. If just one is empty, the other is still hashed.
            if (string.IsNullOrEmpty(customerId) && string.IsNullOrEmpty(featureName))
            {
                return 100;
            }
            string overallHashedKey;
            using (SHA1Managed sha1 = new SHA1Managed())
            {
                // The hash depends only on customerId followed by featureName, so a customer keeps
                // the same score for a feature on every call. The same customer can get different
                // scores for different features.
                byte[] bytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(customerId + featureName));
                StringBuilder sb = new StringBuilder(bytes.Length * 2);
                foreach (byte item in bytes)
                {
                    sb.Append(item.ToString("x2"));
                }
                // The hex digest of SHA-1 is always 40 characters, so index is 20 and the ten hex
                // digits at positions 20 to 29 are read. Ten hex digits are at most 40 bits, which
                // fits in a long, and % 100 brings the score into 0 to 99.
                int index = sb.ToString().Length - 20;
                overallHashedKey = (Convert.ToInt32(long.Parse(sb.ToString().Substring(index, 10), System.Globalization.NumberStyles.HexNumber) % 100)).ToString();
            }
            return int.Parse(overallHashedKey);
        }

        /// <summary>
        /// Sets the canary option for customer using patch and then retrieve the updated value from datastore else it will try to insert it as new value.
        /// </summary>
        /// <param name="customerId">
        /// The customer Id.
        /// </param>
        /// <param name="status">
        /// The status.
        /// </param>
        /// <returns>
        ///     Key value pair for PatchAsync response
        /// </returns>
        public Dictionary<string, string> SetCanaryOptionForCustomer(string customerId, Status status)
        {
            // If no OptionDict entry maps to the given status, FirstOrDefault returns a null key.
            // In that case the name stored for Status.Default is written instead.
            string optionValue = OptionDict.FirstOrDefault(x => x.Value.Equals(status)).Key ??
                                 OptionDict.FirstOrDefault(x => x.Value.Equals(Status.Default)).Key;

            Dictionary<string, string> data = new Dictionary<string, string>
                                                  {
                                                      { OptionKeyName, optionValue }
                                                  };

            PatchValueAndConditionsParams valueToPatch = new PatchValueAndConditionsParams
                                                             {
                                                                 Values = JToken.FromObject(data),
                                                                 Conditions = null
                                                             };

            // .Result blocks the calling thread until the patch completes.
            dynamic result = this.HkmvClient.PatchAsync($"controlplanes/{GetControlPlaneId(customerId)}/customers/{customerId}/canary", valueToPatch).Result;

            // A null patch result is taken to mean that nothing was patched, so the value is
            // created with SetAsync.
            if (result == null)
            {
                result = this.HkmvClient.SetAsync($"controlplanes/{GetControlPlaneId(customerId)}/customers/{customerId}/canary", data).Result;
            }
            // The result is null only if SetAsync also returned null. In that case the caller gets
            // null rather than an empty dictionary.
            return (Dictionary<string, string>)result?.Values.ToObject<Dictionary<string, string>>();
        }

        /// <summary>
        /// Sets the feature.
        /// </summary>
        /// <param name="feature">
        /// The feature.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// The <see cref="Dictionary"/>.
        /// </returns>        
        public Dictionary<string, string> SetFeatureForControlPlane(string feature, Dictionary<string, string> data)
        {
            PatchValueAndConditionsParams valueToPatch = new PatchValueAndConditionsParams
                                                             {
                                                                 Values = JToken.FromObject(data),
                                                                 Conditions = null
                                                             };

            // Passing null for the customer id means the control plane is chosen without reference
            // to any customer.
            dynamic result = this.HkmvClient.PatchAsync($"controlplanes/{GetControlPlaneId(null)}/features/{feature}", valueToPatch).Result;

            // The same flow as for the canary option applies here: patch first, and create the
            // value only if the patch returns null.
            if (result == null)
            {
                result = this.HkmvClient.SetAsync($"controlplanes/{GetControlPlaneId(null)}/features/{feature}", data).Result;
            }
            return (Dictionary<string, string>)result?.Values.ToObject<Dictionary<string, string>>();
        }
    }
}
