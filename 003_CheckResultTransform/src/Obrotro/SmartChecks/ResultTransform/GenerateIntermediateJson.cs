/*
 * PowerShell cmdlet that writes mock check-result JSON files for one machine type. ProcessRecord
 * runs three steps in a fixed order. First, initialize deserializes the embedded issue catalogue
 * into alertDetails and sets the output folder. Next, generateData picks the checks for
 * MachineType, and mockData builds one OriginalResult per check from a random, non-repeating set
 * of catalogue issues. Finally, saveToFile writes each buffered result under its file name.
 */
using System;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Management.Automation;
using Newtonsoft.Json;
using System.Security.Principal;
using System.Text.RegularExpressions;
namespace Obrotro.SmartChecks.ResultTransform
{
    [Cmdlet(VerbsLifecycle.Invoke, "GenerateIntermediateJson")]
    public class GenerateIntermediateJson : Cmdlet
    {
        

        private string _machineType;
        private const string DDC_CONFIGURATION_CHECK = "DDC Configuration Check";
        private const string SITE_HEALTH_CHECK = "Site Health Check";
        private const string VDA_HEALTH_CHECK = "VDA Health Check";
        private const string STOREFRONT_CHECK = "StoreFront Check";
        private const string LICENSESERVER_CHECK = "LicenseServer Check";

        /// <summary>
        /// Collected results keyed by output file name; Dictionary.Add throws on a repeated key, so
        /// each check can be mocked only once per invocation (the DDC path adds two different
        /// files).
        /// </summary>
        private Dictionary<string,OriginalResult> dicOriginalResult = new Dictionary<string, OriginalResult>();
        /// <summary>
        /// Per-check caps on alert count; each cap is also the range of catalogue positions that
        /// mockData draws from for that check.
        /// </summary>
        private readonly int MAX_ALERT_SIZE_DDC_CONFIGURATION_CHECK = 14;
        private readonly int MAX_ALERT_SIZE_VDA_HEALTH_CHECK = 14;
        private readonly int MAX_ALERT_SIZE_SITE_HEALTH_CHECK = 469;
        private readonly int MAX_ALERT_SIZE_STOREFRONT_CHECK = 13;
        private readonly int MAX_ALERT_SIZE_LICENSESERVER_CHECK = 6;
        private string jsonStorePath;
        private int _alertSize;
       
        /// <summary>
        /// Requested number of alerts: -1 requests the full cap of each check, and other values are
        /// capped at the check's maximum.
        /// </summary>
        [Parameter(Mandatory = false, Position = 0)]
        public int AlertSize
        {
            get { return _alertSize; }
            set
            {
                _alertSize = value;
            }
        }

        /// <summary>
        /// Selects the checks to mock, matched case-insensitively in generateData, and is copied as
        /// the single xdRoles entry of each result; ToLower is called on it, so it has to be
        /// supplied.
        /// </summary>
        [Parameter(Mandatory = false, Position = 1)]
        public string MachineType 
        { 
            get 
            {
                return _machineType;
            }
            set
            {
                _machineType = value;
            }
        }

        private AlertDetails alertDetails;

        protected override void ProcessRecord()
        {
            // Order matters: generation reads alertDetails set by initialize, and saving writes
            // only what generation collected.
            initialize();
            generateData();
            saveToFile();
        }

        private void generateDataForVDA()
        {
            if (AlertSize == -1)
            {
                mockData(VDA_HEALTH_CHECK, MAX_ALERT_SIZE_VDA_HEALTH_CHECK, "VDAHealthCheckMockResult.json",
                    MAX_ALERT_SIZE_VDA_HEALTH_CHECK);
                return;
            }
            
            // With a cap of 14, AlertSize 20 gives 14 alerts and AlertSize 5 gives 5.
            mockData(VDA_HEALTH_CHECK, AlertSize > MAX_ALERT_SIZE_VDA_HEALTH_CHECK ? MAX_ALERT_SIZE_VDA_HEALTH_CHECK:AlertSize, "VDAHealthCheckMockResult.json",
                MAX_ALERT_SIZE_VDA_HEALTH_CHECK);
        }

