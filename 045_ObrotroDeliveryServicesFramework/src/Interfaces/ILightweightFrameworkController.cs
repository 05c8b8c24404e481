/*
 * Reduced controller view that reads named framework properties and lists feature instances as
 * FeatureInstanceData records.
 */
using Obrotro.DeliveryServices.Framework.Feature.Data;
using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.Framework.Interfaces
{
    public interface ILightweightFrameworkController
    {

        string GetFrameworkProperty(string name);


        ReadOnlyCollection<string> FrameworkPropertyNames { get; }


        ReadOnlyCollection<FeatureInstanceData> FeatureInstances { get; }
    };
}
