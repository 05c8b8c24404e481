namespace Framework.Tests.Workflow
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using Obrotro.DeliveryServices.Workflow.NFuse.Configuration;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.Model.Workflow;
    using Xunit;

    // The NFuse workflow section of a store's web.config as the store model (163) reads and writes it through
    // its ConfigObjectManager map ("nfuseWorkflowAdaptors").
    public sealed class NFuseWorkflowConfigurationTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-nfusewf-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly Configuration configuration;

        public NFuseWorkflowConfigurationTests()
        {
            File.WriteAllText(file,
                "<configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\"><sectionGroup name=\"workflow\">" +
                "<section name=\"nfuseWorkflowAdaptors\" type=\"" + typeof(NFuseWorkflowSection).AssemblyQualifiedName + "\" />" +
                "</sectionGroup></sectionGroup></configSections><obrotro.deliveryservices><workflow><nfuseWorkflowAdaptors>" +
                "<add name=\"AppController\" priority=\"2\" /><add name=\"Second\" />" +
                "</nfuseWorkflowAdaptors></workflow></obrotro.deliveryservices></configuration>");
            configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
        }

        public void Dispose() => File.Delete(file);

        [Fact]
        public void StoreServiceReadsTheAdaptorsInOrder()
        {
            var store = new StoreService(1, "/Store", "Store", configuration, Guid.Empty, Guid.NewGuid(), new Dictionary<string, string>());

            Assert.Equal(new[] { "AppController", "Second" }, store.Workflow.NFuseWorkflowAdaptors.Select(a => a.Name));
        }

        [Fact]
        public void SetReplacesTheAdaptorsAndRejectsOtherObjects()
        {
            var section = (NFuseWorkflowSection)configuration.GetSection("obrotro.deliveryservices/workflow/nfuseWorkflowAdaptors");
            var model = new WorkflowAdaptors();
            model.NFuseWorkflowAdaptors.Add(new NFuseWorkflowAdaptor { Name = "Other" });

            section.Set(model);

            Assert.Equal("Other", section.Adaptors.Cast<NFuseWorkflowAdaptorElement>().Single().Name);
            Assert.Throws<NullReferenceException>(() => section.Set(new NFuseWorkflowAdaptors()));
            Assert.Throws<ArgumentNullException>(() => section.Set(new WorkflowAdaptors { NFuseWorkflowAdaptors = null }));
        }
    }
}
