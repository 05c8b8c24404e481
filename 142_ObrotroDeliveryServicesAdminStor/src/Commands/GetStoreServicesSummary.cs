/*
 * Converts the PowerShell result objects handed to SetResult into StoreSiteSummary models.
 * SetResult walks the results and passes each one to ToStoreSiteSummary. That method reads flat
 * members by name and hands nested data (optimal gateways, generic application options, secure
 * access options, farm sets and gateway keys) to the static helpers below, which read child
 * members the same way. Each finished summary is appended to the single list exposed through
 * StoreSummaries. That list is only ever added to, so the output of every SetResult call on one
 * instance builds up in it.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Management.Automation;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Certificates;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Wing.Model;
    using Obrotro.DeliveryServices.Admin.Wing.PowerShell.Commands;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class GetStoreServicesSummary : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// StoreSummaries hands out this same instance, so a caller holding it sees every summary
        /// added by later SetResult calls.
        /// </summary>
        private readonly List<StoreSiteSummary> storeSummaries = new List<StoreSiteSummary>();
        
        public string CommandText
        {
            get { return "Get-DSStoreServicesSummary"; }
        }

        public List<StoreSiteSummary> StoreSummaries
        {
            get { return this.storeSummaries; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // The early return leaves storeSummaries unchanged, which means it stays empty if
            // nothing has been added before.
            if (!results.HasResult())
            {
                // No result from powershell is not an error.
                return;
            }

            foreach (PSObject psObject in results)
            {
                // Each PSObject yields exactly one summary, kept in result order. If conversion of
                // one object throws, the summaries already added stay in the list.
                StoreSiteSummary storeSiteSummary = ToStoreSiteSummary(psObject);
                this.storeSummaries.Add(storeSiteSummary);
            }
        }

        private static StoreSiteSummary ToStoreSiteSummary(PSObject psObject)
        {
            // The certificates are read up front so that a missing one becomes a null Certificate
            // rather than a Certificate wrapping null.
            X509Certificate2 stsTokenCertificate = psObject.GetCertificateMemberValue("ServiceTokenCertificate");
            X509Certificate2 iISCertificate = psObject.GetCertificateMemberValue("IISCertificate");
            // Most members map by the same name, but two do not: IsPnaSupportEnabled reads
            // "IsPNASupportEnabled" and X1NativeEndpointSite reads "WebUIEndpointSite". These
            // strings must keep matching the members on the PowerShell object.
            StoreSiteSummary storeSiteSummary = new StoreSiteSummary
                                                    {
                                                        Url = psObject.GetStringMemberValue("Url"),
                                                        IISSiteDetails = IISUtils.GetIISSiteDetails(psObject),
                                                        IISCertificate = iISCertificate == null ? null : new Certificate(iISCertificate),
                                                        ServiceId = psObject.GetStringMemberValue("ServiceId"),
                                                        ServiceTokenCertificate = stsTokenCertificate == null ? null : new Certificate(stsTokenCertificate),
                                                        ServiceTokenCertificateId = psObject.GetStringMemberValue("ServiceTokenCertificateId"),
                                                        IsApplicationSyncEnabled = psObject.GetBoolMemberValue("IsApplicationSyncEnabled"),
                                                        GenericApplicationsOptions = GetGenericApplicationsOptions(psObject),
                                                        SecureAccessOptions = GetSecureAccessOptions(psObject),
                                                        UseHttps = psObject.GetBoolMemberValue("UseHttps"),
                                                        IsPnaSupportEnabled = psObject.GetBoolMemberValue("IsPNASupportEnabled"),
                                                        IsKerberosDelegationEnabled = psObject.GetBoolMemberValue("IsKerberosDelegationEnabled"),
                                                        IsLockedDown = psObject.GetBoolMemberValue("IsLockedDown"),
                                                        IsAnonymous = psObject.GetBoolMemberValue("IsAnonymous"),
                                                        X1NativeEndpointSite = psObject.GetStringMemberValue("WebUIEndpointSite"),
                                                        AuthServiceSiteId = psObject.GetLongMemberValue("AuthServiceSiteId"),
                                                        OptimalGateways = GetOptimalGateways(psObject),
                                                        AuthServiceVirtualPath = psObject.GetStringMemberValue("AuthServiceVirtualPath")
                                                    };

            // Farmsets and GatewayKeys are filled after construction with AddRange, so the model
            // must already hold non-null lists for them. The farm sets here come from
            // WingPowerShellHelper.GetFarmSets, not from the GetFarmSets in this class.
            storeSiteSummary.Farmsets.AddRange(WingPowerShellHelper.GetFarmSets(psObject));
            storeSiteSummary.GatewayKeys.AddRange(GetGatewayKeys(psObject));
            
            return storeSiteSummary;
        }

        public static List<OptimalGateway> GetOptimalGateways(PSObject psObject)
        {
            // A null "OptimalGateways" member gives an empty list. Each entry is iterated as a
            // PSObject that carries the gateway members read below.
            dynamic optimalGateways = psObject.GetMemberValue("OptimalGateways");
            List<OptimalGateway> opGatewayList = new List<OptimalGateway>();
            if (optimalGateways != null)
            {
                foreach (PSObject opGatewayEntity in optimalGateways)
                {
                    var opGateway = new OptimalGateway
                    {
                        Name = opGatewayEntity.GetStringMemberValue("GatewayName"),
                        StasUseLoadBalancing = opGatewayEntity.GetBoolMemberValue("StasUseLoadBalancing"),
                        StasBypassDuration = TimeSpan.Parse(opGatewayEntity.GetStringMemberValue("StasBypassDuration")),
                        EnableSessionReliability = opGatewayEntity.GetBoolMemberValue("EnableSessionReliability"),
                        UseTwoTickets = opGatewayEntity.GetBoolMemberValue("UseTwoTickets"),
                        EnabledOnDirectAccess = opGatewayEntity.GetBoolMemberValue("EnabledOnDirectAccess")
                    };
                    List<string> farms = getFarms(opGatewayEntity);
                    // Farm names are copied only when the gateway lists at least one.
                    if (!farms.IsNullOrEmpty())
                    {
                        opGateway.Farms.AddRange(farms);
                    }

                    // Hostnames and STA URLs are copied in the order their members return them.
                    opGateway.Hostnames.AddRange(getHostNames(opGatewayEntity));
                    opGateway.StaUrls.AddRange(getSecureTicketAuthorityUrls(opGatewayEntity));

                    opGatewayList.Add(opGateway);
                    
                }
            }

            return opGatewayList;
        }

        /// <summary>
        /// Builds one Farmset from an element of "Farmsets": first its name, then its optional
        /// settings, then its farms through GetFarms.
        /// </summary>
        private static Farmset GetFarmSet(PSObject psObject)
        {
            var farmSet = new Farmset
            {
                Name = psObject.GetStringMemberValue("Name")
            };
            farmSet.FarmsetSettings = GetFarmsetSettings(psObject);
            farmSet.Farms.AddRange(GetFarms(psObject));

            return farmSet;
        }

        private static FarmsetSettings GetFarmsetSettings(PSObject psObject)
        {
            PSObject farmsetSettingsObject = (PSObject)psObject.GetMemberValue("FarmsetSettings");
            // A missing "FarmsetSettings" member leaves Farmset.FarmsetSettings null rather than
            // filled with defaults.
            if (farmsetSettingsObject == null)
            {
                return null;
            }

            var farmsetSettings = new FarmsetSettings
            {
                CommunicationTimeout = farmsetSettingsObject.GetIntMemberValue("CommunicationTimeout"),
                ConnectionTimeout = farmsetSettingsObject.GetIntMemberValue("ConnectionTimeout"),
                EnableFileTypeAssociation = farmsetSettingsObject.GetBoolMemberValue("EnableFileTypeAssociation"),
                MultiFarmAuthenticationMode = farmsetSettingsObject.GetStringMemberValue("MultiFarmAuthenticationMode"),
                PooledSockets = farmsetSettingsObject.GetBoolMemberValue("PooledSockets"),
                ServerCommunicationAttempts = farmsetSettingsObject.GetIntMemberValue("ServerCommunicationAttempts")
            };

            return farmsetSettings;
        }

        public static List<Farmset> GetFarmSets(PSObject psObject)
        {
            dynamic farmsetsObject = psObject.GetMemberValue("Farmsets");
            // Each element is cast to PSObject and converted right away because of ToList, so a
            // bad element throws here and not at some later enumeration.
            var farmsets = ((IEnumerable<object>)farmsetsObject).Select(farmset => GetFarmSet((PSObject)farmset)).ToList();

            return farmsets;
        }

        private static List<FarmSettings> GetFarms(PSObject psObject)
        {
            dynamic wingFarmsObject = psObject.GetMemberValue("Farms");
            // Cast<PSObject> needs every element to be a PSObject; any other element throws
            // InvalidCastException while ToList enumerates.
            var wingFarms = ((IEnumerable)wingFarmsObject).Cast<PSObject>().Select(farm => GetFarm(farm)).ToList();
            
            return wingFarms;
        }

        private static FarmSettings GetFarm(PSObject wingFarm)
        {
            var farm = new FarmSettings();
            
            dynamic serversObjectArray = wingFarm.GetMemberValue("Servers");
            // A null "Servers" member leaves farm.Servers empty. Otherwise each server object is
            // stored as its ToString text.
            if (serversObjectArray != null)
            {
                farm.Servers.AddRange(((IEnumerable<object>)serversObjectArray).Select(server => server.ToString()).ToList());
            }

            farm.FarmName = wingFarm.GetStringMemberValue("FarmName");
            // Ports are read as ints and stored as strings, so a ServicePort of 443 becomes "443".
            // SslRelayPort is handled the same way.
            farm.Port = wingFarm.GetIntMemberValue("ServicePort").ToString();
            // transport type
            farm.TransportType = wingFarm.GetEnumValue<XmlServiceTransport>("TransportType");
            farm.SSLRelayPort = wingFarm.GetIntMemberValue("SslRelayPort").ToString();
            // allfailedbypassduration
            farm.AllFailedBypassDuration = wingFarm.GetIntMemberValue("AllFailedBypassDuration");
            farm.BypassDuration = wingFarm.GetIntMemberValue("BypassDuration");
            farm.MaxFailedServersPerRequest = wingFarm.GetIntMemberValue("MaxFailedServersPerRequest");
            farm.TicketTimeToLive = wingFarm.GetIntMemberValue("TicketTimeToLive");
                
            // The farm type is used only to choose the Platform through Platform.ForFarmType.
            FarmType ft = wingFarm.GetEnumValue<FarmType>("FarmType");
            farm.Platform = Platform.ForFarmType(ft);

            farm.LoadBalance = wingFarm.GetBoolMemberValue("LoadBalance");
            return farm;
        }
        
        /// <summary>
        /// This helper and the three after it each read a string collection member by name and
        /// return it as a new list.
        /// </summary>
        public static List<string> getHostNames(PSObject psObject)
        {
            return psObject.GetMemberValues<string>("Hostnames").ToList();
        }
        
        public static List<string> getSecureTicketAuthorityUrls(PSObject psObject)
        {
            return psObject.GetMemberValues<string>("StaUrls").ToList();
        }
        
        public static List<string> getFarms(PSObject psObject)
        {
            return psObject.GetMemberValues<string>("Farms").ToList();
        }

        public static List<string> GetGatewayKeys(PSObject psObject)
        {
            return psObject.GetMemberValues<string>("GatewayKeys").ToList();
        }

        private static GenericApplicationsOptions GetGenericApplicationsOptions(PSObject psObject)
        {
            // All three entries come from flat members of the store object. Each is a pair of an
            // enabled flag and a delivery option, both named after the application.
            return new GenericApplicationsOptions
                       {
                           GoToMeeting = GetGenericApplicationOptions(psObject, "IsGoToMeetingEnabled", "GoToMeetingDeliveryOption"),
                           GoToTraining = GetGenericApplicationOptions(psObject, "IsGoToTrainingEnabled", "GoToTrainingDeliveryOption"),
                           GoToWebinar = GetGenericApplicationOptions(psObject, "IsGoToWebinarEnabled", "GoToWebinarDeliveryOption")
                       };
        }

        private static GenericApplicationOptions GetGenericApplicationOptions(PSObject psObject, string enabledMemberName, string deliveryOptionMemberName)
        {
            var genericApplicationDetails = new GenericApplicationOptions
                    {
                        Enabled = psObject.GetBoolMemberValue(enabledMemberName),
                        DeliveryOption = GetDeliveryOption(psObject, deliveryOptionMemberName)
                    };

            return genericApplicationDetails;
        }

        private static GoToMeetingOption GetDeliveryOption(PSObject psObject, string name)
        {
            dynamic deliveryOption = psObject.GetMemberValue(name);
            // Enum.Parse matches by name: a value whose text is "X" maps to GoToMeetingOption.X,
            // and a numeric string maps to that underlying value. A name the enum does not define
            // throws. All three applications share the GoToMeetingOption type.
            return (GoToMeetingOption)Enum.Parse(typeof(GoToMeetingOption), deliveryOption.ToString()); // There doesn't seem to be a neater way to do this!
        }

        private static SecureAccessOptions GetSecureAccessOptions(PSObject psObject)
        {
            var secureAccessOptions = new SecureAccessOptions();

            secureAccessOptions.EnableSecureGateway = psObject.GetBoolMemberValue("IsSecureAccessEnabled");
            secureAccessOptions.Address = psObject.GetStringMemberValue("SecureAccessAddress");
            secureAccessOptions.Port = psObject.GetIntMemberValue("SecureAccessPort");
            // GetSTAUrls is an iterator, so "SecureAccessSTAUrls" is read only when AddRange
            // enumerates it here.
            secureAccessOptions.STAUrls.AddRange(GetSTAUrls(psObject));

            return secureAccessOptions;
        }

        private static IEnumerable<string> GetSTAUrls(PSObject psObject)
        {
            dynamic staUrlsObject = psObject.GetMemberValue("SecureAccessSTAUrls");
            // Each element is converted to string through dynamic binding when it is yielded. An
            // element that cannot convert throws at run time during AddRange.
            foreach (dynamic url in staUrlsObject)
            {
                yield return url;
            }
        }
    }
}
