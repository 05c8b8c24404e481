/*
 * Describes one machine's health-check outcome and classifies its Status code. Status 0 is
 * success, any positive value is a failure (issues found), and every negative value is an error.
 * Errors split into quiet ones (-1 and -3) and the exception code (-2). For example, Status 4
 * makes only IsFailure true, while -3 makes IsError and IsError_Quiet true. The flags are computed
 * and left out of JSON.
 */
using Newtonsoft.Json;

namespace ScoutUtil.Utils.HealthCheck
{
    public class HealthCheckMachineReport
    {
        public HealthCheckMachine Machine { get; set; }
        public int Status { get; set; }
        public string HtmlReportPath { get; set; }
        public string JsonReportPath { get; set; }
        public string LogPath { get; set; }

        [JsonIgnoreAttribute]
        public bool IsSuccess { get { return this.Status == HealthCheckConstants.HealthCheckScriptResultCode_CheckSuccess; } }
        [JsonIgnoreAttribute]
        public bool IsFailure { get { return this.Status > HealthCheckConstants.HealthCheckScriptResultCode_CheckSuccess; } }
        [JsonIgnoreAttribute]
        public bool IsError { get { return !this.IsSuccess && !this.IsFailure; } }
        [JsonIgnoreAttribute]
        public bool IsError_Quiet { get { return this.Status == HealthCheckConstants.HealthCheckScriptResultCode_ScriptError || this.Status == HealthCheckConstants.HealthCheckScriptResultCode_CheckIncomplete; } }
        [JsonIgnoreAttribute]
        public bool IsError_Exception { get { return this.Status == HealthCheckConstants.HealthCheckScriptResultCode_ScriptException; } }
    }
}
