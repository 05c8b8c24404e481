/*
 * Central settings for the telemetry service, shared through the single Current instance. Fixed
 * values such as pipe names and product keys are returned directly. Host names, schedule and
 * feature switches are read from local-machine registry values on every access, with a default
 * when a value is absent. Service URLs are built from hosts that an optional CisApiHostParameter
 * can override; for the known hosts, setting it also redirects the matching auth and cloud auth
 * hosts.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Telemetry
{
    public class Configuration
    {
        /// <summary>
        /// One shared instance, so a value assigned to CisApiHostParameter is seen by every later
        /// URL lookup.
        /// </summary>
        public static readonly Configuration Current = new Configuration();

        /// <summary>
        /// When null, the API and auth hosts come from the registry; when set, it replaces the API
        /// host outright.
        /// </summary>
        public string CisApiHostParameter { get; set; }

        public List<string> SystemInfoCsvHeader
        {
            get
            {
                // A new list is built on each call, so a caller can change its copy without
                // affecting others; the order here is the CSV column order, ending with Modules.
                return new List<string>()
                {
                    "Caption",
                    "CommandLine",
                    "CreationClassName",
                    "CreationDate",
                    "CSCreationClassName",
                    "CSName",
                    "Description",
                    "ExecutablePath",
                    "ExecutionState",
                    "Handle",
                    "HandleCount",
                    "InstallDate",
                    "KernelModeTime",
                    "MaximumWorkingSetSize",
                    "MinimumWorkingSetSize",
                    "Name",
                    "OSCreationClassName",
                    "OSName",
                    "OtherOperationCount",
                    "OtherTransferCount",
                    "PageFaults",
                    "PageFileUsage",
                    "ParentProcessId",
                    "PeakPageFileUsage",
                    "PeakVirtualSize",
                    "PeakWorkingSetSize",
                    "Priority",
                    "PrivatePageCount",
                    "ProcessId",
                    "QuotaNonPagedPoolUsage",
                    "QuotaPagedPoolUsage",
                    "QuotaPeakNonPagedPoolUsage",
                    "QuotaPeakPagedPoolUsage",
                    "ReadOperationCount",
                    "ReadTransferCount",
                    "SessionId",
                    "Status",
                    "TerminationDate",
                    "ThreadCount",
                    "UserModeTime",
                    "VirtualSize",
                    "WindowsVersion",
                    "WorkingSetSize",
                    "WriteOperationCount",
                    "WriteTransferCount",
                    "Modules"
                };
            }
        }

        public string NewtonsoftJsonName
        {
            get { return "Newtonsoft.Json"; }
        }

        public string NewtonsoftJsonVersion
        {
            get { return "12.0.0.0"; }
        }

        public string NewtonsoftJsonToken
        {
            get { return "30ad4fe6b2a6aeed"; }
        }

        public string TelemetryServiceNamedPipeName
        {
            get { return "ObrotroTelemetryNamedPipe"; }
        }

        public string AotProcessNamedPipeName
        {
            get { return "ObrotroTelemetryAOTNamedPipe"; }
        }

        public string AnalyticsQueryProxyNamedPipeName
        {
            get { return "ObrotroAnalyticsQueryServer"; }
        }

        /// <summary>
        /// Taken from the assembly that holds this class, so it follows that assembly's version.
        /// </summary>
        public Version TelemetryServiceVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        private string CisTalkbackHost
        {
            // The talkback host is read only from the registry; CisApiHostParameter does not
            // change it.
            get { return RegistryHelpers.GetString("HKLM:Software\\Obrotro\\Telemetry[TalkbackHost]", "rttf.example"); }
        }
        private string CisAuthHostParameter
        {
            get
            {
                // Maps each of the three known API host values to its matching auth host; any
                // other value, including null, gives null so CisAuthHost falls back to the
                // registry.
                switch (CisApiHostParameter)
                {
                    case "rttf.example":
                        return "cis.example";
                    case "rttf-daily.example":
                        return "cis-daily.example";
                    case "rttf-staging.example":
                        return "cis-staging.example";
                    default:
                        return null;
                }
            }
        }
        private string CisAuthHost
        {
            // Order of precedence: a host derived from CisApiHostParameter, then the AuthHost
            // registry value, then the built-in default.
            get { return CisAuthHostParameter ?? RegistryHelpers.GetString("HKLM:Software\\Obrotro\\Telemetry[AuthHost]", "cis.example"); }
        }
        private string CisApiHost
        {
            get { return CisApiHostParameter ?? RegistryHelpers.GetString("HKLM:Software\\Obrotro\\Telemetry[ApiHost]", "rttf.example"); }
        }
        private string CloudAuthHostParameter
        {
            get
            {
                // Keyed on CisApiHost rather than on the parameter, so a host that came from the
                // registry also picks its cloud auth host; the daily and staging hosts share one
                // cloud host.
                switch (CisApiHost)
                {
                    case "rttf.example":
                        return "cis-cloud.example";
                    case "rttf-daily.example":
                        return "cis-cloud-staging.example";
                    case "rttf-staging.example":
                        return "cis-cloud-staging.example";
                    default:
                        return null;
                }
            }
        }
        private string CloudAuthHost
        {
            get 
            {
                var cloudHost = CloudAuthHostParameter;
                // An API host outside the three known ones, for example a custom host in the
                // registry, gets the default cloud auth host.
                return cloudHost == null ? "cis-cloud.example" : cloudHost;
            }
        }

        public string CisApiUrl
        {
            get { return "https://" + CisApiHost + "/"; }
        }

        public string CisAuthUrl
        {
            get { return "https://" + CisAuthHost + "/auth/api/create_identity/"; }
        }
        public string CisUploadAnalysisUrl
        {
            // Contains a {0} placeholder, so callers must fill it with string.Format before use.
            get { return "https://" + CisAuthHost + "/analysis/upload_overview/{0}/"; }
        }
        public string CloudAuthHostUrl
        {
            get { return "https://" + CloudAuthHost + "/generateRttfUploadToken/"; }
        }
        public string CisProductKey
        {
            get { return "PRODUCT_KEY_PLACEHOLDER"; } // CAS CIS product key
        }

        public string CEIPProductKey
        {
            get { return "CEIP_PRODUCT_KEY_PLACEHOLDER"; } // CAS CIS CEIP key
        }

        public string CisTalkbackUrl
        {
            get { return "https://" + CisTalkbackHost + "/feeds/api/"; }
        }

        public int StoreFrontLogsAgeLimit
        {
            get
            {
                return RegistryHelpers.Get<int>("HKLM:Software\\Obrotro\\Telemetry[StoreFrontLogsAgeLimit]", 90);
            }
        }

        public DayOfWeek ScheduledUploadDayOfWeek
        {
            get
            {
                try
                {
                    // Any failure reading or converting the value, as well as a missing value,
                    // yields Sunday.
                    return RegistryHelpers.Get("HKLM:Software\\Obrotro\\Telemetry[CallHomeDayOfWeek]", DayOfWeek.Sunday);
                }
                catch (Exception)
                {
                    return DayOfWeek.Sunday;
                }
            }
        }

        public int ScheduledUploadFrequency
        {
            get
            {
                try
                {
                    var frequency = RegistryHelpers.Get("HKLM:Software\\Obrotro\\Telemetry[CallHomeUploadFrequency]", 7);

                    // Only 1 and 7 are accepted; any other stored number, for example 3, becomes
                    // 7, as does a read failure.
                    switch (frequency)
                    {
                        case 1:
                            frequency = 1; break;
                        case 7:
                            frequency = 7; break;
                        default:
                            frequency = 7; break;
                    }

                    return frequency;
                }
                catch (Exception)
                {
                    return 7;
                }
            }
        }

        public TimeSpan ScheduledUploadTime
        {
            get
            {
                // The value is in minutes, so the default of 180 gives a TimeSpan of 3 hours.
                return TimeSpan.FromMinutes(RegistryHelpers.Get("HKLM:Software\\Obrotro\\Telemetry[CallHomeTimeOfDay]", 180));
            }
        }

        public bool IsTalkbackEnabled
        {
            get
            {
                // Off unless the registry holds a non-zero value, whereas site aggregation and
                // parallel collection below default to on.
                return RegistryHelpers.Get("HKLM:Software\\Obrotro\\Telemetry[EnableTalkback]", 0) != 0;
            }
        }

        public string AppendHeaders
        {
            get
            {
                return RegistryHelpers.GetString("HKLM:Software\\Obrotro\\Telemetry[AppendHeaders]");
            }
        }

        public bool IsSiteAggregationEnabled
        {
            get { return RegistryHelpers.Get("HKLM:Software\\Obrotro\\Telemetry[EnableSiteAggregation]", 1) != 0; }
        }

        public bool IsStreamingEnabled
        {
            // Read from its own registry value, separate from the Streaming switch in
            // CeipConfiguration.
            get { return RegistryHelpers.Get("HKLM:Software\\Obrotro\\Telemetry[EnableStreaming]", 0) != 0; }
        }

        public string DefaultListen
        {
            get
            {
                try
                {
                    // The default "{}" is an empty JSON object, and it is also returned when
                    // reading fails.
                    return RegistryHelpers.Get<string>(@"HKLM:Software\Obrotro\Telemetry[DefaultListen]", "{}");
                }
                catch (Exception)
                {
                    return "{}";
                }
            }
        }

        public string DefaultCollect
        {
            get
            {
                try
                {
                    return RegistryHelpers.Get<string>(@"HKLM:Software\Obrotro\Telemetry[DefaultCollect]", "{}");
                }
                catch (Exception)
                {
                    return "{}";
                }
            }
        }

        public bool IsParallelCollectionEnabled
        {
            get
            {
                return RegistryHelpers.Get("HKLM:Software\\Obrotro\\Telemetry[EnableParallelCollection]", 1) != 0;
            }
        }

        public string AnalyticsProxyAddress
        {
            get { return "net.pipe://localhost/Obrotro/Analytics/ProxyPipe"; }
        }
    }
}
