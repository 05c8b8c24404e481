/*
 * Collects the per-machine results of a scheduled health check, derives an overall status from
 * them, and writes the run to three files named after the report: an appended .log summary, a
 * .json dump of the object, and an .html page built from a template. StatusCode changes only when
 * CorrectStatusCode runs, so calling it after MachineReports is filled keeps the saved status and
 * StatusText in step. GetUnexcutedCheckMachine lets a caller create placeholder entries for
 * machines that produced no report.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ScoutUtil.Properties;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.HealthCheck;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
namespace ScoutUtil.Utils.HealthCheck
{
    public class HealthCheckReport
    {
        /// <summary>
        /// Marker strings that delimit the failure and notification sections of the HTML template;
        /// saveScheduleHtmlReport cuts the template at their positions.
        /// </summary>
        private readonly string HTML_CONTENT_ERROR_BEGIN;
        private readonly string HTML_CONTENT_ERROR_END;
        private readonly string HTML_CONTENT_NOTIFICATION_BEGIN;
        private readonly string HTML_CONTENT_NOTIFICATION_END;

        public string CreatedTime { get; set; }

        public int StatusCode { get; set; }

        public List<HealthCheckMachineReport> MachineReports { get; set; }

        /// <summary>
        /// Derived from StatusCode: 2 means failed, 1 means success with issues, and any other
        /// value means success without issues. It is public, so it is written to the JSON report as
        /// well.
        /// </summary>
        public string StatusText
        {
            get
            {
                if (2 == StatusCode)
                    return Resources.ScheduleCheckStatusFailed;
                else if (1 == StatusCode)
                    return Resources.ScheduleCheckStatusSuccessWithIssue;
                return Resources.ScheduleCheckStatusSuccessWithoutIssue;
            }
        }

        /// <summary>
        /// Kept out of the JSON output; SaveCheckReportResult uses it as the default file name.
        /// </summary>
        [JsonIgnore]
        public string ReportName { get; set; }

        /// <summary>
        /// Evaluated on every use, so each log line gets the current time to the millisecond, not
        /// the report's CreatedTime.
        /// </summary>
        private static string DateTimeStringFormat => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

        /// <summary>
        /// Errors outrank failures: any IsError report gives 2, otherwise any IsFailure report
        /// gives 1, otherwise 0. MachineReports must not be null.
        /// </summary>
        public void CorrectStatusCode()
        {            
            if ((MachineReports.FindAll(r => r.IsError) != null && MachineReports.FindAll(r => r.IsError).Count > 0))
            {
                StatusCode = 2;
            }
            else if(MachineReports.FindAll(r => r.IsFailure) != null && MachineReports.FindAll(r => r.IsFailure).Count > 0)
            {
                StatusCode = 1;
            }
            else
            {
                StatusCode = 0;
            }
        }

        /// <summary>
        /// Writes the .log, .json and .html files, in that order, into the report folder, creating
        /// the folder if needed; a non-null reportName overrides ReportName. The first exception
        /// stops the remaining writes, so files already written stay, and its message is returned.
        /// An empty string means success.
        /// </summary>
        public string SaveCheckReportResult(string reportName = null)
        {
            try
            {
                if (!Directory.Exists(HealthCheckConstants.ScheduleChcReportPath))
                {
                    Directory.CreateDirectory(HealthCheckConstants.ScheduleChcReportPath);
                }

                reportName = reportName ?? ReportName;
                saveScheduleLogReport(reportName);
                saveScheduleJsonReport(reportName);
                saveScheduleHtmlReport(reportName);
                
            }
            catch (Exception e)
            {
                Logging.Error("Failed to save report with exception: " + e.Message);
                return e.Message;
            }

            return string.Empty;
        }

        private void saveScheduleHtmlReport(string reportName)
        {
            var newReportPath = Path.Combine(HealthCheckConstants.ScheduleChcReportPath, reportName + ".html");
            var templateFile = Path.Combine(HealthCheckConstants.HealthCheckScriptPath, "Common\\ISSUE_TEMPLATE.html");
            // A missing template is only logged; the method returns without writing HTML, so
            // SaveCheckReportResult still reports success.
            if (!File.Exists(templateFile))
            {
                Logging.Debug("Cannot find the report template file: " + templateFile);
                return;
            }
            var templateContent = File.ReadAllText(templateFile, Encoding.UTF8);

            // Splits the template into four pieces: the head (up to the error marker), the failure
            // block (through the end of the error end marker), the success block (between the
            // notification markers) and the tail after it. Text between the error end marker and
            // the notification begin marker is not copied.
            var index1 = templateContent.IndexOf(HTML_CONTENT_ERROR_BEGIN);
            var htmlTitleTemplate = templateContent.Substring(0, index1);
            // Relative script paths in the head and tail are rewritten because the report is saved
            // under ScheduleChcReportPath, not next to the template.
            htmlTitleTemplate = htmlTitleTemplate.Replace("../../Scripts/Common", "../../HealthCheck/Scripts/Common");

            var index2 = templateContent.IndexOf(HTML_CONTENT_ERROR_END) + HTML_CONTENT_ERROR_END.Length;
            var htmlContentFailTemplate = templateContent.Substring(index1, index2 - index1);
            
            var index3 = templateContent.IndexOf(HTML_CONTENT_NOTIFICATION_BEGIN);
            var index4 = templateContent.IndexOf(HTML_CONTENT_NOTIFICATION_END) + HTML_CONTENT_NOTIFICATION_END.Length;
            // The success copy swaps the text-info class for text-success.
            var htmlSuccessContentTemplate = templateContent.Substring(index3, index4 - index3).Replace("text-info", "text-success");

            var htmlOtherPart = templateContent.Substring(index4);
            htmlOtherPart = htmlOtherPart.Replace("../../Scripts/Common", "../../HealthCheck/Scripts/Common");

            var newReport = new StringBuilder();
            newReport.Append(htmlTitleTemplate
                .Replace("_HTML_REPORT_", Resources.HealthCheckReportTitle)
                .Replace("_FQDN_", Resources.HealthCheckScheduleReportTitle)
                .Replace("_TIME_", CreatedTime));
            // Blocks go in a fixed order: failures linking their HTML report, quiet errors linking
            // their own log, exception errors linking the tool's log file, then successes without
            // a link.
            foreach (var mr in MachineReports.FindAll(mr => mr.IsFailure))
            {
                newReport.Append(fillTemplate(htmlContentFailTemplate, mr.Machine.MachineFqdn, Resources.HealthCheckReportCheckFail, mr.HtmlReportPath));
            } 
            foreach (var mr in MachineReports.FindAll(mr => mr.IsError_Quiet))
            {
                newReport.Append(fillTemplate(htmlContentFailTemplate, mr.Machine.MachineFqdn, Resources.HealthCheckReportCheckFail, mr.LogPath));
            }
            foreach (var mr in MachineReports.FindAll(mr => mr.IsError_Exception))
            {
                newReport.Append(fillTemplate(htmlContentFailTemplate, mr.Machine.MachineFqdn, Resources.HealthCheckReportCheckFail, Logging.LogFilePath));
            }
            foreach (var mr in MachineReports.FindAll(mr => mr.IsSuccess))
            {
                newReport.Append(fillTemplate(htmlSuccessContentTemplate, mr.Machine.MachineFqdn, Resources.HealthCheckReportCheckSuccess));
            }   
            newReport.Append(htmlOtherPart);
            File.WriteAllText(newReportPath, newReport.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Fills one block: the FQDN becomes the issue name, the description and the other fixed
        /// placeholder are emptied, and the status plus an optional link goes into the
        /// recommendation placeholder. For example, status "Fail" with link "r.html" gives
        /// "Fail&amp;nbsp;[view text] (r.html)".
        /// </summary>
        private string fillTemplate(string template, string fqdn, string status, string link = null)
        {
            var link_str = link == null ? "" : string.Format("&nbsp;[{0}] ({1})", Resources.HealthCheckHtmlReportViewCheckDetails, link);
            var status_str = string.Format("{0}{1}",status, link_str);
            return template.Replace("_ISSUE_NAME_", fqdn).Replace("_ISSUE_DESCRIPTION_", "").Replace("_HTML_FIX_", "").Replace("_ISSUE_FIX_RECOMMENDATION_", status_str);
        }

        /// <summary>
        /// Serializes the whole object, including StatusText and MachineReports but not ReportName,
        /// overwriting any existing file.
        /// </summary>
        private void saveScheduleJsonReport(string reportName)
        {
            var reportPath = Path.Combine(HealthCheckConstants.ScheduleChcReportPath, reportName + ".json");

            var json = JsonConvert.SerializeObject(this);
            File.WriteAllText(reportPath, json);
        }

        /// <summary>
        /// Appends rather than overwrites, so reusing a report name adds to the existing log. It
        /// writes one header line, then one line per machine by Status: -3 incomplete, -2 not
        /// executed (two lines), -1 failed with a pointer to log.txt under HtmlReportPath, 0 no
        /// issues, and any other value issues found with the report path.
        /// </summary>
        private void saveScheduleLogReport(string reportName)
        {
            var logPath = Path.Combine(HealthCheckConstants.ScheduleChcReportPath, reportName + ".log");
            var reportContent = string.Format("{0} {1}",
                DateTimeStringFormat,
                HealthCheckConstants.ReportDescription);
            File.AppendAllText(logPath, reportContent);

            foreach (var mr in MachineReports)
            {
                string contentToAppend;
                switch (mr.Status)
                {
                    case -3:
                        contentToAppend = string.Format("\r\n{0} [Check incomplete] on Machine [{1}], machine type is: [{2}].",
                            DateTimeStringFormat, mr.Machine.MachineFqdn, mr.Machine.MachineType);
                        break;
                    case -2:
                        contentToAppend = string.Format("\r\n{0} {1}\r\n{2} [Check not executed] on Machine [{3}], machine type is: [{4}].",
                            DateTimeStringFormat, HealthCheckConstants.ChcNotExecuted, DateTimeStringFormat, mr.Machine.MachineFqdn, mr.Machine.MachineType);
                        break;
                    case -1:
                        contentToAppend = string.Format("\r\n{0} [Check failed] on [{1}], machine type is: [{2}], check the log in: {3}\\log.txt",
                            DateTimeStringFormat, mr.Machine.MachineFqdn, mr.Machine.MachineType, mr.HtmlReportPath);
                        break;
                    case 0:
                        contentToAppend = string.Format("\r\n{0} [Check complete with no issues] found on [{1}], machine type is: [{2}].",
                            DateTimeStringFormat, mr.Machine.MachineFqdn, mr.Machine.MachineType);
                        break;
                    default:
                        contentToAppend = string.Format("\r\n{0} [Check complete with issues found] on [{1}], machine type is: [{2}], check the report in: {3}.",
                            DateTimeStringFormat, mr.Machine.MachineFqdn, mr.Machine.MachineType, mr.HtmlReportPath);
                        break;
                }
                File.AppendAllText(logPath, contentToAppend);
            }
        }

        /// <summary>
        /// Returns new reports with Status -3 for machines whose FQDN exactly matches no existing
        /// report; for example, machines A, B and C with only A reported give B and C.
        /// MachineReports itself is not changed.
        /// </summary>
        public List<HealthCheckMachineReport> GetUnexcutedCheckMachine(List<HealthCheckMachine> machineList)
        {
            List<HealthCheckMachineReport> result = new List<HealthCheckMachineReport>();
            foreach (var machine in machineList)
            {
                if (MachineReports.Find(r => r.Machine.MachineFqdn == machine.MachineFqdn) == null)
                {
                    var machineReport = new HealthCheckMachineReport();
                    machineReport.Machine = machine;
                    machineReport.Status = -3;
                    result.Add(machineReport);
                }
            }
            return result;
        }
    }
}
