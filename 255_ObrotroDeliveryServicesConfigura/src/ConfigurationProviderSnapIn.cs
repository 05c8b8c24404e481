/*
 * Describes the snap-in that, once installed through the RunInstaller attribute, registers this
 * assembly's provider and cmdlet with PowerShell under a fixed name, vendor and description. It
 * also names the format file PowerShell loads to display the provider's objects.
 */
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.ConfigurationProvider
{
    [RunInstaller(true)]
    public class ConfigurationProviderSnapIn : PSSnapIn
    {
        public override string Name
        {
            get
            {
                return "Obrotro.DeliveryServices.ConfigurationProvider";
            }
        }

        public override string Vendor
        {
            get
            {
                return "Obrotro Systems, Inc.";
            }
        }

        public override string Description
        {
            get
            {
                return "Delivery Services Configuration Provider";
            }
        }

        public override string[] Formats
        {
            get
            {
                return new []{"Obrotro.DeliveryServices.ConfigurationProvider.Format.ps1xml"};
            }
        }
    }
}
