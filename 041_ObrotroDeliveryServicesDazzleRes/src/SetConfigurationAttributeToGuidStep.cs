namespace Obrotro.DeliveryServices.DazzleResources.Installer
{
    using System;

    using Obrotro.DeliveryServices.Framework.Deployment.Steps;

    /// <summary>
    /// Sets an attribute of the element that an XPath selects in a configuration file to a new Guid
    /// (the resources service's unique id).
    /// </summary>
    public class SetConfigurationAttributeToGuidStep : SetConfigurationAttributeStep
    {
        public SetConfigurationAttributeToGuidStep(string configFilePath, string xpath, string attributeName)
            : base(configFilePath, xpath, attributeName, Guid.NewGuid().ToString())
        {
        }
    }
}
