/*
 * Registers a Windows PowerShell snap-in with a fixed name, whose vendor and description text come
 * from two resource classes. Each text property is paired with a "TypeFullName,Key" string that
 * PowerShell can use to load the same resource for the current culture.
 */
using System.ComponentModel;
using System.Globalization;
using System.Management.Automation;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.Cmdlets;
using Obrotro.DeliveryServices.Authentication.Services.Installer.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

namespace Obrotro.DeliveryServices.Authentication.Services.Installer
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling find this class and register the snap-in.
    /// </summary>
    [RunInstaller(true)]
    public class AuthenticationServicesSnapIn : PSSnapIn
    {
        public override string Name
        {
            get { return "Obrotro.DeliveryServices.Authentication.Services.Install"; }
        }

        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        public override string VendorResource
        {
            // Builds "Namespace.FrameworkStepsResources,VendorResource", which is the base name
            // and key pair that PSSnapIn expects.
            get { return string.Format(CultureInfo.InvariantCulture, "{0},VendorResource", typeof(FrameworkStepsResources).FullName); }
        }

        public override string Description
        {
            get { return Resources.DescriptionResource; }
        }

        public override string DescriptionResource
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0},DescriptionResource", typeof(Resources).FullName); }
        }
    }
}
