/*
 * Console extension for "Authentication" that, on InitializeExtension, resolves the event
 * aggregator. It then registers XmlServicePasswordValidationBL with a container-controlled
 * lifetime and creates its single shared instance.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.PasswordValidationMethod;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService
{
    [AdminConsoleExtension]
    public class XmlServiceConsoleExtension : AdminConsoleExtensionBase
    {
        private XmlServicePasswordValidationBL xmlServicePasswordValidationBL;

        public IEventAggregator EventAggregator
        {
            get;
            private set;
        }

        public XmlServiceConsoleExtension()
            : base("Authentication")
        {
        }

        public override void InitializeExtension()
        {
            EventAggregator = IoC.Resolve<IEventAggregator>();

            // registering the XmlServicePasswordValidationBL to be a singleton (since we only need one instance)
            IoC.RegisterType<XmlServicePasswordValidationBL>(new ContainerControlledLifetimeManager());
            // Registration must come before this call. Afterwards, each Resolve of this type,
            // including the one in the XmlServicePasswordValidation constructor, returns this same
            // object and its DefaultFarmset.
            xmlServicePasswordValidationBL = IoC.Resolve<XmlServicePasswordValidationBL>();

            Trace.WriteLine("Xml Service Password Validation BL created");
        }
    }
}
