using System;
using System.Linq;
using com.obrotro.wing;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico;
using WingResource = com.obrotro.wing.core.Resource;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    public static class ResourceImageExtensions
    {
        // Order of operations:
        // 1) IconData
        // 2) ResourceAttributeNames.MultiImageIcons
        // 3) ResourceAttributeNames.MultiImageCollection
        // The MultiImageIcons (2. above) is present for very icon-resources and we dont want to deal with these, however 
        // it is not present for any bitmap icons, instead they are of type com.obrotro.wing.media.BufferedImageWrapper
        // and so we can fallback to support the 3rd case
        public static IImageCollection GetImageCollection(this WingResource resource)
        {
            if (resource == null) throw new ArgumentNullException("resource");

            var icoData = resource.GetFullIconData();

            if (icoData != null)
            {
                return new WingIco(icoData);
            }

            var multiImages = resource.GetMultiImageIcons();

            if (multiImages != null)
            {
                return new WingImageCollection(multiImages);
            }

            var multiImageContent = resource.GetMultiImageCollection();
            if (multiImageContent != null)
            {
                // Cast throws InvalidCastException when an item is not a WingImageContent. It runs
                // lazily, so the failure surfaces inside the WingImageContentCollection
                // constructor's ToList.
                var wrappedImages = multiImageContent.Cast<WingImageContent>();
                return new WingImageContentCollection(wrappedImages);
            }

            // If none of the above then no icon data is available
            return new WingImageCollection(new Icon[] {});
        }
    }
}
