/*
 * Reads and clears the "NeedsUpdate" flag, which is stored as text in a feature instance's Data
 * dictionary.
 */
namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport
{
    using System;

    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;

    public static class UpdateStatus
    {
        public const string UpdatePropertyKeyName = "NeedsUpdate";

        public static bool NeedsUpdate(IFeatureInstance storeWebApplicationInstance)
        {
            string needsUpdateStr;
            if(!storeWebApplicationInstance.Data.TryGetValue(UpdatePropertyKeyName, out needsUpdateStr) || needsUpdateStr == null)
            {
                return false;
            }

            // Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException
            // for any other text.
            return Convert.ToBoolean(needsUpdateStr);
        }

        public static void MarkUpdated(string storeName)
        {
            var frameworkController = (DSRegistry.GetRegistry().FrameworkController);

            var storeInfo = SubscriptionsController.FindStoreInfoForStore(storeName);
            var storeWebApplicationInstance = storeInfo.DazzleResourcesInstance;

            // The registry is closed before the data is changed; the saved controller reference is
            // still used for Save afterwards.
            DSRegistry.Close();

            storeWebApplicationInstance.Data[UpdatePropertyKeyName] = "false";

            frameworkController.Save();
        }
    }
}
