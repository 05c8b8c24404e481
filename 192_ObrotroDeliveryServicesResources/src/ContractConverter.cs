namespace Obrotro.DeliveryServices.ResourcesCommon.Customization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;

    using PublicAPI.coreapi;

    /// <summary>
    /// Used to convert status objects that are simple enough to customize from one class model to the other
    /// </summary>
    public static class ContractConverter
    {
        #region Access conditions
        /// <summary>
        /// Coverts an access conditions model to a contract model
        /// </summary>
        /// <param name="accessConditions">The original light version of the MetaFrame AccessConditions</param>
        /// <returns>A new instance of an access conditions contract model</returns>
        public static AccessConditions ConvertToContract(this com.obrotro.wing.types.AccessConditions accessConditions)
        {
            // Null in gives null out, so callers can pass optional platform values without
            // checking them first.
            if (accessConditions == null)
            {
                return null;
            }

            // The contract gets its own list of conditions, so adding or removing entries on one
            // side never changes the other. The elements themselves are shared.
            var contractAccessConditions = new AccessConditions(CopyList(accessConditions.Conditions), accessConditions.FarmName);

            return contractAccessConditions;
        }

        /// <summary>
        /// Converts an AccessConditions customization contract model back to the light model of AccessConditions
        /// </summary>
        /// <param name="simpleAccessConditions">The customization contract access conditions</param>
        /// <param name="originalAccessConditions">The original traffic customized light version of AccessConditions</param>
        /// <returns>An instance of the light MetaFrame AccessConditions model</returns>
        public static com.obrotro.wing.types.AccessConditions ConvertFromContract(
            this AccessConditions simpleAccessConditions,
            com.obrotro.wing.types.AccessConditions originalAccessConditions)
        {
            if (simpleAccessConditions == null)
            {
                return null;
            }

            // These defaults apply only when there is no original: session id "0", and the farm id
            // taken from the contract's farm name.
            var sessionIdString = "0";
            var farmName = simpleAccessConditions.FarmName;
            // When an original exists, session id and farm id always come from it, so
            // customization code cannot change them. Only the conditions and the farm name come
            // from the contract.
            if (originalAccessConditions != null)
            {
                sessionIdString = originalAccessConditions.SessionId;
                farmName = originalAccessConditions.FarmId;
            }

            // Argument order is session id, conditions, the contract's farm name, then the farm id
            // chosen above.
            var wingAccessConditions = new com.obrotro.wing.types.AccessConditions(
                sessionIdString,
                CopyList(simpleAccessConditions.Conditions),
                simpleAccessConditions.FarmName,
                farmName);

            return wingAccessConditions;
        }
        #endregion

        #region Device info
        /// <summary>
        /// Translates a light model for device info to the contract model
        /// </summary>
        /// <param name="deviceInfo">The original light model instance of device info</param>
        /// <returns>The simple device info model</returns>
        public static DeviceInfo ConvertToContract(this com.obrotro.wing.DeviceInfo deviceInfo)
        {
            if (deviceInfo == null)
            {
                return null;
            }

            // Both addresses travel as strings in the contract. A null address stays null instead
            // of throwing.
            var contractDeviceInfo = new DeviceInfo
                                         {
                                             ClientName = deviceInfo.ClientName,
                                             DetectedAddress = SafeToString(deviceInfo.DetectedAddress),
                                             DeviceId = deviceInfo.DeviceId,
                                             DisplayHeight = deviceInfo.DisplayHeight,
                                             DisplayWidth = deviceInfo.DisplayWidth,
                                             SuppliedAddress = SafeToString(deviceInfo.SuppliedAddress)
                                         };
            return contractDeviceInfo;
        }

        /// <summary>
        /// Converts an device customization contract model back to the light model of DeviceInfo
        /// </summary>
        /// <param name="contractDeviceInfo">The simple device info model</param>
        /// <returns>An instance of the light MetaFrame DeviceInfo model</returns>
        public static com.obrotro.wing.DeviceInfo ConvertFromContract(this DeviceInfo contractDeviceInfo)
        {
            if (contractDeviceInfo == null)
            {
                return null;
            }

            var result = new com.obrotro.wing.facadesupport.DeviceInfoImpl
                             {
                                 ClientName = contractDeviceInfo.ClientName,
                                 DeviceId = contractDeviceInfo.DeviceId,
                                 DisplayHeight = contractDeviceInfo.DisplayHeight,
                                 DisplayWidth = contractDeviceInfo.DisplayWidth
                             };

            // The address strings come back exactly as customization code left them, through these
            // setters.
            result.setDetectedAddress(contractDeviceInfo.DetectedAddress);
            result.setSuppliedAddress(contractDeviceInfo.SuppliedAddress);

            return result;
        }
        #endregion

        #region GatewayData
        /// <summary>
        /// Converts from light model GatewayConfiguration to a simple customization contract GatewayData model.
        /// </summary>
        /// <param name="gateway">An instance of the light model GatewayConfiguration.</param>
        /// <returns>A simple instance of the GatewayData customization contract model.</returns>
        public static GatewayData ConvertToContract(this com.obrotro.wi.config.GatewayConfiguration gateway)
        {
            // The gateway and its HostsAndPorts must not be null. Only the first host and port
            // entry is used. When the list is empty, the address falls back to gateway.Address.
            var address = gateway.HostsAndPorts.Select(ConvertToContract).FirstOrDefault() ?? new Address(gateway.Address);
            var staGroup = gateway.StaGroup;

            // With no STA group or no URL list, the URLs are null, not an empty list. Load
            // balancing is false when there is no group.
            var result = new GatewayData(
                gateway.Name,
                address,
                staGroup != null && staGroup.StaURLs != null ? staGroup.StaURLs.Select(item => item.StaUrl).ToList() : null,
                (staGroup != null) && staGroup.UseLoadBalancing,
                gateway.EnableSessionReliability,
                gateway.UseTwoTickets);

            return result;
        }

        /// <summary>
        /// Converts from the light model GatewayState to a simple customization GatewayData model.
        /// </summary>
        /// <param name="gateway">An instance of the light model GatewayState.</param>
        /// <returns>A simple instance of GatewayData customization contract model.</returns>
        public static GatewayData ConvertToContract(this com.obrotro.wing.core.GatewayState gateway)
        {
            if (gateway == null)
            {
                return null;
            }

            // A missing StaClient is treated the same as a missing STA group.
            var staGroup = gateway.StaClient != null ? gateway.StaClient.STAGroup : null;
            GatewayData result = new GatewayData(
                gateway.Name,
                ConvertToContract(gateway.SSLProxyHost),
                (staGroup != null) && (staGroup.StaURLs != null) ? staGroup.StaURLs.Select(item => item.StaUrl).ToList() : null,
                (staGroup != null) && staGroup.UseLoadBalancing,
                gateway.EnableSessionReliability,
                gateway.UseTwoTickets);

            return result;
        }
        #endregion

        #region HostAndPort
        /// <summary>
        /// Converts a light model ServiceAddress to the customization contract model Address
        /// </summary>
        /// <param name="address">An instance of the light model ServiceAddress</param>
        /// <returns>An instance of the Address contract model</returns>
        public static Address ConvertToCustomizationContract(this com.obrotro.wing.types.ServiceAddress address)
        {
            // An unspecified port becomes a host-only Address rather than a number. This lets
            // ConvertFromCustomizationContract restore the unspecified form.
            return address.HasUnspecifiedPort ? new Address(address.Host) : new Address(address.Host, address.Port);
        }

        /// <summary>
        /// Converts a customization Address Contract into a light wing ServiceAddress
        /// </summary>
        /// <param name="address">The Address contract to convert into a ServiceAddress</param>
        /// <returns>The ServiceAddress</returns>
        public static com.obrotro.wing.types.ServiceAddress ConvertFromCustomizationContract(Address address)
        {
            // This mirrors ConvertToCustomizationContract: a null Port gives a ServiceAddress with
            // no port.
            return address.Port.HasValue ? new com.obrotro.wing.types.ServiceAddress(address.Host, address.Port.Value) : new com.obrotro.wing.types.ServiceAddress(address.Host);
        }

        /// <summary>
        /// Converts a <paramref name="hostAndPortString"/> string to an Address customization contract model.
        /// </summary>
        /// <param name="hostAndPortString">String to parse into an Address customization contract model.</param>
        /// <returns>Instance of the Address customization contract model.</returns>
        public static Address ParseToContractAddress(string hostAndPortString)
        {
            string host;
            int? port;
            // Returns null when the string cannot be parsed, so callers must check the result. A
            // string with no port gives a host-only Address.
            return Obrotro.DeliveryServices.CoreUtilities.HostnameUtilities.TryParseHostAndPort(hostAndPortString, out host, out port) ?
                   port != null ? new Address(host, port.Value) : new Address(host) :
                   null;
        }

        /// <summary>
        /// Converts an Address Contract into a light wing HostAndPort
        /// </summary>
        /// <param name="address">The Address Contract to convert.</param>
        /// <returns>Instance of the light wing model HostAndPort</returns>
        public static com.obrotro.wing.core.HostAndPort ConvertToHostAndPortFromContractAddress(Address address)
        {
            // The address must not be null. Port is copied as it is, so null stays null.
            var result = new com.obrotro.wing.core.HostAndPort();

            result.Host = address.Host;
            result.Port = address.Port;

            return result;
        }

        /// <summary>
        /// Converts from a light model HostAndPort to a simple customization contract model Address.
        /// </summary>
        /// <param name="hostAndPort">An instance of HostAndPort.</param>
        /// <returns>A simple instance of the customization contract model Address.</returns>
        public static Address ConvertToContract(com.obrotro.wing.core.HostAndPort hostAndPort)
        {
            // hostAndPort must not be null; a null Port gives a host-only Address.
            return hostAndPort.Port != null ? new Address(hostAndPort.Host, hostAndPort.Port.Value) : new Address(hostAndPort.Host);
        }
        #endregion

        #region Configuration service: EquivalentFarmSet

        /// <summary>
        /// Converts from a service "Configuration" model EquivalentFarmSet to a simple customization contract model.
        /// </summary>
        /// <param name="efs">An instance of the "Configuration" model EquivalentFarmSet.</param>
        /// <returns>A simple instance of the customization contract model.</returns>
        public static EquivalentFarmSet ConvertToContract(this Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell.EquivalentFarmSet efs)
        {
            // Only LoadBalanced maps to true; Failover becomes false.
            return new EquivalentFarmSet(
                efs.PrimaryFarms,
                efs.BackupFarms,
                efs.LoadBalanceMode == Obrotro.DeliveryServices.ResourcesCommon.Configuration.LoadBalanceMode.LoadBalanced,
                efs.AggregationGroup,
                efs.FarmsAreIdentical);
        }

        /// <summary>
        /// Converts from a simple customization contract model to a service "Configuration" model EquivalentFarmSet.
        /// </summary>
        /// <param name="efs">An instance of the simple customization contract model EquivalentFarmSet.</param>
        /// <returns>A simple instance of the "Configuration" model.</returns>
        public static Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell.EquivalentFarmSet ConvertFromContract(this EquivalentFarmSet efs)
        {
            // The farm lists are copied, so later changes to the contract's lists do not reach the
            // returned object. False becomes Failover.
            return new Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell.EquivalentFarmSet
            {
                AggregationGroup = efs.AggregationGroup,
                PrimaryFarms = CopyList(efs.PrimaryFarms),
                BackupFarms = CopyList(efs.BackupFarms),
                LoadBalanceMode = efs.LoadBalance ? Obrotro.DeliveryServices.ResourcesCommon.Configuration.LoadBalanceMode.LoadBalanced : Obrotro.DeliveryServices.ResourcesCommon.Configuration.LoadBalanceMode.Failover,
                FarmsAreIdentical = efs.FarmsAreIdentical,
            };
        }
        #endregion

        #region Farm Sets Context
        /// <summary>
        /// Converts from a service model:FarmSetsContext to a simple model:FarmSetsContext.
        /// </summary>
        /// <param name="farmSetsContext">An instance of the service context object model.</param>
        /// <returns>A simple instance of FarmSetsContext.</returns>
        public static FarmSetsContext ConvertToContract(this Obrotro.DeliveryServices.ResourcesCommon.Models.FarmSetsContext farmSetsContext)
        {
            // Only Farms is filled here; EquivalentFarmSets keeps the contract type's default.
            // Farms stays null when the source has none, rather than becoming an empty list.
            var result = new FarmSetsContext
            {
                Farms = null,
            };

            if (farmSetsContext.Farms != null)
            {
                // Each entry must be an IProvider, or the cast throws InvalidCastException.
                // Entries whose chain gives the farm name "_Generic_" are dropped before the
                // server lookup, so they never reach customization code. The name is computed once
                // per entry and reused for the Farm.
                result.Farms = farmSetsContext.Farms
                    .Select(f => new { f, farmName = ProviderUtilities.GetFarmNameFromChain((com.obrotro.wing.core.IProvider)f) })
                    .Where(e => e.farmName != "_Generic_")
                    .Select(e => new { e.f, e.farmName, servers = ProviderUtilities.FindFarmServers((com.obrotro.wing.core.IProvider)e.f) })
                    .Select(e => new Farm(e.farmName, e.servers))
                    .ToList();
            }

            return result;
        }

        /// <summary>
        /// A clone of an instance of a simple farmSetContext model: FarmSetsContext.
        /// </summary>
        /// <param name="original">The original simple farmSetsContext model.</param>
        /// <returns>A simple instance of FarmSetsContext.</returns>
        public static FarmSetsContext Clone(this FarmSetsContext original)
        {
            // This is a shallow clone: new lists that hold the same Farm and EquivalentFarmSet
            // instances. Changing an element through the clone also changes the original. original
            // must not be null.
            return new FarmSetsContext
            {
                Farms = CopyList(original.Farms),
                EquivalentFarmSets = CopyList(original.EquivalentFarmSets),
            };
        }
        #endregion

        #region AccessPrefs
        /// <summary>
        /// Converts a light wing AccessPrefs model to a customization contract model.
        /// </summary>
        /// <param name="prefs">An instance of a light wing AccessPrefs model</param>
        /// <returns>An instance of a customizable contract AccessPrefs model</returns>
        public static AccessPrefs ConvertToContract(this com.obrotro.wing.AccessPrefs prefs)
        {
            // Unlike the other converters here, null prefs throws rather than returning null.
            if (prefs == null)
            {
                throw new System.ArgumentNullException("prefs");
            }

            // Each enum converter maps null to null and throws ConversionException for a value it
            // does not know. One unmapped value therefore fails the whole conversion.
            var contractPrefs = new AccessPrefs
                                {
                                    AllowClearTypeRemoting = ConvertClearTypeRemoting(prefs.AllowClearTypeRemoting),
                                    AppDisplaySize = ConvertAppDisplaySize(prefs.AppDisplaySize),
                                    AudioQuality = ConvertAudioQuality(prefs.AudioQuality),
                                    BandwidthProfile = ConvertBandwidthProfile(prefs.BandwidthProfile),
                                    COMPortEnabled = prefs.COMPortEnabled,
                                    ColorDepth = ConvertColorDepth(prefs.ColorDepth),
                                    KeyPassthroughOption = ConvertKeyPassthroughOption(prefs.KeyPassthroughOption),
                                    PrefLocale = prefs.PrefLocale,
                                    PrinterEnabled = prefs.PrinterEnabled,
                                    SpecialFolderRedirectionEnabled = prefs.SpecialFolderRedirectionEnabled,
                                    VirtualCOMPortEnabled = prefs.VirtualCOMPortEnabled
                                };

            return contractPrefs;
        }

        /// <summary>
        /// Converts a light wing <paramref name="displaySize"/> to a contract model AppDisplaySize.
        /// </summary>
        /// <param name="displaySize">An instance of the light wing AppDisplaySize model</param>
        /// <returns>An instance of the contract model AppDisplaySize</returns>
        private static string ConvertAppDisplaySize(com.obrotro.wing.types.AppDisplaySize displaySize)
        {
            // The display size is carried as its ToString text, not as a typed value.
            var sessionWindowSize = displaySize != null ? displaySize.ToString() : null;

            return sessionWindowSize;
        }

        /// <summary>
        /// Converts a light wing ClearTypeRemoting to a contract model for ClearTypeRemoting.
        /// </summary>
        /// <param name="ctr">The light wing model for ClearTypeRemoting</param>
        /// <returns>An instance of the contract model for ClearTypeRemoting</returns>
        private static bool? ConvertClearTypeRemoting(com.obrotro.wing.types.ClearTypeRemoting ctr)
        {
            // Null means the preference is unset and gives null, not false.
            if (ctr == null)
            {
                return null;
            }

            // Client default smoothing counts as allowed and none counts as not allowed. Any other
            // value throws.
            if (ctr == com.obrotro.wing.types.ClearTypeRemoting.FONT_SMOOTHING_CLIENT_DEFAULT)
            {
                return true;
            }

            if (ctr == com.obrotro.wing.types.ClearTypeRemoting.FONT_SMOOTHING_NONE)
            {
                return false;
            }

            throw new ConversionException("Could not convert value '{0}' to ContractClearTypeRemoting", ctr);
        }

        /// <summary>
        /// Converts a light wing model ColorDepth to a contract model ColorDepth instance.
        /// </summary>
        /// <param name="colorDepth">An instance of the light wing model ColorDepth.</param>
        /// <returns>An instance of a contract model ColorDepth</returns>
        private static ColorDepth? ConvertColorDepth(com.obrotro.wing.types.ColorDepth colorDepth)
        {
            if (colorDepth == null)
            {
                return null;
            }

            // COLOR_16 and COLOR_HIGH map to different members, Color_16 and HighColor. Keep them
            // apart when editing this mapping.
            if (colorDepth == com.obrotro.wing.types.ColorDepth.COLOR_16)
            {
                return ColorDepth.Color_16;
            }

            if (colorDepth == com.obrotro.wing.types.ColorDepth.COLOR_256)
            {
                return ColorDepth.Color_256;
            }

            if (colorDepth == com.obrotro.wing.types.ColorDepth.COLOR_HIGH)
            {
                return ColorDepth.HighColor;
            }

            if (colorDepth == com.obrotro.wing.types.ColorDepth.COLOR_TRUE)
            {
                return ColorDepth.TrueColor;
            }

            throw new ConversionException("Could not convert value '{0}' to ContractColorDepth", colorDepth);
        }

        /// <summary>
        /// Converts from the light wing model key passthrough option to a contract model key passthrough option.
        /// </summary>
        /// <param name="passthrough">An instance of the light model wing KeyPassthroughOption.</param>
        /// <returns>An instance of the contract model KeyPassthroughOption</returns>
        private static KeyPassthroughOption? ConvertKeyPassthroughOption(com.obrotro.wing.types.KeyPassthroughOption passthrough)
        {
            if (passthrough == null)
            {
                return null;
            }

            // Only these three options map; anything else throws below.
            if (passthrough == com.obrotro.wing.types.KeyPassthroughOption.FULL_SCREEN_ONLY)
            {
                return KeyPassthroughOption.FullScreenOnly;
            }

            if (passthrough == com.obrotro.wing.types.KeyPassthroughOption.LOCAL)
            {
                return KeyPassthroughOption.Local;
            }

            if (passthrough == com.obrotro.wing.types.KeyPassthroughOption.REMOTE)
            {
                return KeyPassthroughOption.Remote;
            }

            throw new ConversionException("Could not convert value '{0}' to ContractKeyPassthroughOption", passthrough);
        }

        /// <summary>
        /// Converts the light wing model for AudioQuality to a contract model for AudioQuality
        /// </summary>
        /// <param name="aq">An instance of the light wing model for AudioQuality</param>
        /// <returns>An instance of a contract model for AudioQuality</returns>
        private static AudioQuality? ConvertAudioQuality(com.obrotro.wing.types.AudioQuality aq)
        {
            if (aq == null)
            {
                return null;
            }

            // OFF is a real value and maps to Off, unlike null, which gives null.
            if (aq == com.obrotro.wing.types.AudioQuality.HIGH)
            {
                return AudioQuality.High;
            }

            if (aq == com.obrotro.wing.types.AudioQuality.MEDIUM)
            {
                return AudioQuality.Medium;
            }

            if (aq == com.obrotro.wing.types.AudioQuality.LOW)
            {
                return AudioQuality.Low;
            }

            if (aq == com.obrotro.wing.types.AudioQuality.OFF)
            {
                return AudioQuality.Off;
            }

            throw new ConversionException("Could not convert value '{0}' to ContractAudioQuality", aq);
        }

        /// <summary>
        /// Converts the light wing model for Bandwidth profile to a contract model for BandwidthProfile
        /// </summary>
        /// <param name="bp">An instance of the light wing model for BandwidthProfile</param>
        /// <returns>An instance of the cotract model for BandwidthProfile</returns>
        private static BandwidthProfile? ConvertBandwidthProfile(com.obrotro.wing.types.BandwidthProfile bp)
        {
            if (bp == null)
            {
                return null;
            }

            // MEDIUM_HIGH has its own member and is not folded into Medium or High.
            if (bp == com.obrotro.wing.types.BandwidthProfile.HIGH)
            {
                return BandwidthProfile.High;
            }

            if (bp == com.obrotro.wing.types.BandwidthProfile.MEDIUM_HIGH)
            {
                return BandwidthProfile.MediumHigh;
            }

            if (bp == com.obrotro.wing.types.BandwidthProfile.MEDIUM)
            {
                return BandwidthProfile.Medium;
            }

            if (bp == com.obrotro.wing.types.BandwidthProfile.LOW)
            {
                return BandwidthProfile.Low;
            }

            throw new ConversionException("Could not convert value '{0}' to ContractBandwidthProfile", bp);
        }

        #endregion

        #region Helpers
        /// <summary>
        /// A safe string conversion for nullable values.
        /// </summary>
        /// <typeparam name="T">The class of valueOrNull</typeparam>
        /// <param name="valueOrNull">The class to convert to a string.</param>
        /// <returns>A string representation of the parameter</returns>
        private static string SafeToString<T>(T valueOrNull) where T : class
        {
            // Null gives null instead of a NullReferenceException from ToString.
            return valueOrNull != null ? valueOrNull.ToString() : null;
        }

        /// <summary>
        /// A safe copy of a list. Since we always have to copy lists for input and output we might as well use a helper method.
        /// </summary>
        /// <typeparam name="T">The type of contained instances in the list.</typeparam>
        /// <param name="list">The list to make a copy of.</param>
        /// <returns>A copy of the parameter</returns>
        private static List<T> CopyList<T>(IEnumerable<T> list)
        {
            // Shallow copy: a new list with the same elements. Null stays null, and an empty input
            // gives a new empty list.
            return list != null ? new List<T>(list) : null;
        }
        #endregion
    }
}
