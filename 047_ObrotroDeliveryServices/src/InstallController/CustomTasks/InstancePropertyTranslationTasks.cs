using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;

using System.Collections.Generic;


namespace Obrotro.DeliveryServices.InstallController.CustomTasks
{
    /// <summary>
    /// Translates properties from old to new names during restore.
    /// </summary>
    public static class InstancePropertyTranslationTasks
    {
        /// <summary>
        /// Performs any required property translations.
        /// </summary>
        /// <param name="featureInstance">The feature instance being restored.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="properties">The properties to be translated.</param>
        public static void TranslateProperties(IFeatureInstance featureInstance, IFrameworkController controller, Dictionary<string, string> properties)
        {
        }
    }
}
