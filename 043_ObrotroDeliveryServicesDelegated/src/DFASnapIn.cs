/*
 * Defines the PowerShell snap-in named Obrotro.DeliveryServices.DFA.Commands, which registers the
 * cmdlets in this assembly, such as Protect-DSDFAData and Unprotect-DSDFAData. RunInstaller lets
 * installutil perform the registration.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.FeatureInstance.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

namespace Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.FeatureInstance
{
    [RunInstaller(true)]
    public class DFASnapIn : PSSnapIn
    {
        public override string Name
        {
            get { return "Obrotro.DeliveryServices.DFA.Commands"; }
        }

        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// PowerShell reads this "BaseName,ResourceId" string to look up a localized vendor name,
        /// falling back to Vendor.
        /// </summary>
        public override string VendorResource
        {
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        public override string Description
        {
            get { return Resources.DescriptionResource; }
        }

        /// <summary>
        /// Same "BaseName,ResourceId" form, pointing at this assembly's own resources for a
        /// localized description.
        /// </summary>
        public override string DescriptionResource
        {
            get { return "Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.FeatureInstance.Properties.Resources,DescriptionResource"; }
        }
    }
}