        private void generateDataForStoreFront()
        {
            if (AlertSize == -1)
            {
                mockData(STOREFRONT_CHECK, MAX_ALERT_SIZE_STOREFRONT_CHECK, "StoreFrontCheckMockResult.json",
                     MAX_ALERT_SIZE_STOREFRONT_CHECK);
                return;
            }

            mockData(STOREFRONT_CHECK, AlertSize > MAX_ALERT_SIZE_STOREFRONT_CHECK ? MAX_ALERT_SIZE_STOREFRONT_CHECK : AlertSize, "StoreFrontCheckMockResult.json",
                MAX_ALERT_SIZE_STOREFRONT_CHECK);
        }

        private void generateDataForLicenseServer()
        {
            if (AlertSize == -1)
            {
                mockData(LICENSESERVER_CHECK, MAX_ALERT_SIZE_LICENSESERVER_CHECK, "LicenseServerCheckMockResult.json",
                     MAX_ALERT_SIZE_LICENSESERVER_CHECK);
                return;
            }

            mockData(LICENSESERVER_CHECK, AlertSize > MAX_ALERT_SIZE_LICENSESERVER_CHECK ? MAX_ALERT_SIZE_LICENSESERVER_CHECK : AlertSize, "LicenseServerCheckMockResult.json",
                MAX_ALERT_SIZE_LICENSESERVER_CHECK);
        }

        private void generateDataForDDC()
        {
            if(AlertSize == -1)
            {
                mockData(DDC_CONFIGURATION_CHECK, MAX_ALERT_SIZE_DDC_CONFIGURATION_CHECK, "DDCConfigurationCheckMockResult.json",
                    MAX_ALERT_SIZE_DDC_CONFIGURATION_CHECK);
                mockData(SITE_HEALTH_CHECK, MAX_ALERT_SIZE_SITE_HEALTH_CHECK, "SiteHealthCheckMockResult.json",
                    MAX_ALERT_SIZE_SITE_HEALTH_CHECK);
                return;
            }
            // Random.Next excludes its upper bound, so the configuration check gets 1 to
            // min(AlertSize, 14) - 1 alerts: AlertSize 30 may draw 9, leaving 21 for the site
            // health check, which is capped at 469. With AlertSize 1, Next(1, 1) returns 1 and
            // nothing is left over.
            int ranDDCConfigCheckSize = new Random().Next(1, MAX_ALERT_SIZE_DDC_CONFIGURATION_CHECK > AlertSize ? AlertSize : MAX_ALERT_SIZE_DDC_CONFIGURATION_CHECK);
            int restOfTheAlertSize = AlertSize - ranDDCConfigCheckSize;
            int siteHealhCheckSize = restOfTheAlertSize > 0 ? restOfTheAlertSize > MAX_ALERT_SIZE_SITE_HEALTH_CHECK ? MAX_ALERT_SIZE_SITE_HEALTH_CHECK : restOfTheAlertSize : 0;
            mockData(DDC_CONFIGURATION_CHECK, ranDDCConfigCheckSize, "DDCConfigurationCheckMockResult.json",
                    MAX_ALERT_SIZE_DDC_CONFIGURATION_CHECK);
            // Only the configuration-check file is produced when the draw used up the whole
            // AlertSize.
            if (siteHealhCheckSize <= 0)return;
            mockData(SITE_HEALTH_CHECK, siteHealhCheckSize, "SiteHealthCheckMockResult.json",
                    MAX_ALERT_SIZE_SITE_HEALTH_CHECK);
        }

        /// <summary>
        /// Builds one OriginalResult for checkName with alertSize alerts chosen from maxSize
        /// catalogue positions, and stores it under filename.
        /// </summary>
        private void mockData(string checkName, int alertSize,string filename, int maxSize)
        {
            var t = new OriginalResult()
            {
                xdSiteId = Guid.NewGuid().ToString(),
                status = new Status()
                {
                    result = "success",
                    message = ""
                },

                checkName = checkName
            };

            var random = new Random();
            t.checkStartTime = DateTime.UtcNow.ToString(@"yyyy-MM-ddTHH:mm:ssZ");
            // End time is start plus 1 to 59 minutes, since Next(1, 60) never returns 60.
            t.checkEndTime = DateTime.UtcNow.AddMinutes(random.Next(1,60)).ToString(@"yyyy-MM-ddTHH:mm:ssZ");
            // Shuffles 1..maxSize by random sort keys and keeps the first alertSize, so no issue
            // repeats: maxSize 6 and alertSize 3 may give [4, 1, 6], which become indices 3, 0 and
            // 5 below.
            int[] eleventWithoutRepeat = Enumerable.Range(1, maxSize)
                                 .OrderBy(i => random.Next())
                                 .Take(alertSize).ToArray();
            t.checkResults = new CheckResult[1];
            var checkResult = new CheckResult();
            checkResult.fqdn = "MockFqdn.bvt.local";
            checkResult.xdRoles = new string[1];
            checkResult.xdRoles[0] = MachineType;
            checkResult.xdSiteId = Guid.NewGuid().ToString();
            checkResult.alerts = new Alert[alertSize];
            for (var i = 0; i < eleventWithoutRepeat.Length; i++)
            {
                checkResult.alerts[i] = generateCheckResult(checkName,eleventWithoutRepeat[i] - 1);
            }

            t.checkResults[0] = checkResult;

            
            dicOriginalResult.Add(filename, t);
        }

