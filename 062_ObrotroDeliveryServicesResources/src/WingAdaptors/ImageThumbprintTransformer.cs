/*
 * Transformer that sets each resource's image thumbprint to its full icon hash and never filters
 * anything out. A hash already on the resource is reused. Otherwise one is generated by
 * FullIconHashGenerator through the cache, which keys on resource id and sequence number. The new
 * hash is written back to the resource so later passes find it directly.
 */
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class ImageThumbprintTransformer : BaseTransformer
    {
        public ImageThumbprintTransformer(IProvider provider)
            : this(provider, new ResourceDetailsCache<string>())
        {
        }

        public ImageThumbprintTransformer(IProvider provider, IResourceDetailsCache<string> fullIconHashCache)
            : base(provider)
        {
            if (fullIconHashCache == null)
            {
                throw new System.ArgumentNullException("fullIconHashCache");
            }
            fullIconHashGenerator = new FullIconHashGenerator();
            this.fullIconHashCache = fullIconHashCache;
        }

        protected override bool TransformAndFilterResource(Resource resource)
        {
            var fullIconHash = resource.GetFullIconHash();
            if (string.IsNullOrEmpty(fullIconHash))
            {
                fullIconHash = fullIconHashCache.GetOrCreateDetail(resource, fullIconHashGenerator.GenerateFullIconHash);
                if (!string.IsNullOrEmpty(fullIconHash))
                {
                    resource.SetFullIconHash(fullIconHash);
                }
            }

            if (!string.IsNullOrEmpty(fullIconHash))
            {
                resource.SetImageThumbprint(fullIconHash);
            }
            // Returning true keeps every resource, including those for which no hash could be
            // produced; such resources are left without a thumbprint.
            return true;
        }

        private readonly FullIconHashGenerator fullIconHashGenerator;
        private readonly IResourceDetailsCache<string> fullIconHashCache;
    }
}
