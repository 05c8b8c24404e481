/*
 * Holds shared names and values for building scout captures: registry paths to read, relative
 * paths of the data-point XML configurations, product and role labels, PowerShell snap-in names
 * and command text, names used in the manifest, CSV formats for registry dumps, and limits for AOT
 * traces. Every member is a compile-time const except psSnapinList, a static readonly array whose
 * elements callers could still overwrite.
 */
namespace Telemetry.ScoutCollector
{
    /// <summary>
    /// Constant strings used for creating scout files
    /// </summary>
    public static class ConstantStrings
    {
        public const string StrRegPS = @"SOFTWARE\Microsoft\PowerShell";
        public const string MachineXML = @"DataPointsConfiguration\MachineDataPoints.xml";
        public const string SiteXML = @"DataPointsConfiguration\SiteDataPoints.xml";
        public const string Scout = "Scout";
        public const string Site = "SiteInfo";
        public const string Local = "Local";
        public const string DDC = "Obrotro RalveVan";
        public const string VDA = "Obrotro Virtual Delivery Agent";
        /// <summary>
        /// Unlike the consts around it, this array is created once when the type initializes;
        /// readonly stops reassignment of the field but not changes to its elements, and every
        /// reader would see such a change.
        /// </summary>
        public readonly static string[] psSnapinList = (new string[] { "Obrotro.Broker.Admin.V2", "Obrotro.Configuration.Admin.V2", "Obrotro.Monitor.Admin.V1", "Obrotro.Host.Admin.V2" });
        public const string StrGetUninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// Command prefix only: a registry path has to be appended, after a separating space,
        /// before the text runs as PowerShell.
        /// </summary>
        public const string getReg = "Get-ChildItem -path";
        /// <summary>
        /// Joins the WMI host name and domain with a dot and pipes the result through Out-String,
        /// so the output text may carry a trailing newline that callers need to trim.
        /// </summary>
        public const string getFQDN = "(Get-WmiObject win32_computersystem).DNSHostName+\".\"+(Get-WmiObject win32_computersystem).Domain | Out-String";

        public const string manifestTag = "ScoutCaptureInfo";
        public const string strUser = "ScoutUser";
        public const string strName = "Name";
        public const string strLocal = "Local";
        public const string strComputer = "Computer";
        public const string strDate = "Date";
        public const string strUtcDate = "UTCDate";
        /// <summary>
        /// Custom .NET format with a literal Z; it does no conversion itself, so the value
        /// formatted with it must already be a UTC time.
        /// </summary>
        public const string strUtcDateFormat = "yyyy-MM-ddTHH:mm:ssZ";
        /// <summary>
        /// Composite format for string.Format with 12-hour hours (hh) and the AM/PM designator
        /// (tt), unlike the 24-hour UTC format above.
        /// </summary>
        public const string strDateFormat = "{0:MM/dd/yyyy hh:mm:ss tt}";
        public const string strManifest = "Manifest.xml";

        /// <summary>
        /// Header and row format of the registry CSV; each row fills five quoted fields in the same
        /// order as the header.
        /// </summary>
        public const string StrRegistryHeaderFormat = "\"RegistryPath\",\"Path\",\"Name\",\"Kind\",\"Value\"";
        public const string StrRegistryEntryFormat = "\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\"";
        // strings for manifest
        public const string strProduct = "Product";
        public const string productValue = "RalveVan";
        public const string strXDRole = "XD.Role";
        public const string strReason = "Reason";
        public const string strCallHome = "CallHome";
        public const string strCdfTrace = "cdf_trace";
        public const string strRole = "Role";
        public const string strVdaRole = "VDA";
        public const string strDdcRole = "Controller";
        public const string strXDSite = "RalveVanSite";
        public const string strXDSiteName = "XD.DDC.SiteName";
        public const string strVersion = "Version";
        public const string strXDVersion = "XD.DDC.Version";
        /// <summary>
        /// PowerShell pipelines (gwmi is the Get-WmiObject alias) that keep only the listed
        /// properties of the WMI class.
        /// </summary>
        public const string strMachineOSInfo = "gwmi win32_operatingsystem |select Caption, Version, Buildnumber";
        public const string strMachineSysInfo = "gwmi Win32_ComputerSystem |select Name, Domain, Manufacturer, Model";
        public const string strScoutVersion = "ScoutVersion";
        public const string strProductVersion = "ProductVersion";
        public const string strXDConfigId = "XD.DDC.ConfigGroupID";
        public const string strUuid = "UUID";
        //AOT
        public const double AOTTraceAgeLimit = 700000;
        public const uint AOTTraceSizeLimitInMB = 100;
        public const string AOTTraceFileNameWithoutExtension = "AOTTrace";
        public const string AOTTraceFolderName = "AOTTraces";
        /// <summary>
        /// Relative path written with escaped backslashes rather than as a verbatim string; it has
        /// no root, so callers combine it with a base folder.
        /// </summary>
        public const string AOTTraceHomeLocal = "Obrotro\\TelemetryService\\ObrotroAOT";
    }
}
