/*
 * Turns flat configuration settings into per-farm objects on a Configuration.
 * buildFarmConfiguration clears the static set of seen farm names and then walks numbered farm
 * keys in order. Each farm value is split on commas into leading server entries and trailing
 * key=value options, which fill an MPSFarmConfig and a template connection that is copied once per
 * server. After each farm is added, its optional group list is read from a sibling key and its
 * zone names are recorded in the configuration's zone map. Bad numbers, transports, names and
 * groups are reported as ConfigurationException, while an empty farm list is only logged.
 */
namespace com.obrotro.wi.config
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using com.obrotro.wing;
    using com.obrotro.wing.config;
    using com.obrotro.wing.types;
	using com.obrotro.wing.util;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.FeatureToggle;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    using global::config.config;

    using Array = System.Array;
    using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;

    public static class FarmConfigurationParser
    {
        /// <summary>
        /// Carries one parsed farm from BuildSingleFarmConfig to buildFarmsConfigs, which uses Name
        /// for the duplicate check and group entry, Config for the farm list, and Zones for the
        /// zone map.
        /// </summary>
        private class ParsedFarmInfo
        {
            public string   Name  { get; set; }
            public MPSFarmConfig Config { get; set; }
            public List<string> Zones { get; set; }
        }

        /// <summary>
        /// Event and category identifiers passed to the logger when no farms are configured.
        /// </summary>
        private const int ConfigurationEventId = 3;
        private const int ConfigurationCategoryId = 3;

        /// <summary>
        /// Names of farms added during the current build; being static it outlives a single call,
        /// so it must be cleared before each build for duplicate detection to apply per build.
        /// </summary>
        private static readonly HashSet<String> storedFarmNames = new HashSet<string>();

        public static void buildFarmConfiguration(Configuration cfg, Dictionary<string, string> settings)
        {
            // Clearing first means farm names from an earlier build do not trip the duplicate-name
            // check.
            clearStoredFarmNames();
            buildFarmsConfigs(cfg, settings);
        }

        private static void clearStoredFarmNames()
        {
            storedFarmNames.Clear();
        }

        /// <summary>
        /// Finds the first comma-separated fragment whose trimmed, upper-cased form starts with the
        /// prefix and returns the text after it in its original case; with prefix 'K=' the fragment
        /// ' k=Sales ' yields 'Sales'.
        /// </summary>
        private static string parseFarmName(string farmConfStr, string farmNamePrefix)
        {
            string farmName = null;


            var fragments = farmConfStr.Split(',');
            var keyValuePairs = from rawFrag in fragments
                                let frag = rawFrag.Trim()
                                where frag.ToUpper().StartsWith(farmNamePrefix)
                                select frag;

            string fragmentWithFarmName = keyValuePairs.FirstOrDefault();

            if (fragmentWithFarmName != null)
            {
                farmName = fragmentWithFarmName.Substring(farmNamePrefix.Length);
            }

            // A missing fragment and one with nothing after the prefix both end here, so a
            // returned name is never null or empty.
            if (string.IsNullOrEmpty(farmName))
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetNoFarmNameMessage());
            }

            return farmName;
        }

        private static ParsedFarmInfo BuildSingleFarmConfig(Configuration cfg, Dictionary<string, string> settings, string farmSettingKey)
        {
            // test to see if this farm is actually configured
            String farmConfStr = settings.GetOrDefault(farmSettingKey);
            // An absent or blank farm value returns null, which buildFarmsConfigs treats as the
            // end of the farm list.
            if (farmConfStr == null || farmConfStr.Trim().Length == 0)
            {
                return null;
            }

            // Upper-cased because parseFarmName compares against upper-cased fragments.
            string farmNamePrefix = ConfigurationKeys.Farm_Name.ToUpper() + "=";

            string farmName = parseFarmName(farmConfStr, farmNamePrefix);

            string[] fragments = farmConfStr.Split(',');

            // Service URL's don't have "=" in them, so we know any fragments that do, are not URLs. The ones that aren't, are.
            string[] serviceNames = fragments
                .TakeWhile(frag => (frag.IndexOf("=", StringComparison.Ordinal)) < 0 || MPSConnectionConfig.IsValidServiceUrl(frag))
                .Select(serviceName => serviceName.Trim()).ToArray();

            // Servers are the leading fragments up to the first one that holds '=' and is not a
            // valid service URL; for 'h1, h2,K=V' they are 'h1' and 'h2'. At least one server is
            // required.
            if (!serviceNames.Any())
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetNoXmlServiceMessage());
            }

            // Fragments after the servers become options: the key is the text before the first '='
            // and the value is the trimmed text after it, with keys matched ignoring case.
            // Fragments with no '=' or starting with '=' are dropped, and a repeated key makes
            // ToDictionary throw.
            Dictionary<String, String> configs = (from frag in fragments.Skip(serviceNames.Length)

                                                     let seperatorPos = frag.IndexOf("=", StringComparison.Ordinal)

                                                     where seperatorPos > 0

                                                     select new { seperatorPos, frag }

                                          ).ToDictionary(x => x.frag.Substring(0, x.seperatorPos),

                                                       x => x.frag.Substring(x.seperatorPos + "=".Length).Trim(),

                                                       StringComparer.OrdinalIgnoreCase);

            // Zones come from the options, so a zone setting must follow the server list like any
            // other option.
            List<String> Zones = ParseFarmZones(configs);

            MPSFarmConfig configObj = new MPSFarmConfig(farmName);
            // Connection-level options go into this template, which is later copied for each
            // server so every connection gets the same port, transport and validation settings.
            MPSConnectionConfig connectionConfigTemplate = new MPSConnectionConfig("template");

            // Numeric options are parsed inside this block so that bad values can be reported
            // together by the catch below.
            try
            {
                string tmpStr;
                if (configs.TryGetValue(ConfigurationKeys.Farm_XmlPort, out tmpStr))
                {
                    connectionConfigTemplate.Port = int.Parse(tmpStr);
                }

                if (configs.TryGetValue(ConfigurationKeys.Farm_SslRelayPort, out tmpStr))
                {
                    connectionConfigTemplate.SSLRelayPort = int.Parse(tmpStr);
                }

                if (configs.TryGetValue(ConfigurationKeys.Farm_Transport, out tmpStr))
                {
                    // parseTransport accepts HTTPS, HTTP or SSL in any case.
                    connectionConfigTemplate.Transport = parseTransport(tmpStr.ToUpper());             
                }

                // The scope GUID is read only while this feature toggle is on; otherwise the
                // option is ignored even if present.
                if (FeatureToggleState.IsFeatureToggleEnabled("StoreFrontMultiTenantBrokerService"))
                {
                    if (configs.TryGetValue(ConfigurationKeys.Farm_Guid, out tmpStr))
                    {
                        connectionConfigTemplate.ScopeGuid = tmpStr.ToUpper();
                    }
                }

                if (configs.TryGetValue("XMLValidationEnabled", out tmpStr))
                {
                    connectionConfigTemplate.XMLValidationEnabled = ConfigurationParser.parseOnOff(tmpStr.ToUpper());
                }

                if (configs.TryGetValue("XMLValidationSecret", out tmpStr))
                {
                    connectionConfigTemplate.XMLValidationSecret = tmpStr;
                }

                if (configs.TryGetValue(ConfigurationKeys.Farm_BypassDuration, out tmpStr))
                {
                    // Bypass durations are given in minutes, so '5' becomes a five-minute
                    // TimeSpan.
                    configObj.FailedServerBypassDuration = TimeSpan.FromMinutes(int.Parse(tmpStr));
                }

                if (configs.TryGetValue("AllFailedBypassDuration", out tmpStr))
                {
                    configObj.AllFailedBypassDuration = TimeSpan.FromMinutes(int.Parse(tmpStr));
                }

                if (configs.TryGetValue(ConfigurationKeys.Farm_MaxServersPerRequest, out tmpStr))
                {
                    configObj.MaxFailedServersPerRequest = int.Parse(tmpStr);
                }

                if (configs.TryGetValue(ConfigurationKeys.Farm_LoadBalance, out tmpStr))
                {
                    configObj.UseLoadBalancing = ConfigurationParser.parseOnOff(tmpStr.ToUpper());
                }

                if (configs.TryGetValue(ConfigurationKeys.Farm_TTL, out tmpStr))
                {
                    // Ticket lifetimes are given in seconds, unlike the bypass durations above.
                    configObj.TicketTimeToLive = TimeSpan.FromSeconds(int.Parse(tmpStr));
                }

                if (configs.TryGetValue(ConfigurationKeys.Farm_RADE_TTL, out tmpStr))
                {
                    configObj.RadeTicketTimeToLive = TimeSpan.FromSeconds(int.Parse(tmpStr));
                }

                if (configs.TryGetValue(ConfigurationKeys.Farm_Type, out tmpStr))
                {
                    // An unrecognised farm type falls back to XenApp rather than failing.
                    configObj.FarmType = FarmType.fromString(tmpStr.ToUpper()) ?? FarmType.XenApp;
                }

                if (configs.TryGetValue(ConfigurationKeys.Legacy_Workspace_Control, out tmpStr))
                {
                    configObj.LegacyWorkspaceControl = ConfigurationParser.parseOnOff(tmpStr.ToUpper());
                }

                // Restricted points of presence and product are read only while this toggle is on.
                if (FeatureToggleState.IsFeatureToggleEnabled("StoreFrontGWaaS_Product_RestrictPop"))
                {
                    if (configs.TryGetValue(ConfigurationKeys.Farm_RestrictPoPs, out tmpStr))
                    {
                        configObj.RestrictPoPs = tmpStr;
                    }

                    if (configs.TryGetValue(ConfigurationKeys.Farm_Product, out tmpStr))
                    {
                        configObj.Product = tmpStr;
                    }
                }

                if (configs.TryGetValue(ConfigurationKeys.Feed_Guid, out tmpStr))
                {
                    configObj.FeedGuid = tmpStr;
                }
            }
            catch (Exception e)
            {
                // int.Parse raises FormatException for non-numbers and OverflowException for
                // values outside int. Those and ArgumentException become a single invalid-number
                // ConfigurationException, while any other exception propagates unchanged.
                if (e is ArgumentException || e is FormatException || e is OverflowException)
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetInvalidFarmNumberMessage());
                }
                else
                {
                    throw;
                }                
            }

            // Store farms keep the service strings as plain URLs; every other farm type gets a
            // connection object per server.
            if (configObj.FarmType != FarmType.Store)
            {
                // Always create MPSConnectionConfigs as opposed to sharing some sort of base instance. It's much cleaner this way.
                bool isServiceUrl = serviceNames.Select(MPSConnectionConfig.IsValidServiceUrl).FirstOrDefault();

                // Whether entries are URLs is decided from the first server only, and that choice
                // is applied to every server in the list.
                foreach (string serviceString in serviceNames)
                {
                    var newConnectionConfig = new MPSConnectionConfig(connectionConfigTemplate);

                    if (isServiceUrl)
                    {
                        newConnectionConfig.ServiceUrl = serviceString;
                    }
                    else
                    {
                        newConnectionConfig.SetAddressFromString(serviceString);
                    }

                    configObj.addConnection(newConnectionConfig);
                }
            }
            else
            {
                serviceNames.ForEach(connectionString => configObj.addServiceUrl(connectionString));
            }

            // FTA is read from the top-level settings with an upper-cased key, not from the farm
            // value, so the same setting lands on every farm built in this pass.
            String enableFTA = settings.GetOrDefault(ConfigurationKeys.ConfKey_EnableFTA.ToUpper());

            if (enableFTA != null)
            {
                configObj.FTAEnabled = ConfigurationParser.parseOnOff(enableFTA.ToUpper());
            }

            return new ParsedFarmInfo()
            {
                Name = farmName,
                Config = configObj,
                Zones = Zones
            };
        }

        /// <summary>
        /// Splits the zone option on ';', trims each name and drops empty ones, and the set removes
        /// repeats, so 'A; B;;A' yields A and B. Without the option the list is empty.
        /// </summary>
        private static List<string> ParseFarmZones(Dictionary<string, string> farmConfigSettings)
        {
            var zoneNameSet = new HashSet<string>();
            string zoneNamesConfigValue;
            
            if (farmConfigSettings.TryGetValue(ConfigurationKeys.Farm_Zones, out zoneNamesConfigValue))
            {
                zoneNameSet.AddRange(zoneNamesConfigValue.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries)
                                                         .Select(n => n.Trim())
                                                         .Where(n => !String.IsNullOrWhiteSpace(n)));
            }
            return zoneNameSet.ToList();
        }

        /// <summary>
        /// Records the farm under each of its zones, creating a zone's set the first time that zone
        /// is seen; the set ignores a repeated farm name.
        /// </summary>
        private static void AddFarmToZones(Configuration cfg, ParsedFarmInfo parsedFarm)
        {
            foreach (string zoneName in parsedFarm.Zones)
            {
                HashSet<string> farmsForZone;
                if (!cfg.ZoneFarms.TryGetValue(zoneName, out farmsForZone))
                {
                    cfg.ZoneFarms[zoneName] = farmsForZone = new HashSet<string>();
                }
                farmsForZone.Add(parsedFarm.Name);
            }
        }

        /// <summary>
        /// Matches the trimmed value ignoring case, and 'ssl' maps to SSL_RELAY. Anything other
        /// than HTTPS, HTTP or SSL is rejected, with the original text in the message.
        /// </summary>
        public static XMLServiceTransport parseTransport(string str)
        {
            if (str == null)
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetNoTransportMessage());
            }

            var upperTransport = str.ToUpper().Trim();

            if ("HTTPS".Equals(upperTransport, StringComparison.Ordinal))
            {
                return XMLServiceTransport.HTTPS;
            }
            if ("HTTP".Equals(upperTransport, StringComparison.Ordinal))
            {
                return XMLServiceTransport.HTTP;
            }
            if ("SSL".Equals(upperTransport, StringComparison.Ordinal))
            {
                return XMLServiceTransport.SSL_RELAY;
            }
            throw new ConfigurationException(CommonStringsLocaliser.GetInvalidTransportMessage(str));
        }

        /// <summary>
        /// Reads farms in key order and stops at the first key that is missing or blank, so
        /// numbering must be continuous: with keys for 1, 2 and 4, only the first two farms are
        /// loaded.
        /// </summary>
        private static void buildFarmsConfigs(Configuration cfg, Dictionary<string, string> settings)
        {
            string farmGroupSuffix = ConfigurationKeys.ConfKey_FarmGroupSuffix.ToUpper();

            foreach (var farmSettingKey in GetFarmKeys().TakeWhile(settings.ContainsKey))
            {
                ParsedFarmInfo parsedFarm = BuildSingleFarmConfig(cfg, settings, farmSettingKey);

                if (parsedFarm == null)
                {
                    break;
                }

                // A second farm with the same name fails the whole build.
                if (storedFarmNames.Contains(parsedFarm.Name))
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetDuplicateFarmNameMessage());
                }
                
                storedFarmNames.Add(parsedFarm.Name);
                cfg.MPSFarmConfigs.Add(parsedFarm.Config);

                // A farm's groups live under its own key plus the group suffix; a farm without
                // that key gets no entry in FarmGroups.
                string farmGroupKey = farmSettingKey + farmGroupSuffix;
                var farmGroups = parseSingleFarmGroups(settings, farmGroupKey, parsedFarm.Name);

                if (farmGroups != null)
                {
                    cfg.FarmGroups[parsedFarm.Name] = farmGroups;
                }
                
                AddFarmToZones(cfg, parsedFarm);
            }

            // When a cloud customer is registered, an empty farm list is accepted without logging.
            var cloudConf = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
            if (cloudConf != null)
            {
                return;
            }

            if (cfg.MPSFarmConfigs.Count == 0)
            {
                // With no farms, the exception is thrown and caught at once only so it can be
                // logged; the build still completes.
                try
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetNoFarmsConfiguredMessage());
                }
                catch (Exception e)
                {
                    Logger.LogMessage(ConfigurationEventId, ConfigurationCategoryId, MessageType.Error, e, CommonStringsLocaliser.GetNoFarmsConfiguredMessage());
                }
            }
        }

        /// <summary>
        /// Yields the prefix followed by 1 up to Farm_MaxNo - 1, because the bound is exclusive; at
        /// most Farm_MaxNo - 1 keys are tried.
        /// </summary>
        private static IEnumerable<string> GetFarmKeys()
        {
            string farmPrefix = ConfigurationKeys.ConfKey_FarmPrefix.ToUpper();
            for (int i = 1; i < ConfigurationKeys.Farm_MaxNo; i++)
            {
                var farmSettingKey = farmPrefix + i;
                yield return farmSettingKey;
            }
        }

        /// <summary>
        /// Returns null when the group key is absent, and otherwise a set of trimmed group names. A
        /// blank value, more than 512 entries, an empty entry as in 'a,,b', or a repeated name each
        /// raise ConfigurationException.
        /// </summary>
        private static HashSet<String> parseSingleFarmGroups(Dictionary<string, string> settings, string farmSettingKey, string farmName)
        {
            // test to see if this farmgroup is actually configured
            String farmGroupConfStr = settings.GetOrDefault(farmSettingKey);
            if (farmGroupConfStr == null)
            {
                return null;
            }

            string[] fragments = farmGroupConfStr.Split(',');
            if (fragments.Length == 0 || farmGroupConfStr.Trim().Length == 0)
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetNoValuesMessage(farmSettingKey));
            }

            if (fragments.Length > 512)
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetTooManyFarmGroupsMessage(farmSettingKey));
            }

            HashSet<String> groups = new HashSet<String>(); ;
            foreach (string group in fragments.Select(g => g.Trim()))
            {
                if (Strings.IsEmptyOrWhitespace(group))
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetInvalidGroupNameMessage(farmName));
                }
                
                // Duplicates are checked after trimming, so 'a, a' counts as a repeat.
                if (groups.Contains(group))
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetDuplicateFarmGroupNameMessage(farmName, group));
                }
                
                groups.Add(group);
            }

            return groups;
        }
    }
}
