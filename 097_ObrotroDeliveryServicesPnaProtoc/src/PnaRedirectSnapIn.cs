/*
 * Registers a PowerShell snap-in for the redirect installer, giving its name plus vendor and
 * description text read from resources.
 */
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.PnaProtocol.Redirect.Installer.Properties;

namespace Obrotro.DeliveryServices.PnaProtocol.Redirect.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;

    /// <summary>
    /// RunInstaller(true) lets installer tooling such as InstallUtil find and register this
    /// snap-in.
    /// </summary>
    [RunInstaller(true)]
    public class PnaRedirectSnapIn : PSSnapIn
    {
        public override string Name { get { return @"Obrotro.DeliveryServices.PnaProtocol.Redirect.Install"; } }

        public override string Vendor { get { return FrameworkStepsResources.VendorResource; } }

        /// <summary>
        /// Uses the "resource base name,resource key" form, so PowerShell can look up the vendor
        /// text from resources.
        /// </summary>
        public override string VendorResource { get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; } }

        public override string Description { get { return Resources.DescriptionResource; } }

        public override string DescriptionResource { get { return "Obrotro.DeliveryServices.PnaProtocol.Redirect.Installer.Properties.Resources,DescriptionResource"; } }
    }
}
