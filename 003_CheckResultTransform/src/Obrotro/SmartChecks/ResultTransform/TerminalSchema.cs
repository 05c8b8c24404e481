/*
 * Plain data holders for a terminal server analysis result, nested in one direction: a
 * TerminalResult holds machine reports, each report holds alerts, and each alert holds the check
 * steps that ran. The MachineReport constructor is their only behaviour.
 */
using System.Xml.XPath;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using System.Management.Automation;
using System.Management.Automation.Runspaces;



namespace Obrotro.SmartChecks.ResultTransform
{
    /// <summary>
    ///  Represents results for a terminal server analysis run. Each root level element in the XML file is 
    ///  reflected in this class.
    /// </summary>
    public class TerminalResult
    {
        public int version;
        public string id;
        public string siteId;
        public string generatedTime;
        public MachineReport[] machineReports;
    }

    /// <summary>
    /// Reflects 'machineReport' element contents in terminal server analysis results
    /// </summary>
    public class MachineReport
    {
        /// <summary>
        /// Copies the two check times, machine type, fqdn and HTML report name into the report.
        /// Alerts is left null until assigned separately, so readers must allow for a report with
        /// no alerts array.
        /// </summary>
        public MachineReport(string checkStartTime, string checkEndTime, string machineType, string fqdn, string htmlReportName)
        {
            this.startTime = checkStartTime;
            this.endTime = checkEndTime;
            this.machineType = machineType;
            this.fqdn = fqdn;
            this.HtmlReportName = htmlReportName;
        }

        public string startTime;
        public string endTime;
        public string fqdn;
        public string machineType;
        public TerminalAlert[] alerts;
        public string HtmlReportName { get; set; }
    }

    /// <summary>
    /// One issue found on a machine, with its fix recommendation, auto-fix outcome and executed
    /// check steps.
    /// </summary>
    public class TerminalAlert
    {
        public string issueKey;
        public string issueUuid;
        public string fixRecommendation;
        public string severity;
        public string issueName;
        public string issueDescription;
        public string[] tags;
        public string[] checkNames;
        public string result;
        public string autoFixMethod;
        public string autoFixResult;
        public string autoFixMessage;

        /// <summary>
        /// HtmlFix is a property rather than a public field, unlike most members here, so code that
        /// reflects over fields alone will not see it.
        /// </summary>
        public string HtmlFix { get; set; }

        public CheckStepResult[] executedSteps;
    }

}
