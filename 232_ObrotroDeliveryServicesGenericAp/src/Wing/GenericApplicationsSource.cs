/*
 * Publishes configured generic applications as resources to the query pipeline. At construction,
 * each application with an enabled source section and a readable icon becomes a template resource,
 * and the others are dropped after logging. Each query clones the templates and filters the
 * copies, so callers can change results without altering the templates. Queries in the two
 * prelaunch scopes get an empty result instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.GenericApplications.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.types;
using PublicAPI.coreapi;
using ResourceAttributeExtensions = Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.ResourceAttributeExtensions;

namespace Obrotro.DeliveryServices.GenericApplications.Wing
{
    public class GenericApplicationsSource : BaseProvider, ISource, PasswordChanger, AccessTokenValidator, AccountFormatConverter, IdentityInfoRequester
    {
        public static readonly string GenericSourceName = "_Generic_";

        /// <summary>
        /// Scope names are compared case-insensitively, so "$prelaunch$" is ignored as well.
        /// </summary>
        private static readonly HashSet<string> scopesToIgnore = new HashSet<string>(new[]
            {
                "$PRELAUNCH$",
                "$ANONYMOUS_PRELAUNCH$",
            },
            StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Filled once by the constructor and never handed out directly; queries only ever see
        /// clones of these resources.
        /// </summary>
        private readonly List<Resource> templateResources;

        public GenericApplicationsSource(GenericApplicationsSection configuration)
            : this(configuration, new ImageFileReader())
        {
        }

        /// <summary>
        /// The image reader is used only while the templates are built here and is not kept.
        /// </summary>
        public GenericApplicationsSource(GenericApplicationsSection configuration, IImageReader imageReader)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            if (imageReader == null) throw new ArgumentNullException("imageReader");

            // Templates keep the configuration order; applications that GenerateResource rejects
            // come back as null and are removed.
            templateResources = configuration.Applications.Entries()
                                             .Select(appConfig => GenerateResource(appConfig, imageReader))
                                             .Where(resource => resource != null)
                                             .ToList();

        }

        public override async Task<QueryResult> findResourcesAsync(Query query, Context env)
        {
            // An ignored scope yields an empty list, which still goes through the query filter and
            // is returned with the same status as a normal result.
            var resources = !scopesToIgnore.Contains(env.ScopeInfo)
                       ? templateResources.Select(CloneResource).ToArray()
                       : new Resource[] {};
            return new QueryResult(query.filter(resources.ToList()), QueryStatus.FULL);
        }

        /// <summary>
        /// Synchronous twin of findResourcesAsync with identical logic; the two must change
        /// together.
        /// </summary>
        public override QueryResult findResources(Query query, Context env)
        {
            var resources = !scopesToIgnore.Contains(env.ScopeInfo)
                       ? templateResources.Select(CloneResource).ToArray()
                       : new Resource[] {};
            return new QueryResult(query.filter(resources.ToList()), QueryStatus.FULL);
        }

        public override string ComponentDescription { get { return "GenericApplications Integration Source"; } }

        /// <summary>
        /// Returns null when the source section is absent or disabled, or when no icon can be read.
        /// The client type comes from the application element, not from its source section.
        /// </summary>
        private static Resource GenerateResource(GenericApplicationElement appConfig, IImageReader imageReader)
        {
            var sourceConfig = appConfig.Source;
            if (sourceConfig == null || !sourceConfig.Enabled)
            {
                return null;
            }
            var icon = GenerateIcon(sourceConfig, imageReader);
            if (icon == null)
            {
                return null;
            }

            var resource = new ResourceImpl();
            resource.SetId(sourceConfig.ResourceId);
            resource.SetResourceTypes(new[] { "Obrotro.MPS.Application" });
            resource.SetDisplayName(sourceConfig.Title);
            // The display path is empty, so the resource sits at the top level rather than in a
            // folder.
            resource.SetDisplayPath(string.Empty);
            resource.SetDescription(sourceConfig.Summary);
            resource.SetExtendedClientTypes(new[] { appConfig.ClientType });
            // Copies the configured keywords into a fresh array.
            resource.SetKeywords(sourceConfig.Keywords.ToList().ToArray());
            resource.SetProperties(new PropertyValues(sourceConfig.PropertyValues.ToDictionary()));
            resource.SetFullIconData(icon);
            resource.SetEnabled(true);
            return resource;
        }

        /// <summary>
        /// An empty location is logged as an empty string rather than null, so the message shows a
        /// blank location.
        /// </summary>
        private static IcoData GenerateIcon(GenericApplicationSourceElement sourceConfig, IImageReader imageReader)
        {
            var imageLocation = sourceConfig.ImageLocation;
            if (string.IsNullOrEmpty(imageLocation))
            {
                GenericApplicationsLogger.LogInvalidImageLocationError(imageLocation ?? string.Empty);
                return null;
            }

            // A null result is logged again here as an invalid location, even if the reader has
            // already logged an invalid icon file for the same path.
            var icon = imageReader.ReadIcoData(imageLocation);
            if (icon == null)
            {
                TraceHelper.Tracer.WriteError("Failed to find ico for imageLocation: '{0}'", imageLocation);
                GenericApplicationsLogger.LogInvalidImageLocationError(imageLocation);
                return null;
            }

            return icon;
        }

        /// <summary>
        /// Gives each attribute key its own new list, so adding or removing values on the clone
        /// leaves the template alone; the values themselves are the same objects.
        /// </summary>
        private static Resource CloneResource(Resource original)
        {
            var newResource = new ResourceImpl();
            var oldMap = original.getAttributesForRead();
            var newMap = newResource.getAttributesForWrite();
            foreach (var pair in oldMap)
            {
                var key = pair.Key;
                var listValue = pair.Value;
                newMap[key] = new List<object>(listValue);;
            }

            return newResource;
        }

        public Dictionary<AccountInformation, FullAccountInfo> getFullAccountInfo(IEnumerable<AccountInformation> accountInfos)
        {
            throw new System.NotImplementedException();
        }

        public ChangePasswordResult changePassword(AccessToken token, string oldPassword, string newPassword)
        {
            throw new System.NotImplementedException();
        }

        public AccessTokenValidity checkAccessTokenWithExpiry(AccessToken token)
        {
            throw new System.NotImplementedException();
        }

        public AccessTokenValidity checkAccessTokenWithAccountInfo(SIDBasedToken token)
        {
            throw new System.NotImplementedException();
        }

        public async Task<AccessTokenValidity> checkAccessTokenWithExpiryAsync(AccessToken token)
        {
            throw new System.NotImplementedException();
        }

        public async Task<AccessTokenValidity> checkAccessTokenWithAccountInfoAsync(SIDBasedToken token)
        {
            throw new System.NotImplementedException();
        }

        public async Task fillInUserIdentityInfo(SIDBasedToken token)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Always the fixed source name "_Generic_".
        /// </summary>
        public string Name { get { return GenericSourceName; } }

        public bool RequiresAuthentication { get { return false; } }

        public bool IsRequired { get { return true; } }
    }
}
