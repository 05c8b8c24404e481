/*
 * Data classes for a check report. TerminalResult carries a version, ids, a generation time and
 * one MachineReport per machine. Each MachineReport lists its TerminalAlert items along with start
 * and end times, machine type, FQDN and an HTML report name. Times are plain strings with no
 * format enforced.
 */
namespace ScoutUtil.Utils.UsageCollection
{

    public class TerminalResult
    {
        public int Version { get; set; }
        public string Id { get; set; }
        public string SiteId { get; set; }
        public string GeneratedTime { get; set; }
        public MachineReport[] MachineReports { get; set; }
    }

    /// <summary>
    /// Has no parameterless constructor, so every instance is built with times, type, FQDN and
    /// report name, while Alerts stays null until set.
    /// </summary>
    public class MachineReport
    {
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Fqdn { get; set; }
        public string MachineType { get; set; }
        public TerminalAlert[] Alerts { get; set; }

        public MachineReport(string checkStartTime, string checkEndTime, string machineType, string fqdn, string htmlReportName)
        {
            StartTime = checkStartTime;
            EndTime = checkEndTime;
            MachineType = machineType;
            Fqdn = fqdn;
            HtmlReportName = htmlReportName;
        }

        public string HtmlReportName { get; set; }
    }

    /// <summary>
    /// Each alert carries a key and an id, a severity, a name, a description, fix text in both
    /// plain and HTML form, tags, and a list of check names.
    /// </summary>
    public class TerminalAlert
    {
        public string IssueKey { get; set; }
        public string IssueUuid { get; set; }
        public string FixRecommendation { get; set; }
        public string Severity { get; set; }
        public string IssueName { get; set; }
        public string IssueDescription { get; set; }
        public string[] Tags { get; set; }
        public string[] CheckNames { get; set; }
        public string HtmlFix { get; set; }
    }
}
