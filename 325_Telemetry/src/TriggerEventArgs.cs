/*
 * Carries the options of one telemetry request and turns them into a PackageContext.
 * ToPackageContext copies only values that are set, so empty strings, null arrays, a default
 * IncidentTime, a Manual reason and a false ParallelCollection add nothing. CollectType is always
 * copied, and a scheduled Ceip run also gets a time window ending now.
 */
using System;

namespace Telemetry
{
    public class TriggerEventArgs : EventArgs
    {
        public string Description { get; set; }
        public DateTime IncidentTime { get; set; }

        public string Name { get; set; }
        /// <summary>
        /// TelemetryCoordinator.GetUploadToken checks these three in the order user, grant, upload.
        /// </summary>
        public string UserToken { get; set; }
        public string UploadToken { get; set; }
        public string UploadGrantToken { get; set; }

        public string TargetFile { get; set; }
        public string[] InputPath { get; set; }
        public string[] OutputPath { get; set; }

        public string SRNumber { get; set; }

        public string Session { get; set; }
        public UploadReasonEnum Reason { get; set; }
        public string UploadHeader { get; set; }
        public string AppendHeaders { get; set; }
        public string Collect { get; set; }

        /// <summary>
        /// Not copied by ToPackageContext; only the saved-bundle entry points set it.
        /// </summary>
        public bool SendSavedBundle { get; set; }
        public bool Streaming { get; set; }
        public bool ParallelCollection { get; set; }
        public string CollectorType { get; set; }
        public bool SupportJSON { get; set; }
        public CollectTypeEnum CollectType { get; set; }

        public PackageContext ToPackageContext()
        {
            PackageContext context = new PackageContext();

            if (!string.IsNullOrEmpty(this.Description))
                context.Add("Description", this.Description);

            // The "u" pattern writes the value as stored with a trailing Z and does not convert it
            // to UTC first.
            if (this.IncidentTime != default(DateTime))
                context.Add("IncidentTime", this.IncidentTime.ToString("u"));

            if (!string.IsNullOrEmpty(this.SRNumber))
                context.Add("SRNumber", this.SRNumber);

            if (this.InputPath != null)
                context.InputPaths = this.InputPath;

            if (this.OutputPath != null)
            {
                context.OutputPaths = this.OutputPath;
            }

            if (!string.IsNullOrEmpty(this.Name))
            {
                context.Add("Name", this.Name);
            }

            // Manual is the implied reason and is left out; any other reason is stored by its enum
            // name.
            if (UploadReasonEnum.Manual != this.Reason)
            {
                context.Add("Reason", this.Reason.ToString());
            }

            if (!string.IsNullOrEmpty(this.UploadHeader))
            {
                context.Add("UploadHeader", this.UploadHeader);
            }

            if (!string.IsNullOrEmpty(this.AppendHeaders))
            {
                context.Add("AppendHeaders", this.AppendHeaders);
            }

            if (!string.IsNullOrEmpty(this.Collect))
            {
                context.Add("Collect", this.Collect);
            }

            if (!string.IsNullOrEmpty(this.TargetFile))
            {
                context.Add("TargetFile", this.TargetFile);
            }

            if (this.ParallelCollection)
            {
                context.Add("ParallelCollection", "true");
            }

            context.CollectType = this.CollectType;
            // Only scheduled Ceip runs get a window, from the last recorded VDA Ceip upper bound
            // up to the current UTC time.
            if (this.Reason == UploadReasonEnum.Scheduled && this.CollectType == CollectTypeEnum.Ceip)
            {
                context.VdaCeipFrom = CeipUserConfiguration.LastVdaCEIPUptoTime;
                context.VdaCeipUpto = DateTime.UtcNow;
            }

            return context;
        }
    }
}
