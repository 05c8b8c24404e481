namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
    /// <summary>
    /// The setup's failure details, saved as JSON beside the setup log by FilesystemFolder.SetDSErrorInfo.
    /// </summary>
    public class ErrorSF
    {
        public string Message { get; set; }

        public string Code { get; set; }

        public string ErrorLogFile { get; set; }

        public string InstallMode { get; set; }
    }
}
