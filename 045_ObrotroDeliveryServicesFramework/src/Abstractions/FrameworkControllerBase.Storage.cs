using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Abstractions
{
    /// <summary>
    /// The storage a concrete controller keeps the framework in.
    /// </summary>
    public abstract partial class FrameworkControllerBase
    {
        public abstract void Load();

        public abstract void Save();

        protected abstract void CreateInStorage(FeatureClass featureClass);

        protected abstract void DeleteFromStorage(FeatureClass featureClass);

        protected abstract void CreateInStorage(IFeatureInstance instance);

        protected abstract void DeleteFromStorage(IFeatureInstance instance);
    }
}
