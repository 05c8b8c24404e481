using System.Collections.Generic;
using System.IO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.ServiceRecords.Admin.Model.PowerShell;
using Xunit;

namespace AdminConsole.Tests.ServiceRecordsPowerShell
{
    public class StoreServiceRecordBLTests
    {
        class Factory : ICommandRunnerFactory
        {
            public readonly List<IPowerShellModuleProvider> Modules = new List<IPowerShellModuleProvider>();
            public string Folder { get; set; }
            public bool IsUsableProcessExecutionPolicy => true;
            public bool CanVerifySigningBlock => true;
            public bool CheckPowerShellUsability() => true;
            public bool CheckPowerShellUsability(string psPath) => true;
            public ICommandRunner Create() => null;
            public ICommandRunner Create(bool forceNewRunspace) => null;
            public void RegisterModule(IPowerShellModuleProvider module) => Modules.Add(module);
            public void RegisterSnapin(string snapinName) { }
            public void Dispose() { }
        }

        // The admin console resolves the BL with its factory: it registers itself and names the service records script module.
        [Fact]
        public void RegistersServiceRecordsModuleWithFactory()
        {
            var factory = new Factory { Folder = Path.GetTempPath() };
            var bl = new StoreServiceRecordBL(factory);

            Assert.Same(bl, Assert.Single(factory.Modules));
            Assert.Equal("ServiceRecordsModule", bl.Name);
            Assert.Equal(Path.Combine(factory.Folder, "Cmdlets\\ServiceRecordsModule.psm1"), bl.GetModulePath());
        }
    }
}
