/*
 * Registers a named IWorkflowAdaptorCollection in the container held by the service locator, with
 * instances built by NFuseWorkflowConfigurationParser.CreateAdaptors. The other startup hooks do
 * nothing.
 */
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Workflow.NFuse.Configuration;
using Castle.Windsor;

namespace Obrotro.DeliveryServices.Workflow.NFuse
{
    public class NFuseWorkflowStartupModule : IStartupModule
    {
        public void Initialize()
        {
        }

        public void RegisterComponents()
        {
            var container = GetWindsorContainer();
            // Castle Windsor invokes the factory method on resolution, so the adaptors are parsed
            // from configuration at that point, not during registration.
            container.Register(
                Component.For<IWorkflowAdaptorCollection>().Named("NFuseWorkflowAdaptorFactory").UsingFactoryMethod(
                    () => new NFuseWorkflowConfigurationParser().CreateAdaptors())
                );
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocator.WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
