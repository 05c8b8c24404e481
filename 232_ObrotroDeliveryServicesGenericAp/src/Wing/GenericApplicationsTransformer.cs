/*
 * Adjusts resources coming from another provider: any resource carrying a configured marker
 * keyword takes the matching application's client type and is enabled. The constructor maps the
 * marker keyword of each enabled transform section to its application's client type. Every
 * resource passes the filter, and resources without a marker are left unchanged.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.GenericApplications.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using com.obrotro.wing.core;
using ResourceAttributeExtensions = Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.ResourceAttributeExtensions;
using BaseTransformer = Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.BaseTransformer;

namespace Obrotro.DeliveryServices.GenericApplications.Wing
{
    public class GenericApplicationsTransformer : BaseTransformer
    {
        /// <summary>
        /// Add throws when two enabled transforms share a marker keyword or a marker is null, so
        /// construction fails in either case.
        /// </summary>
        private readonly Dictionary<string, string> keywordToClientTypeLookup;
        /// <summary>
        /// Mirrors the dictionary keys so one call can check whether a resource has any marker
        /// before the per-keyword scan.
        /// </summary>
        private readonly List<string> keywords;

        public GenericApplicationsTransformer(IProvider provider, GenericApplicationsSection configuration)
            : base(provider)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            keywordToClientTypeLookup = new Dictionary<string, string>();
            keywords = new List<string>();

            foreach (var appConfig in configuration.Applications.Entries())
            {
                var transformConfig = appConfig.Transform;
                if (transformConfig == null || !transformConfig.Enabled)
                {
                    continue;
                }
                keywordToClientTypeLookup.Add(transformConfig.MarkerKeyword, appConfig.ClientType);
                keywords.Add(transformConfig.MarkerKeyword);
            }
        }

        protected override bool TransformAndFilterResource(Resource resource)
        {
            TransformIfGenericApplicationResource(resource);
            // Always true, so this transformer never removes a resource; it only changes some of
            // them.
            return true;
        }

        private void TransformIfGenericApplicationResource(Resource resource)
        {
            if (!resource.HasAnyKeyword(keywords))
            {
                return;
            }

            // When a resource has several markers, only the first match in dictionary enumeration
            // order is applied.
            foreach (KeyValuePair<string, string> pair in keywordToClientTypeLookup)
            {
                var keyword = pair.Key;
                var extendedClientTypes = pair.Value;
                if (resource.HasKeyword(keyword))
                {
                    // Replaces whatever client types the resource had with the single configured
                    // one.
                    resource.SetExtendedClientTypes(new[] { extendedClientTypes });
                    resource.SetEnabled(true);
                    break;
                }
            }
        }
    }
}
