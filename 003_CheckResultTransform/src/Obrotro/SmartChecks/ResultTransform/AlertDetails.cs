/*
 * Data shapes passed between the mock-result generator and the report builder. AlertDetails holds
 * one IssueDetail catalogue per check, read from embedded JSON. OriginalResult, CheckResult,
 * Status and Alert nest into the mock check output that is serialized to disk, and CheckStepResult
 * is the element type of an alert's executedSteps. The lower-case public field names become the
 * JSON keys when Json.NET serializes these objects.
 */
using System.Collections.Generic;

namespace Obrotro.SmartChecks.ResultTransform
{
    public class AlertDetails
    {
        /// <summary>
        /// The generator indexes these arrays by a random position below the check's cap, so each
        /// array needs at least that many entries.
        /// </summary>
        public IssueDetail[] DDCConfigurationCheck;

        public IssueDetail[] VDAHealthCheck;

        public IssueDetail[] SiteHealthCheck;

        public IssueDetail[] StoreFrontCheck;

        public IssueDetail[] LicenseServerCheck;

    }

    public class IssueDetail
    {
        public string issueUuid;

        public string fixRecommendation;

        public string severity;

        public string issueName;

        public string issueKey;

        public string issueDescription;

        public string autoFixMethod;

        public string autoFixResult;

        public string autoFixMessage;
    }

    public class UPMCheckItem
    {
        public string title;

        public string result;

        public string output;

        public string policyName;

        public string kbLink;
    }

    public class OriginalResult
    {
        public string checkName;

        public string xdSiteId;

        public string checkStartTime;

        public string checkEndTime;

        public CheckResult[] checkResults;

        public Status status;
    }

    public class Status
    {
        public string message;

        public string result;
    }

    public class CheckResult
    {
        public string fqdn;

        public string xdSiteId;

        public string[] xdRoles;

        public Alert[] alerts;
    }

    public class CheckStepResult
    {
        public string Name { get; set; }
        public string Result { get; set; }
        public string Message { get; set; }
    }

    public class Alert
    {
        public string issueKey;

        /// <summary>
        /// The generator never overwrites this, so every mock alert is written with "Failed".
        /// </summary>
        public string result = "Failed";

        public Dictionary<string, dynamic> data;

        public string autoFixResult;

        public string autoFixMessage;

        public string autoFixMethod;

        public CheckStepResult[] executedSteps;
    }
}
