using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Private.Properties {
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class MPSSourceImplResources {
        #region Private Fields

        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        #endregion

        internal MPSSourceImplResources() {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    ResourceManager manager = new ResourceManager("Private.Properties.MPSSourceImplResources", typeof(MPSSourceImplResources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string LeasingModePreventingLaunch {
            get {
                return ResourceManager.GetString("LeasingModePreventingLaunch", resourceCulture);
            }
        }

        public static string MPSFarmFacade_Config_Log_InvalidFarmConfig {
            get {
                return ResourceManager.GetString("MPSFarmFacade.Config.Log.InvalidFarmConfig", resourceCulture);
            }
        }

        public static string MPSFarmFacade_InternalException_CredentialsNeeded {
            get {
                return ResourceManager.GetString("MPSFarmFacade.InternalException.CredentialsNeeded", resourceCulture);
            }
        }

        public static string MPSFarmFacade_InternalException_InternalError {
            get {
                return ResourceManager.GetString("MPSFarmFacade.InternalException.InternalError", resourceCulture);
            }
        }

        public static string MPSFarmFacade_InternalException_InvalidKeystore {
            get {
                return ResourceManager.GetString("MPSFarmFacade.InternalException.InvalidKeystore", resourceCulture);
            }
        }

        public static string MPSFarmFacade_InternalException_NoTicketTag {
            get {
                return ResourceManager.GetString("MPSFarmFacade.InternalException.NoTicketTag", resourceCulture);
            }
        }

        public static string MPSFarmFacade_InternalException_XmlParserErrorNoDtd {
            get {
                return ResourceManager.GetString("MPSFarmFacade.InternalException.XmlParserErrorNoDtd", resourceCulture);
            }
        }

        public static string MPSFarmFacade_VdaLogonData_NotAccepted {
            get {
                return ResourceManager.GetString("MPSFarmFacade.VdaLogonData.NotAccepted", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_AccessStatusCodeConversionFailed {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.AccessStatusCodeConversionFailed", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_AllXMLServicesFailed {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.AllXMLServicesFailed", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_AllXMLServicesFailedLeasing {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.AllXMLServicesFailedLeasing", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_ErrorRetrievingAccountInfo {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.ErrorRetrievingAccountInfo", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_LaunchNotLicensed {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.LaunchNotLicensed", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_LogInLicenseError {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.LogInLicenseError", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_MoreThanOneServerAddressReturned {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.MoreThanOneServerAddressReturned", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_NoServerAddressReturned {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.NoServerAddressReturned", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_NoUDPAddressReturned {
            get {
                return ResourceManager.GetString("MPSFarmFacade_XMLService_Log_NoUDPAddressReturned", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_NoXMLServicesContacted {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.NoXMLServicesContacted", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_PartialEnumeration {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.PartialEnumeration", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_UnrecognisedUDPAddressPreference {
            get {
                return ResourceManager.GetString("MPSFarmFacade_XMLService_Log_UnrecognisedUDPAddressPreference", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_RequiredZonesFailedOrMissingFromConfiguration {
            get {
                return ResourceManager.GetString("MPSFarmFacade_XMLService_Log_RequiredZonesFailedOrMissingFromConfiguration", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_UnsupportedAddressReturned {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.UnsupportedAddressReturned", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_WorkspaceControlNotLicensed {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.WorkspaceControlNotLicensed", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_XmlServiceCorruptXA65Icon {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.XmlServiceCorruptXA65Icon", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_XmlServiceFailed {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.XmlServiceFailed", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_XMLServiceFailedHealthCheck {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.XMLServiceFailedHealthCheck", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_XMLServiceFailedHealthCheckWithDetails {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.XMLServiceFailedHealthCheckWithDetails", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_XMLServicePassedHealthCheck {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.XMLServicePassedHealthCheck", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_XmlServiceTried {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.XmlServiceTried", resourceCulture);
            }
        }

        public static string MPSFarmFacade_XMLService_Log_XmlServiceTriedLeasing {
            get {
                return ResourceManager.GetString("MPSFarmFacade.XMLService.Log.XmlServiceTriedLeasing", resourceCulture);
            }
        }

        public static string MPSLaunch_Launch_LaunchedDisabledApp {
            get {
                return ResourceManager.GetString("MPSLaunch.Launch.LaunchedDisabledApp", resourceCulture);
            }
        }

        public static string MPSLaunch_Launch_LaunchReferencesNotSupported {
            get {
                return ResourceManager.GetString("MPSLaunch.Launch.LaunchReferencesNotSupported", resourceCulture);
            }
        }

        public static string MPSLaunch_Launch_TicketingNotSupported {
            get {
                return ResourceManager.GetString("MPSLaunch.Launch.TicketingNotSupported", resourceCulture);
            }
        }

        public static string MPSSource_AppData_SessionWithNoApp {
            get {
                return ResourceManager.GetString("MPSSource.AppData.SessionWithNoApp", resourceCulture);
            }
        }
    }
}
