/*
 * Carries an enumeration outcome: a settable collection of ResourceWrapper items plus the
 * EnumerationType, filled in after construction.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    using System.Collections.ObjectModel;

    using Obrotro.DeliveryServices.ResourcesCommon.Models;

    public class ResourcesEnumerationResult
    {
        public Collection<ResourceWrapper> Resources { get; set; }
        public EnumerationType EnumerationType { get; set; }
        public ResourcesEnumerationResult() { }
    }
}