        /// <summary>
        /// Looks up the catalogue entry for the check at the 0-based position and copies its key; a
        /// check name matching no case leaves the alert with only its default result.
        /// </summary>
        private Alert generateCheckResult(string checkName, int position)
        {
            IssueDetail issueDetail = null;
            switch (checkName)
            {
                case DDC_CONFIGURATION_CHECK:
                    issueDetail = alertDetails.DDCConfigurationCheck[position];
                    break;
                case SITE_HEALTH_CHECK:
                    issueDetail = alertDetails.SiteHealthCheck[position];
                    break;
                case VDA_HEALTH_CHECK:
                    issueDetail = alertDetails.VDAHealthCheck[position];
                    break;
                case STOREFRONT_CHECK:
                    issueDetail = alertDetails.StoreFrontCheck[position];
                    break;
                case LICENSESERVER_CHECK:
                    issueDetail = alertDetails.LicenseServerCheck[position];
                    break;
            }

            Alert alert = new Alert();
            if(null != issueDetail)
            {
                alert.issueKey = issueDetail.issueKey;
                alert.data = generateMockedAlertData(issueDetail.issueDescription);
            }

            return alert;
        }
        /// <summary>
        /// Turns each {{name}} placeholder in the description into a key mapped to "TestMockData-"
        /// plus a number from 1 to 99998; "Disk {{drive}} full" yields {"drive":
        /// "TestMockData-4821"}. The lazy match keeps neighbouring placeholders separate. A
        /// description without placeholders gives null, and repeating one placeholder makes Add
        /// throw.
        /// </summary>
        private Dictionary<string, dynamic> generateMockedAlertData(string issueDescription)
        {
            var matches = Regex.Matches(issueDescription, "{{.*?}}");
            if (matches.Count == 0) return null;
            Dictionary<string, dynamic> mockDat = new Dictionary<string, dynamic>();
            foreach (var match in matches)
            {
                mockDat.Add(match.ToString().Replace("{{", "").Replace("}}", ""),
                    "TestMockData-" + new Random().Next(1, 99999).ToString());
            }
            return mockDat;
        }
        /// <summary>
        /// Creates the folder if needed and overwrites any same-named file with the Json.NET
        /// serialization of each result.
        /// </summary>
        private void saveToFile()
        {
            Directory.CreateDirectory(jsonStorePath);
            foreach (var v in dicOriginalResult)
            {
                File.WriteAllText(Path.Combine(jsonStorePath, v.Key), JsonConvert.SerializeObject(v.Value));
            }
        }

        private void generateData()
        {
            switch(MachineType.ToLower())
            {
                case "vda":
                    generateDataForVDA();
                    break;
                case "ddc":
                    generateDataForDDC();
                    break;
                case "storefront":
                    generateDataForStoreFront();
                    break;
                case "licenseserver":
                    generateDataForLicenseServer();
                    break;
                // Unrecognized machine types generate nothing, yet saveToFile still creates the
                // folder.
                default:
                    break;
            }
        }
        private void initialize()
        {
            // The resource is raw bytes, decoded as UTF-8 before Json.NET maps them onto
            // AlertDetails.
            var jsonString = Encoding.UTF8.GetString(CheckResultTransform.Properties.Resources.alert_details);
            alertDetails = JsonConvert.DeserializeObject<AlertDetails>(jsonString);
            // Output goes to Data/Mock two directory levels above the folder holding this
            // assembly.
            jsonStorePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "..", "..", "Data", "Mock");
        }
    }
}
