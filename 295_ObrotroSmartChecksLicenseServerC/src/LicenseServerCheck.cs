/*
 * Defines the three-state result used by every license server check and the record that collects
 * all check statuses and the details gathered along the way, such as ports, versions and expired
 * license text.
 */
using Obrotro.SmartChecks.Core;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Obrotro.SmartChecks.LicenseServerCheck
{
    /// <summary>
    /// INTERRUPTED is 0, the enum default, so any status a check never reached reads as
    /// INTERRUPTED. The checks also set it explicitly before they start.
    /// </summary>
    public enum LSCheckStatus
    {
        INTERRUPTED = 0,
        PASSED = 1,
        FAILED = 2
    }

    /// <summary>
    /// Filled in by LicenseServerCheck and returned as its data. String fields stay null and
    /// numbers stay 0 until the check that owns them succeeds.
    /// </summary>
    public class PayloadData
    {
        public LSCheckStatus GetSiteInfoStatus { get; set; }
        public LSCheckStatus CheckFireWallStatus { get; set; }
        public LSCheckStatus CheckServiceStatus { get; set; }
        public LSCheckStatus CheckVendorDaemonStatus { get; set; }
        public LSCheckStatus CheckTimeDiffStatus { get; set; }
        public LSCheckStatus PingLSStatus { get; set; }
        public LSCheckStatus WSLPortStatus { get; set; }
        public LSCheckStatus LSPortStatus { get; set; }
        public LSCheckStatus CheckGracePeriodStatus { get; set; }
        public LSCheckStatus CheckServiceRunAsLocalServiceStatus { get; set; }
        public LSCheckStatus CheckOptFileStatus { get; set; }
        public LSCheckStatus CheckCertInstalledStatus { get; set; }
        public LSCheckStatus CheckSADateExpiredStatus { get; set; }
        public LSCheckStatus CheckLSVersionStatus { get; set; }
        public int WSLSPort { get; set; }
        public int LSPort { get; set; }
        public int GraceHoursLeft { get; set; }
        public int TimeDelta { get; set; }
        public string LSName { get; set; }
        public string ServiceName { get; set; }
        public string StartName { get; set; }
        public string AbnormalPortListInFireWall { get; set; }
        public string AbnormalServicePortList { get; set; }
        public string ExpiredLicenseInfo { get; set; }
        public string LatestLSVersion { get; set; }
        public string InstalledVersion { get; set; }
    }
}
