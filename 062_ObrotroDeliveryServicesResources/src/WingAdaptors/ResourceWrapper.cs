namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    extern alias COREAPI;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using Obrotro.DeliveryServices.ResourcesCommon.Parsers;
    using Obrotro.DeliveryServices.ServiceLocator;
    using com.obrotro.wing.types;
    using Obrotro.DeliveryServices.WING.Adaptors;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    using COREAPI::com.obrotro.wing;
    using InternalAPI.MPSSourceApi;

    using PublicAPI.coreapi;

    using COREAPI::com.obrotro.wing.core;

    using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;

    /// <summary>
    /// A class presenting one or more wing <see cref="Resource"/>s as a single aggregated <see cref="Resource"/>.
    /// Provides common access to relevant attributes.
    /// </summary>
    public class ResourceWrapper
    {
        /// <summary>The secondary resource keyword</summary>
        private const String SecondaryResourceKeyword = "Secondary";

        /// <summary>The primary resource keyword</summary>
        private const String PrimaryResourceKeyword = "Primary";

        /// <summary>The tracer</summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>The rade offline mode parsers</summary>
        private static readonly IParser<RadeOfflineMode?> RadeOfflineModeParser = new XmlEnumParser<RadeOfflineMode>();

        /// <summary>The identifier</summary>
        private readonly String id;

        /// <summary>The publisher resource identifier</summary>
        private readonly String publisherResourceId;

        /// <summary>The publisher name</summary>
        private readonly String publisherName;

        /// <summary>The resource</summary>
        private readonly Resource resource;

        /// <summary>The resources</summary>
        private readonly List<Resource> resources;

        /// <summary>Flag: is the resource aggregated</summary>
        private readonly Boolean isAggregatedResource;

        /// <summary>Flag: is this a locked down store</summary>
        private readonly Boolean isLockedDownStore;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceWrapper"/> class.
        /// </summary>
        /// <param name="resource">The resource.</param>
        public ResourceWrapper(Resource resource)
            : this(resource, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceWrapper"/> class.
        /// </summary>
        /// <param name="resources">One or more resources to aggregate into a single logical instance.</param>
        /// <exception cref="System.ArgumentNullException">Resources cannot be empty</exception>
        /// <remarks>The first resource will be chosen as the master resource, any relevant items from subsequent resources will be merged with it.</remarks>
        public ResourceWrapper(List<Resource> resources)
            : this(resources[0], true)
        {
            // The chained constructor has already indexed resources[0], so a null list throws
            // NullReferenceException and an empty one ArgumentOutOfRangeException before this
            // check runs; it only guards against later reordering.
            if (resources.IsNullOrEmpty())
            {
                throw new ArgumentNullException("resources");
            }

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "Creating aggregated resource {0} from: {1}",
                    this.id,
                    resources.Select(r => r.GetId()).ToArrayString(","));

                // Members of one aggregate are expected to share an aggregation id; a mismatch is
                // only traced, the first resource's id still becomes this.id.
                List<String> aggregationIds = resources.Select(r => r.GetAggregationId()).Distinct().ToList();
                if (aggregationIds.Count > 1)
                {
                    Tracer.WriteVerbose(
                        "Mismatched aggregated ids:{0}",
                        aggregationIds.ToArrayString(","));
                }
            }

            // Zone ids are the union over all members, so the master resource ends up advertising
            // every zone any member belongs to, without duplicates.
            List<String> zoneIds = new List<String>();
            foreach (Resource rsc in resources)
            {
                if (!rsc.GetZoneIds().IsNullOrEmpty())
                {
                    // Union keeps first-seen order and drops repeats, e.g. {A,B} then {B,C} gives
                    // {A,B,C}.
                    zoneIds = zoneIds.Union(rsc.GetZoneIds()).ToList();
                }
            }

            // This overwrites the zone ids on the first resource itself, so the change is visible
            // to anyone else holding that object.
            this.resource.SetZoneIds(zoneIds);
            // Only the aggregating path leaves this.resources unset in the private constructor; it
            // must be assigned here or Enabled would throw.
            this.resources = resources;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceWrapper"/> class.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="isAggregatedResource">if set to <c>true</c> [is aggregated resource].</param>
        /// <exception cref="System.ArgumentNullException">resource</exception>
        private ResourceWrapper(Resource resource, Boolean isAggregatedResource)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }

            this.resource = resource;
            // For a single resource the list holds just that resource, so Resources and Enabled
            // work the same way for both kinds.
            if (!isAggregatedResource)
            {
                this.resources = new List<Resource>() { resource };
            }

            this.isAggregatedResource = isAggregatedResource;
            // An aggregate is identified by its shared aggregation id, a single resource by its
            // own id, so ids from both kinds can appear side by side.
            this.id = isAggregatedResource ? resource.GetAggregationId() : resource.GetId();
            // Cloud customer preferences take precedence over the configuration section; when
            // neither is registered the store counts as not locked down.
            ICloudCustomer cloudCustomer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
            if (cloudCustomer != null)
            {
                // A store with favorites disabled is treated as locked down, which makes every
                // resource mandatory (see IsMandatoryResource).
                this.isLockedDownStore = !cloudCustomer.Preferences.FavoritesEnabled;
            }
            else
            {
                ResourcesServiceSection resourceServices = ServiceLocation.GetInstanceOrDefault<ResourcesServiceSection>();
                if (resourceServices != null)
                {
                    this.isLockedDownStore = resourceServices.StoreLockedDown;
                }
            }

            this.publisherName = resource.GetPublisherName();
            this.publisherResourceId = resource.GetIdAtSource();
        }

        /// <summary>
        /// Gets the resource. This may be the resource or an aggregated resource created by combining other resources.
        /// </summary>
        /// <value>The resource.</value>
        public Resource Resource
        {
            get
            {
                return this.resource;
            }
        }

        /// <summary>
        /// Gets the resources underlying the aggregated resource. If there is only a single resource the list holds just that resource.
        /// </summary>
        /// <value>The resources.</value>
        public List<Resource> Resources
        {
            get
            {
                return this.resources;
            }
        }

        /// <summary>
        /// Gets a (normalized with no valid WING identifier characters) identifier for this resource.
        /// </summary>
        /// <value>The identifier.</value>
        public String Id
        {
            get
            {
                return this.id;
            }
        }
        
        /// <summary>
        /// Gets the resource ID at source.
        /// </summary>
        /// <value>The publisher resource ID.</value>
        public String PublisherResourceId 
        { 
            get 
            { 
                return this.publisherResourceId; 
            } 
        }

        /// <summary>
        /// Gets the publisher name.
        /// </summary>
        /// <value>The publisher name.</value>
        public String PublisherName 
        {
            get
            {
                return this.publisherName;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is aggregated resource].
        /// </summary>
        /// <value><c>true</c> if [is aggregated resource]; otherwise, <c>false</c>.</value>
        public Boolean IsAggregatedResource
        {
            get
            {
                return this.isAggregatedResource;
            }
        }

        /// <summary>
        /// Determines whether this instance is mandatory.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is mandatory; otherwise, <c>false</c>.
        /// </returns>
        public Boolean IsMandatoryResource
        {
            get
            {
                // A locked-down store forces every resource to be mandatory whatever the resource
                // says.
                return this.isLockedDownStore || this.resource.GetIsMandatory();
            }
        }

        /// <summary>
        /// Determines whether this instance is auto-subscribed.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is auto-subscribed; otherwise, <c>false</c>.
        /// </returns>
        public Boolean IsAutoProvisionedResource
        {
            get
            {
                return this.resource.GetIsAutoProvisioned();
            }
        }

        /// <summary>
        /// Determines whether this instance is treat as an app.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is treat as an app; otherwise, <c>false</c>.
        /// </returns>
        public Boolean IsTreatAsAppResource
        {
            get
            {
                return this.resource.GetIsTreatAsApp();
            }
        }

        /// <summary>
        /// Determines whether this resource is a secondary (alternate) resource for another resource.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is secondary resource; otherwise, <c>false</c>.
        /// </returns>
        public Boolean IsSecondaryResource
        {
            get
            {
                return this.HasKeyword(SecondaryResourceKeyword);
            }
        }
        
        /// <summary>
        /// Gets the type of the resource.
        /// </summary>
        /// <value>The type of the resource.</value>
        public String ResourceType
        {
            get
            {
                // Only the first listed type is reported; null when the resource has no type
                // array.
                return this.ResourceTypes.IfNotNull(resourceTypes => resourceTypes.FirstOrDefault());
            }
        }

        /// <summary>
        /// Gets the resource types.
        /// </summary>
        /// <value>The resource types.</value>
        public String[] ResourceTypes
        {
            get
            {
                return this.resource.GetResourceTypes();
            }
        }

        /// <summary>
        /// Determines whether this resource is enabled.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </returns>
        public Boolean Enabled
        {
            get 
            {
                // An aggregate counts as enabled when any of its members is, even if the master
                // resource is disabled.
                return this.resources.Any(r => r.GetEnabled());
            }
        }

        /// <summary>
        /// Gets the client types supported as an array of strings.
        /// </summary>
        /// <value>
        /// The client types.
        /// </value>
        public String[] ClientTypes
        {
            get
            {
                // The extended client types attribute is filled lazily from the access client
                // types on first read and then reused, so later changes to the access client types
                // are not picked up.
                if (!this.Resource.hasAttribute("Obrotro.MPS.AccessClientExtended"))
                {
                    // A null access client list is stored as an empty set, so the attribute still
                    // gets written and this branch is not repeated.
                    ClientType[] accessClientTypes = this.resource.GetAccessClientTypes() ?? new ClientType[0];
                    ResourceAttributeExtensions.SetExtendedClientTypes(this.resource, accessClientTypes.Select(x => x.ToString()));
                }

                return ResourceAttributeExtensions.GetExtendedClientTypes(this.resource);
            }
        }

        /// <summary>
        /// Gets the type of the server.
        /// </summary>
        /// <value>The type of the server.</value>
        public String ServerType
        {
            get
            {
                return this.Resource.GetServerType();
            }
        }

        /// <summary>
        /// Gets the display path (used e.g. to create folder structures for the desktop app).
        /// </summary>
        /// <value>The display path.</value>
        public String DisplayPath
        {
            get
            {
                return this.Resource.GetDisplayPath();
            }
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The name of the display.</value>
        public String DisplayName
        {
            get
            {
                return this.Resource.GetDisplayName();
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public String Description
        {
            get
            {
                // Null descriptions are returned as empty strings so callers need no null check.
                return this.Resource.GetDescription() ?? String.Empty;
            }
        }

        /// <summary>
        /// Gets the original description.
        /// </summary>
        /// <value>The original description.</value>
        public String OriginalDescription
        {
            get
            {
                return this.Resource.GetOriginalDescription() ?? String.Empty;
            }
        }

        /// <summary>
        /// Gets the file types supported.
        /// </summary>
        /// <value>The file types player.</value>
        public FileTypePlayer[] FileTypesPlayer
        {
            get
            {
                return ConvertValuesToArray(this.Resource.GetFileTypes(), ConvertWingToModel);
            }
        }

        /// <summary>
        /// Gets the image thumbprint.
        /// </summary>
        /// <value>The image thumbprint.</value>
        public String ImageThumbprint
        {
            get
            {
                return this.Resource.GetImageThumbprint();
            }
        }

        /// <summary>
        /// Gets the icon hash.
        /// </summary>
        /// <value>The icon hash.</value>
        public String FullIconHash
        {
            get
            {
                return this.Resource.GetFullIconHash();
            }
        }

        /// <summary>
        /// Gets the icon be displayed next towards this resource.
        /// </summary>
        /// <value><see cref="com.obrotro.wing.Icon" /></value>
        public Icon DisplayIcon
        {
            get
            {
                return this.Resource.GetDisplayIcon();
            }
        }

        /// <summary>
        /// Gets the full icon data be displayed next towards this resource.
        /// </summary>
        /// <value><see cref="IcoData" /></value>
        public IcoData FullIconData
        {
            get
            {
                return this.Resource.GetFullIconData();
            }
        }

        /// <summary>
        /// Gets the multi image icons.
        /// </summary>
        /// <value>The multi icon specifications.</value>
        public Icon[] MultiImageIcon
        {
            get
            {
                return this.Resource.GetMultiImageIcons();
            }
        }

        /// <summary>
        /// Gets the tags.
        /// </summary>
        /// <value>The tags.</value>
        public String[] Keywords
        {
            get
            {
                return this.Resource.GetKeywords();
            }
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>The properties.</value>
        public PropertyValues Properties
        {
            get
            {
                return this.resource.GetProperties();
            }
        }

        /// <summary>
        /// Gets the sequence number.
        /// </summary>
        /// <value>The sequence number.</value>
        public Int32? SequenceNumber
        {
            get
            {
                return this.Resource.GetSequenceNumber();
            }
        }

        /// <summary>
        /// Gets the access URL.
        /// </summary>
        /// <value>The access URL.</value>
        public String AccessUrl
        {
            get
            {
                return this.Resource.GetAccessUrl();
            }
        }

        /// <summary>
        /// Gets a value indicating whether [show on the desktop].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show on the desktop]; otherwise, <c>false</c>.
        /// </value>
        public Boolean? ShowOnDesktop
        {
            get
            {
                return this.Resource.GetShowOnDesktop();
            }
        }

        /// <summary>
        /// Gets a value indicating whether [show in the start menu].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show in the start menu]; otherwise, <c>false</c>.
        /// </value>
        public Boolean? ShowOnStartmenu
        {
            get
            {
                return this.Resource.GetStartMenuShow();
            }
        }

        /// <summary>
        /// Gets the start menu root.
        /// </summary>
        /// <value>The start menu root.</value>
        public String StartmenuRoot
        {
            get
            {
                return this.Resource.GetStartMenuRoot();
            }
        }

        /// <summary>
        /// Gets the start menu path.
        /// </summary>
        /// <value>The start menu path.</value>
        public String StartmenuPath
        {
            get
            {
                return this.Resource.GetStartMenuPath();
            }
        }

        /// <summary>
        /// Gets RADE license type.
        /// </summary>
        /// <value>The rade license type.</value>
        public RadeLicenseType? RadeLicenseType
        {
            get
            {
                return ConvertWingToModel(this.Resource.GetRadeLicenseType());
            }
        }

        /// <summary>
        /// Gets the rade offline mode.
        /// </summary>
        /// <value>The rade offline mode.</value>
        public RadeOfflineMode? RadeOfflineMode
        {
            get
            {
                // Values the parser cannot map give null rather than an exception.
                return RadeOfflineModeParser.Parse(this.Resource.GetRadeOfflineMode());
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has client hosted apps.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has client hosted apps; otherwise, <c>false</c>.
        /// </value>
        public Boolean? HasClientHostedApps
        {
            get
            {
                return this.Resource.GetHasClientHostedApps();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the resource use RTWI mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if RTWI mode enabled, <c>false</c> if seamless mode enabled, otherwise <c>null</c>.
        /// </value>
        public Boolean? UseRTWIMode
        {
            get
            {
                return this.Resource.GetUseRTWIMode();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance use connection bar.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance use connection bar; otherwise, <c>false</c>.
        /// </value>
        public Boolean? UseConnectionBar
        {
            get
            {
                return this.Resource.GetUseConnectionBar();
            }
        }

        /// <summary>
        /// Gets or sets the request scope.
        /// </summary>
        /// <value>The request scope.</value>
        /// <remarks>This allows us to augment the wing resource with additional context for the request.</remarks>
        public String RequestScope { get; set; }

        /// <summary>
        /// Gets or sets the desktop hostname.
        /// </summary>
        /// <value>
        /// The desktop hostname.
        /// </value>
        public String DesktopHostname
        { 
            get 
            { 
                return this.Resource.GetDesktopHostName(); 
            }

            set 
            {
                // Setters write through to the master resource, which is shared, not to a copy.
                this.Resource.SetDesktopHostname(value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the desktop assignment.
        /// </summary>
        /// <value>
        /// The type of the desktop assignment.
        /// </value>
        public DesktopAssignmentType DesktopAssignmentType
        {
            get
            {
                return this.Resource.GetDesktopAssignmentType();
            }

            set
            {
                this.Resource.SetDesktopAssignmentType(value);
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the instance app limit.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the instance app limit; otherwise, <c>false</c>.
        /// </value>
        public Boolean AppLimit
        {
            get
            {
                return this.Resource.GetAppLimit();
            }

            set
            {
                this.Resource.SetAppLimit(value);
            }
        }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public String Path
        {
            get
            {
                return this.Resource.GetPath();
            }

            set
            {
                this.Resource.SetPath(value);
            }
        }

        /// <summary>
        /// Gets or sets the command line argument.
        /// </summary>
        /// <value>
        /// The command line argument.
        /// </value>
        public String CommandLineArgument
        {
            get
            {
                return this.Resource.GetCommandLineArgument();
            }

            set
            {
                this.Resource.SetCommandLineArgument(value);
            }
        }

        /// <summary>
        /// Gets or sets the working directory.
        /// </summary>
        /// <value>
        /// The working directory.
        /// </value>
        public String WorkingDirectory
        {
            get
            {
                return this.Resource.GetWorkingDirectory();
            }

            set
            {
                this.Resource.SetWorkingDirectory(value);
            }
        }

        /// <summary>
        /// Converts values to array.
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="values">The values.</param>
        /// <param name="converter">The converter.</param>
        /// <returns>The converted values as an array or null if the values were null.</returns>
        private static TResult[] ConvertValuesToArray<TSource, TResult>(IEnumerable<TSource> values, Func<TSource, TResult> converter)
        {
            return values.IfNotNull(vs => vs.Select(converter).ToArray());
        }

        /// <summary>
        /// Converts WING file type into the model.
        /// </summary>
        /// <param name="fileType">Type of the file.</param>
        /// <returns>The converted file type model.</returns>
        private static FileTypePlayer ConvertWingToModel(FileType fileType)
        {
            // A null file type maps to a null entry in the resulting array rather than being
            // dropped.
            return fileType.IfNotNull(
                ft => new FileTypePlayer
                          {
                              Name = ft.Name,
                              Description = ft.Description,
                              MimeTypes = ft.SupportedMimeTypes,
                              FileExtensions = ft.SupportedExtensions,
                              IsDefault = ft.IsDefault,
                              Parameters = ft.Parameters
                          });
        }

        /// <summary>
        /// Converts WING streaming license into the model rade license type.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The converted value; or null if the WING value is invalid.</returns>
        private static RadeLicenseType? ConvertWingToModel(StreamingLicenseType value)
        {
            if (value == null)
            {
                return null;
            }

            // Any license value not in these four cases maps to null, the same as a missing value.
            if (StreamingLicenseType.ONLINE.Equals(value))
            {
                return Models.RadeLicenseType.Online;
            }

            if (StreamingLicenseType.OFFLINE.Equals(value))
            {
                return Models.RadeLicenseType.Offline;
            }

            if (StreamingLicenseType.ONLINE_STREAMING.Equals(value))
            {
                return Models.RadeLicenseType.OnlineStreaming;
            }

            if (StreamingLicenseType.OFFLINE_STREAMING.Equals(value))
            {
                return Models.RadeLicenseType.OfflineStreaming;
            }

            return null;
        }
        
        /// <summary>
        /// Determines whether the resource contains the keyword
        /// </summary>
        /// <param name="keyword">The keyword.</param>
        /// <returns>True if the keyword is found else false</returns>
        public Boolean HasKeyword(String keyword)
        {
            return this.Resource.HasKeyword(keyword);
        }
    }
}
