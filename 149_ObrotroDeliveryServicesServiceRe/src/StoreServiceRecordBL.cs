namespace Obrotro.DeliveryServices.ServiceRecords.Admin.Model.PowerShell
{
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// Stores BL
    /// </summary>
    public class StoreServiceRecordBL : PowerShellModule
    {
        /// <summary>
        /// Name of the service records PowerShell module
        /// </summary>
        public const string ModuleName = "ServiceRecordsModule";

        /// <summary>
        /// Initializes a new instance of the <see cref="StoreServiceRecordBL" /> class
        /// </summary>
        /// <param name="commandRunnerFactory">factory</param>
        public StoreServiceRecordBL(ICommandRunnerFactory commandRunnerFactory) : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed StoresBL");
            // Name and ModuleFile are assigned after the base constructor has already run with the
            // factory.
            Name = ModuleName;
            // The escaped backslash makes the run-time path Cmdlets\ServiceRecordsModule.psm1, a
            // relative path to a PowerShell script module file.
            ModuleFile = "Cmdlets\\ServiceRecordsModule.psm1";
        }
    }
}
