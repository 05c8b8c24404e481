/*
 * Turns App records from an XML client into Resource objects for one MPSSourceImpl: published
 * applications, desktops and documents go through BuildAppAndDocResources and CreateResource,
 * active sessions through BuildSessionResource, and the per-source session controller through
 * BuildSessionControlResource. The constructor captures the source, its farm type, a normalised
 * aggregation group and flags for which client types the source supports. All builders read that
 * state and never change it. The static constructor resolves the image substituter and feature
 * toggle state once for all instances. CreateResource fills common fields, branches on document,
 * desktop or application, attaches launch, control and workflow objects, picks icons, and finally
 * parses the description for keywords.
 */
using com.obrotro.wing;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.resourceconverters;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.util;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using InternalAPI.MPSSourceApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using com.obrotro.wing.config;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// Converter for turning XML Client App instances into Resource instances
    /// </summary>
    [Localizable(false)]
    public sealed class ResourceConverter
    {
        private static readonly Tracer Tracer = WingTraceHelper.Tracer;

        /// <summary>
        /// Resolved once in the static constructor and never null, because a no-op substituter is
        /// used when none is registered; CreateResource asks it for the full icon before falling
        /// back to the App's own icon data.
        /// </summary>
        private static readonly IResourceImageSubstituter ImageSubstituter;

        private readonly MPSSourceImpl source;
        private readonly FarmType farmType;
        private readonly string aggregationGroup;

        /// <summary>
        /// These three flags are snapshots of source.ClientTypeList taken in the constructor.
        /// GetCanonicalisedClientTypes uses them to drop client types the source cannot serve, so
        /// later changes to the list are not seen by this instance.
        /// </summary>
        private readonly bool SourceSupportsIca;
        private readonly bool SourceSupportsRade;
        private readonly bool SourceSupportsRdp;

        /// <summary>
        /// The parser for parsing resource description
        /// </summary>
        private readonly DescriptionParser descriptionParser;

        /// <summary>
        /// The state of feature toggle
        /// </summary>
        private static readonly IFeatureToggleState featureToggleState;

        /// <summary>
        /// Runs once before the first use of the type. featureToggleState may stay null; every
        /// check of it treats null as the feature being enabled.
        /// </summary>
        static ResourceConverter()
        {
            var imageSubstituter = ServiceLocation.GetInstanceOrDefault<IResourceImageSubstituter>();
            ImageSubstituter = imageSubstituter ?? new NoOpResourceImageSubstituter();
            featureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
        }

        /// <summary>
        /// Constructor to create an instance of MPS ResourceConverter.
        /// </summary>
        public ResourceConverter(MPSSourceImpl source, string aggregationGroup)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            this.descriptionParser = new DescriptionParser();

            this.source = source;
            // An empty string is normalised to null so that every later test is a single null
            // check. For example, "" becomes null, which turns off aggregation in
            // IsInitialAppAggregated and CreateResource.
            this.aggregationGroup = !String.IsNullOrEmpty(aggregationGroup) ? aggregationGroup : null;
            // Dereferences source.FarmConfig and source.ClientTypeList, so both must be non-null
            // when the converter is built.
            this.farmType = source.FarmConfig.FarmType;
            this.SourceSupportsIca = source.ClientTypeList.Contains(ClientType.ICA_30);
            this.SourceSupportsRade = source.ClientTypeList.Contains(ClientType.RADE);
            this.SourceSupportsRdp = source.ClientTypeList.Contains(ClientType.RDP);
        }

        /// <summary>
        /// Builds a <see cref="Resource"/> which represents an active application session.
        /// </summary>
        /// <remarks>
        /// The <paramref name="initialApp"/> associated with <paramref name="session"/> must be provided.
        /// All apps currently in this session group must also be provided in <paramref name="allApps"/>
        /// </remarks>
        /// <param name="session">Original session from XML Client.</param>
        /// <param name="initialApp">Initial app for this session from XML Client.</param>
        /// <param name="allApps">All apps associated with the session - includes the initial app.</param>
        /// <param name="farmConfig">Farm config</param>
        /// <param name="treatDesktopsAsApps">Flag that indicates whether treating desktops as apps</param>
        /// <returns>A Resource representing this application session.</returns>
        public Resource BuildSessionResource(App session, App initialApp, List<App> allApps, MPSFarmConfig farmConfig,
            bool treatDesktopsAsApps)
        {
            // Session resources carry only the type "Obrotro.MPS.Session"; the kind of app the
            // session runs is recorded separately through SetSessionResourceType further down.
            Resource sessionResource = new ResourceImpl();

            sessionResource.SetResourceTypes(new[] { "Obrotro.MPS.Session" });
            // The id joins the source name, host id and session id with '.', so a source "FarmA",
            // host "h1" and session "7" give "FarmA.h1.7".
            sessionResource.SetId(source.Name + '.' + session.HostId + '.' + session.SessionId);
            sessionResource.SetDisplayName(initialApp.DisplayName);
            sessionResource.SetNameOfSource(source.Name);
            sessionResource.SetTypeOfSource(farmType);
            // IdAtSource and remote access come from the session record, while the display name,
            // desktop flag and display attributes come from initialApp.
            sessionResource.SetIdAtSource(session.AppName);
            sessionResource.SetRemoteAccessEnabled(!session.IsDisabled);
            sessionResource.SetServerType(session.ServerType);
            sessionResource.SetHostId(session.HostId);
            sessionResource.SetHostIdType(session.HostIdType);
            sessionResource.SetSessionId(session.SessionId);
            sessionResource.SetAppIsDesktop(initialApp.IsDesktop);
            sessionResource.SetZoneIds(session.ZoneIds);
            // Product and RestrictPoPs are copied only when the toggle is on or no toggle state
            // was registered; FeedGuid is copied either way.
            if (featureToggleState == null || featureToggleState.IsEnabled("StoreFrontGWaaS_Product_RestrictPop"))
            {
                sessionResource.SetProduct(farmConfig.Product);
                sessionResource.SetRestrictPoPs(farmConfig.RestrictPoPs);
            }
            sessionResource.SetFeedGuid(farmConfig.FeedGuid);

            // Only the keywords of the parsed description are used here. Unlike CreateResource,
            // the session resource's description is never set or cleaned.
            ParsedDescription parsedDescription = descriptionParser.ParseDescription(initialApp.Description);
            if (!CollectionUtils.IsNullOrEmpty(parsedDescription.Keywords))
            {
                sessionResource.SetKeywords(parsedDescription.Keywords);
                // The TreatAsApp keyword is matched ignoring case, so "treatasapp" also counts.
                if (parsedDescription.Keywords.Any(kw => kw.Equals("TreatAsApp", StringComparison.OrdinalIgnoreCase)))
                {
                    sessionResource.SetIsTreatAsApp(true);
                }
            }

            // The resource type chosen for a desktop depends on the TreatAsApp flag, which may
            // come from the keyword above or from treatDesktopsAsApps. Both must be applied before
            // SetSessionResourceType runs. Non-desktop sessions are always
            // "Obrotro.MPS.Application".
            if (initialApp.IsDesktop)
            {
                if (treatDesktopsAsApps)
                {
                    sessionResource.SetIsTreatAsApp(true);
                }
                AddDesktopAssignmentTypeAttribute(initialApp, sessionResource);

                sessionResource.SetDesktopHostName(initialApp.DesktopHostName);
                // initialApp.Settings is dereferenced here, so desktop apps must carry settings.
                UpdateResourceWithLocalAppAccessSettings(sessionResource, initialApp.Settings);
                sessionResource.SetSessionResourceType(sessionResource.GetIsTreatAsApp() ? "Obrotro.MPS.Application" : "Obrotro.MPS.Desktop");
            }
            else
            {
                sessionResource.SetSessionResourceType("Obrotro.MPS.Application");
            }

            var cookies = GetCookies(session);
            if (cookies != null)
            {
                sessionResource.SetClientCookies(cookies);
            }

            AddDisplaySizeAttribute(initialApp, sessionResource);
            AddColorDepthAttribute(initialApp, sessionResource);
            AddAudioQualityAttribute(initialApp, sessionResource);
            AddEncryptionAttribute(initialApp, sessionResource);

            sessionResource.SetPublisherName(initialApp.PublisherName);

            // Determine whether to show this app aggregated or not
            if (IsInitialAppAggregated(initialApp, allApps))
            {
                // An aggregated session points at the id built from the aggregation group, display
                // name and folder, matching what CreateResource assigns as the aggregation id.
                // Otherwise it points at the source-name and app-name id that CreateResource uses
                // as the resource id.
                sessionResource.SetInitialAppResourceAggregated(true);
                sessionResource.SetInitialAppResourceId(GetAggregatedResourceId(initialApp));
            }
            else
            {
                sessionResource.SetInitialAppResourceAggregated(false);
                sessionResource.SetInitialAppResourceId(GetSingleResourceId(initialApp));
            }

            sessionResource.SetSslEnabled(initialApp.SSLEnabled);

            // Sessions built here always start in the DISCONNECTED state.
            sessionResource.SetSessionState(MPSSessionState.DISCONNECTED);

            // Attach control interface
            sessionResource.SetLaunch(new MPSLaunchImpl(source, sessionResource));

            // ICA client types are supported by even PS sources so we hard code here.
            sessionResource.AppendAccessClientType(ClientType.ICA_30);

            // Set aggregation group is defined on the source
            if (aggregationGroup != null)
            {
                sessionResource.SetAggregationGroup(this.aggregationGroup);
            }

            return sessionResource;
        }

        /// <summary>
        /// Decides whether a session's initial app is aggregated. With no aggregation group the
        /// answer is false, and a non-desktop app is always aggregated. A desktop is aggregated
        /// only if no other desktop in allApps with a different AppName has the same display name
        /// and folder. For example, desktops A and B both named "Office" in folder "Work" block
        /// each other, so each maps to its single resource id. The AppName test keeps the initial
        /// app from matching itself.
        /// </summary>
        private bool IsInitialAppAggregated(App initialApp, List<App> allApps)
        {
            // Aggregation is triggered by source having aggregation groups defined
            if (aggregationGroup == null)
            {
                return false;
            }

            // Apps are always aggregated
            if (!initialApp.IsDesktop)
            {
                return true;
            }

            // Check all apps (desktops) against initial app for resource ID match
            bool otherDesktopsWithTheSameId = allApps.Any(a => a.IsDesktop &&
                a.AppName != initialApp.AppName &&
                HaveSameAggregationResourceId(a, initialApp));

            return !otherDesktopsWithTheSameId;
        }

        private string GetSingleResourceId(App app)
        {
            // Same id format as CreateResource uses for SetId, so a session can be linked back to
            // its published resource.
            return SingleResourceId.Format(source.Name, app.AppName);
        }

        private string GetAggregatedResourceId(App app)
        {
            string appDisplayName = app.DisplayName;
            string appFolder = app.Folder;
            // Two apps with equal display name and folder in the same aggregation group get equal
            // ids. That is what lets them be merged and what the duplicate-desktop check in
            // BuildAppAndDocResources detects.
            return AggregatedResourceId.Format(aggregationGroup, appDisplayName, appFolder);
        }

        private static bool HaveSameAggregationResourceId(App app1, App app2)
        {
            // Compares exactly the two inputs of GetAggregatedResourceId; the group is the same
            // for every app in this converter. The == comparison is ordinal and case-sensitive, so
            // "Office" and "office" differ.
            return app1.DisplayName == app2.DisplayName && app1.Folder == app2.Folder;
        }

        /// <summary>
        /// Converts list of app and doc instances into MPS Resources.
        /// </summary>
        /// <param name="farmConfig">The FarmConfig.</param>
        /// <param name="publishedAppsAndDocs">List of published application instance from the XML Client.</param>
        /// <param name="env">List of application environment from the XML Client.</param>
        /// <param name="requiredResourceTypes">The resource types that are enumerated.</param>
        /// <returns>Returns list of MPS Resource instances that are converted.</returns>
        public List<Resource> BuildAppAndDocResources(MPSFarmConfig farmConfig, List<App> publishedAppsAndDocs, Context env,
            HashSet<string> requiredResourceTypes, bool treatDesktopsAsApps)
        {
            // requiredResourceTypes must be non-null; each of the three flags turns on one
            // category, and any other entries are ignored.
            bool getApplications = requiredResourceTypes.Contains("Obrotro.MPS.Application");
            bool getDesktops = requiredResourceTypes.Contains("Obrotro.MPS.Desktop");
            bool getDocuments = requiredResourceTypes.Contains("Obrotro.MPS.Document");

            var allResources = new List<Resource>();
            // A null or empty app list yields an empty result list, and the duplicate check and
            // trace still run.
            bool hasPublishedApplicationOrDocs = publishedAppsAndDocs != null && publishedAppsAndDocs.Count > 0;
            if (hasPublishedApplicationOrDocs)
            {
                foreach (App loopApp in publishedAppsAndDocs)
                {
                    bool isContent = loopApp.IsContent;
                    bool isDesktop = loopApp.IsDesktop;
                    // An app flagged as both content and desktop passes the desktop or the
                    // document filter. CreateResource still builds it as a Document, because
                    // IsContent is checked first there.
                    bool isApp = !isContent && !isDesktop;

                    // For example, requiredResourceTypes {"Obrotro.MPS.Desktop"} keeps only
                    // desktops and skips applications and documents.
                    bool loopAppWanted = (getApplications && isApp) ||
                                         (getDesktops && isDesktop) ||
                                         (getDocuments && isContent);

                    if (loopAppWanted)
                    {
                        allResources.Add(CreateResource(loopApp, farmConfig, treatDesktopsAsApps));
                    }
                }
            }

            // Runs only for the farm types listed in FarmSupportsMultipleAssignedDesktops.
            if (FarmSupportsMultipleAssignedDesktops(farmConfig))
            {
                // Only resources whose first resource type is Obrotro.MPS.Desktop take part, and
                // only groups with more than one member are collected. Resources built without an
                // aggregation group have a null aggregation id and so group together under null.
                List<Resource> dupeIdDesktops =
                    allResources.Where(r => ("Obrotro.MPS.Desktop" == r.GetResourceTypes().FirstOrDefault()))
                        .GroupBy(r => r.GetAggregationId())
                        .Where(g => g.Count() > 1)
                        .SelectMany(g => g).ToList();

                // Clearing the aggregation id stops the duplicates from being merged into one
                // entry. For example, two "Office" desktops in folder "Work" both end with a null
                // id, while their aggregation group stays set.
                dupeIdDesktops.ForEach(desktop => desktop.SetAggregationId(null));

                // The joined id list is only built when verbose tracing is on, which avoids the
                // string work otherwise.
                if (Tracer.TraceVerbose)
                {
                    String dupeIdDesktopIds = dupeIdDesktops.Select(d => d.GetIdAtSource()).ToArrayString(",");
                    Tracer.WriteVerbose("The following desktops had multiple assignments so are not being aggregated: {0}", dupeIdDesktopIds);
                }
            }

            // The second count is of the input records, so it differs from the first when filters
            // drop some apps.
            Tracer.WriteVerbose("Built {0} resources from {1} AppData instances for farm:{2} aggregation group:{3}",
                allResources.Count, ((publishedAppsAndDocs == null) ? 0 : publishedAppsAndDocs.Count), farmConfig.Name, aggregationGroup);
            return allResources;
        }

        /// <summary>
        /// Returns whether or not a farm type supports multiple assigned desktops with the same name
        /// </summary>
        private static bool FarmSupportsMultipleAssignedDesktops(MPSFarmConfig farmConfig)
        {
            FarmType farmType = farmConfig.FarmType;
            // Only these three farm types take part in the duplicate-desktop check; any other farm
            // type leaves aggregation ids as CreateResource set them.
            return farmType == FarmType.RalveVan || farmType == FarmType.XenApp || farmType == FarmType.VDIinaBox;
        }

        /// <summary>
        /// Creates a MPS Resource from an XML Client App instance.
        /// </summary>
        /// <param name="app">The App instance.</param>
        /// <param name="farmConfig">Farm config for the farm from where the apps are enumerated</param>
        /// <param name="treatDesktopsAsApps">Flag that indicates whether treating desktops as apps</param>
        /// <returns>Returns MPS Resource instance.</returns>
        private Resource CreateResource(App app, MPSFarmConfig farmConfig, bool treatDesktopsAsApps)
        {
            Resource appResource = new ResourceImpl();
            // Set by an "assign-on-first-use" assignment type or by the "machine-poweroff"
            // permission. When true, a desktop control object is attached. Both checks sit in the
            // non-document branch, so documents never get desktop control.
            bool canUnassign = false;

            // Same format as GetSingleResourceId, so the id depends only on the source name and
            // the app name.
            appResource.SetId(SingleResourceId.Format(source.Name, app.AppName));
            appResource.SetDisplayPath(app.Folder);

            // The DisplayName is set here from app.DisplayName. But, the lower layers shall rectify the name for apps from 
            // RalveVan farms based on the type of application (IsContent, IsDesktop, HasContent etc)
            String displayName = app.DisplayName;
            appResource.SetDisplayName(displayName);

            // With no aggregation group, both the group and the aggregation id stay unset. The id
            // is null in that case, which the duplicate grouping later treats as one shared key.
            if (aggregationGroup != null)
            {
                appResource.SetAggregationGroup(this.aggregationGroup);
                appResource.SetAggregationId(GetAggregatedResourceId(app));
            }

            appResource.SetDescription(app.Description);
            appResource.SetNameOfSource(source.Name);
            appResource.SetTypeOfSource(farmType);
            appResource.SetIdAtSource(app.AppName);
            appResource.SetSequenceNumber(app.SequenceNum);
            appResource.SetServerType(app.ServerType);
            appResource.SetShowOnDesktop(app.Desktop);
            appResource.SetStartMenuShow(app.Startmenu);
            appResource.SetStartMenuRoot(app.StartmenuRoot);
            appResource.SetStartMenuPath(app.StartmenuPath);
            appResource.SetRemoteAccessEnabled(app.RemoteAccessEnabled);
            appResource.SetEnabled(!app.IsDisabled);
            appResource.SetPublisherName(app.PublisherName);
            appResource.SetZoneIds(app.ZoneIds);
            // Same toggle rule as in BuildSessionResource: a missing toggle state counts as
            // enabled.
            if (featureToggleState == null || featureToggleState.IsEnabled("StoreFrontGWaaS_Product_RestrictPop"))
            {
                appResource.SetProduct(farmConfig.Product);
                appResource.SetRestrictPoPs(farmConfig.RestrictPoPs);
            }
            appResource.SetFeedGuid(farmConfig.FeedGuid);

            // Documents get only a type, an access URL and client types. The display attributes,
            // launch, control and local access settings below apply only to applications and
            // desktops.
            if (app.IsContent)
            {
                appResource.SetResourceTypes(new[] { "Obrotro.MPS.Document" });
                appResource.SetAccessUrl(app.ContentAddress);

                // A null result, for empty or missing raw types, leaves access client types unset;
                // a non-empty list with nothing usable sets an empty list.
                var clientTypes = GetCanonicalisedClientTypes(app.ClientTypes);
                if (clientTypes != null)
                {
                    appResource.SetAccessClientTypes(clientTypes);
                }
            }
            else
            {
                if (app.IsDesktop)
                {
                    appResource.SetResourceTypes(new[] { "Obrotro.MPS.Desktop" });

                    // Apps with no assignment type get no assignment attribute and cannot set
                    // canUnassign this way.
                    if (app.DesktopAssignmentType != null)
                    {
                        AddDesktopAssignmentTypeAttribute(app, appResource);
                        // Matched ignoring case, so "Assign-On-First-Use" also enables
                        // unassignment.
                        if (Strings.EqualsIgnoreCase(app.DesktopAssignmentType, "assign-on-first-use"))
                        {
                            canUnassign = true;
                        }
                    }

                    appResource.SetDesktopHostName(app.DesktopHostName);
                }
                else
                {
                    appResource.SetResourceTypes(new[] { "Obrotro.MPS.Application" });
                }
                // From here on app.Settings is dereferenced repeatedly, so applications and
                // desktops must carry settings.
                AddVPreferAttribute(app, appResource);
                AddDisplaySizeAttribute(app, appResource);
                AddColorDepthAttribute(app, appResource);
                AddAudioQualityAttribute(app, appResource);
                AddEncryptionAttribute(app, appResource);
                // File type attributes are copied only when the farm config has FTAEnabled set.
                if (farmConfig.FTAEnabled)
                {
                    AddFileTypeAttributes(app, appResource);
                }

                appResource.SetSslEnabled(app.SSLEnabled);

                IEnumerable<ClientType> dsClientTypes = GetCanonicalisedClientTypes(app.ClientTypes);
                if (dsClientTypes != null)
                {
                    appResource.SetAccessClientTypes(dsClientTypes);
                }

                // Client-hosted apps
                if (app.Settings.RadeInitialApp != null)
                {
                    // Each of these values is set only when the corresponding settings field is
                    // non-null; otherwise the resource keeps its default.
                    appResource.SetRadeInitialApp(app.RadeInitialApp);
                }
                if (app.Settings.RadeExtraCmdLine != null)
                {
                    appResource.SetRadeExtraCmdLine(app.RadeExtraCmdLine);
                }
                // Defaults fill in missing values: a null offline mode becomes "none", and a
                // license type that fromString cannot map becomes ONLINE.
                appResource.SetRadeOfflineMode(app.RadeOfflineMode ?? "none");
                StreamingLicenseType licensetype = StreamingLicenseType.fromString(app.RadeLicenseType);
                appResource.SetRadeLicenseType(licensetype ?? StreamingLicenseType.ONLINE);

                if (app.Settings.RadeRunSaferLevel != null)
                {
                    appResource.SetRadeRunSaferLevel(app.RadeRunSaferLevel);
                }

                appResource.SetAppIsDesktop(app.IsDesktop);

                // The permission check is case-sensitive and tolerates a null permission list.
                // Power-off permission also enables the desktop control object below.
                if (app.Permissions != null && app.Permissions.Contains("machine-poweroff"))
                {
                    appResource.SetDesktopCanPowerOff(true);
                    canUnassign = true;
                }

                var cookies = GetCookies(app);
                if (cookies != null)
                {
                    appResource.SetClientCookies(cookies);
                }

                // The control object is attached only after both sources of canUnassign have been
                // checked; moving it earlier would miss the permission case.
                if (canUnassign)
                {
                    appResource.SetDesktopControl(new MPSDesktopControlImpl(source, appResource));
                }

                // Attach control interface
                appResource.SetLaunch(new MPSLaunchImpl(source, appResource));

                // Set local access settings
                UpdateResourceWithLocalAppAccessSettings(appResource, app.Settings);
            }

            // A multi-image icon list wins over the single icon. The display icon is the first
            // entry with ColorDepth 4 and Size 32, and if none matches, no display icon is set.
            // With only a single icon, it serves as both the icon list and the display icon.
            if (!CollectionUtils.IsNullOrEmpty(app.IconData))
            {
                // Set multi image icons.
                appResource.SetMultiImageIcons(app.IconData);

                // Set default display icon.
                Icon displayIcon = app.IconData.FirstOrDefault(icon => icon.ColorDepth == 4 && icon.Size == 32);
                if (displayIcon != null)
                {
                    appResource.SetDisplayIcon(displayIcon);
                }
            }
            else if (app.Icon != null)
            {
                // Set single image icon as both DisplayIcon and IconData.
                appResource.SetMultiImageIcons(new[] { app.Icon });
                appResource.SetDisplayIcon(app.Icon);
            }

            // Set IconsInfo.
            Icon[] multiImageIcons = appResource.GetMultiImageIcons();
            // Icon info is derived from whatever icon list was just stored, so each entry is
            // described by its size and colour depth with the format "raw".
            if (multiImageIcons != null)
            {
                appResource.SetMultiImageIconsInfo(multiImageIcons.Select(ConvertToIconType));
            }

            // Set FullIconData and FullIconHash.
            IcoData fullIconData;
            string fullIconHash;
            // The substituter gets the first chance, using the partly built resource. Only when it
            // returns false are the App's own data and hash used. The hash is always stored, even
            // if null, while the data is stored only when non-null.
            if (!ImageSubstituter.GetResourceFullIcon(appResource, out fullIconData, out fullIconHash))
            {
                // Default to the stock app data.
                fullIconData = app.FullIconData;
                fullIconHash = app.FullIconHash;
            }
            appResource.SetFullIconHash(fullIconHash);
            if (fullIconData != null)
            {
                appResource.SetFullIconData(fullIconData);
            }

            // A workflow object is attached only when the source reports workflow support.
            if (source.GetWorkflowSupported())
            {
                appResource.SetWorkflow(new MPSResourceWorkflowImpl(source, appResource));
            }

            // Must run after SetDescription, since it reads the stored description and replaces it
            // with the cleaned text. It may also set the mandatory, auto-provisioned and
            // TreatAsApp flags.
            ProcessDescription(appResource);

            // For desktops this sets TreatAsApp regardless of keywords; a TreatAsApp keyword found
            // by ProcessDescription also sets it, even for a non-desktop.
            if (app.IsDesktop && treatDesktopsAsApps)
            {
                appResource.SetIsTreatAsApp(true);
            }

            return appResource;
        }

        /// <summary>
        /// A null or empty description skips parsing entirely, leaving keywords and properties
        /// unset.
        /// </summary>
        private void ProcessDescription(Resource resource)
        {
            var description = resource.GetDescription();
            if (String.IsNullOrEmpty(description))
            {
                return;
            }

            var parsedDescription = descriptionParser.ParseDescription(description);
            ProcessParsedDescription(resource, parsedDescription);
        }

        private static void ProcessParsedDescription(Resource resource, ParsedDescription parsedDescription)
        {
            // When the parser finds neither keywords nor properties, the description stays as
            // given and no original description is recorded.
            if (parsedDescription == null)
            {
                return;
            }

            if (parsedDescription.Keywords == null && parsedDescription.Properties == null)
            {
                return;
            }

            // Keeps the raw text before it is replaced, so the unparsed description remains
            // available.
            resource.SetOriginalDescription(resource.GetDescription());

            // Set the new description and update the resource keywords, if necessary
            resource.SetDescription(parsedDescription.CleanedDescription);

            if (parsedDescription.Keywords != null)
            {
                // The set ignores case and collapses duplicates, so "Mandatory" and "mandatory"
                // both set the flag and count as one keyword.
                var keywordSet = new HashSet<string>(parsedDescription.Keywords, StringComparer.OrdinalIgnoreCase);
                if (keywordSet.Contains("mandatory"))
                {
                    resource.SetIsMandatory(true);
                }

                if (keywordSet.Contains("auto"))
                {
                    resource.SetIsAutoProvisioned(true);
                }

                if (keywordSet.Contains("TreatAsApp"))
                {
                    resource.SetIsTreatAsApp(true);
                }

                // Stored keywords exclude every entry of ResourceKeywords.RemovedKeywords,
                // compared ignoring case. The flags set above are decided before this removal.
                resource.SetKeywords(keywordSet.Except(ResourceKeywords.RemovedKeywords, StringComparer.OrdinalIgnoreCase));
            }

            if (parsedDescription.Properties != null)
            {
                // Properties are copied as the parser returned them.
                resource.SetProperties(parsedDescription.Properties);
            }
        }

        /// <summary>
        /// Updates resource with local app access settings
        /// </summary>
        private static void UpdateResourceWithLocalAppAccessSettings(Resource r, AppSettings settings)
        {
            // Copies three flags from the settings; settings must be non-null.
            r.SetHasClientHostedApps(settings.HasClientHostedApps);
            r.SetUseRTWIMode(settings.UseRTWIMode);
            r.SetUseConnectionBar(settings.UseConnectionBar);
        }

        // Helper method to convert from com.obrotro.wing.Icon to com.obrotro.wing.types.IconType
        private static IconType ConvertToIconType(Icon icon)
        {
            //Newer versions of PS+ support raw, other formats are bitmaps
            return new IconType(icon.Size, icon.ColorDepth, "raw");
        }

        /// <summary>
        /// Maps raw client type strings to the types this source can serve. Null or empty input
        /// returns null. An ICA_30 entry or the literal "all" (case-sensitive) adds ICA_30 and RDP,
        /// each only if the source supports it. RADE is added only if the source supports it. Other
        /// application client types follow in input order, with duplicates kept. For example,
        /// ["all", "rade"] on a source supporting ICA_30 and RDP but not RADE gives [ICA_30, RDP].
        /// </summary>
        private IEnumerable<ClientType> GetCanonicalisedClientTypes(String[] rawClientTypes)
        {
            if (CollectionUtils.IsNullOrEmpty(rawClientTypes))
            {
                return null;
            }

            bool anyIcaConnectivity = false;
            bool anyRadeConnectivity = false;

            var appClientTypes = new System.Collections.Generic.List<ClientType>();

            foreach (String ClientTypeString in rawClientTypes)
            {
                ClientType type = ClientType.fromString(ClientTypeString);
                // Raw strings that map to none of these branches are dropped silently.
                if (ClientType.ICA_30 == type || ClientTypeString == "all")
                {
                    anyIcaConnectivity = true;
                }
                else if (ClientType.RADE == type)
                {
                    anyRadeConnectivity = true;
                }
                else if (ClientType.IsApplicationClientType(type))
                {
                    appClientTypes.Add(type);
                }
            }

            var canonicalisedClientTypes = new List<ClientType>();

            // The order of the result is fixed: RADE first, then ICA_30, then RDP, then the
            // application client types.
            if (anyRadeConnectivity && SourceSupportsRade)
            {
                canonicalisedClientTypes.Add(ClientType.RADE);
            }
            if (anyIcaConnectivity)
            {
                if (SourceSupportsIca)
                {
                    canonicalisedClientTypes.Add(ClientType.ICA_30);
                }
                if (SourceSupportsRdp)
                {
                    canonicalisedClientTypes.Add(ClientType.RDP);
                }
            }

            canonicalisedClientTypes.AddRange(appClientTypes);

            return canonicalisedClientTypes;
        }

        private static void AddVPreferAttribute(App app, Resource r)
        {
            //Vipr only resource settings
            r.SetAppLimit(app.Settings.AppLimit);
            // Copies path, command line and working directory straight from app.Settings with no
            // checks beyond Settings being non-null.
            r.SetPath(app.Settings.Path);
            r.SetCommandLineArgument(app.Settings.CommandLineArgument);
            r.SetWorkingDirectory(app.Settings.WorkingDirectory);
        }

        private static void AddDisplaySizeAttribute(App app, Resource r)
        {

            // The window type is compared with Equals, which is case-sensitive, against the four
            // known values. Null or any other value leaves the display size unset.
            String windowType = app.WindowType;
            AppDisplaySize size = null;
            if (windowType != null)
            {
                if (windowType.Equals(AppDisplaySize.PIXELS))
                {
                    size = AppDisplaySize.fromPixels(app.WindowWidth, app.WindowHeight);
                }
                else if (windowType.Equals(AppDisplaySize.PERCENT))
                {
                    size = AppDisplaySize.fromPercentage(app.WindowPercentage);
                }
                else if (windowType.Equals(AppDisplaySize.FULLSCREEN))
                {
                    size = AppDisplaySize.fromFullScreen();
                }
                else if (windowType.Equals(AppDisplaySize.SEAMLESS))
                {
                    size = AppDisplaySize.fromSeamless();
                }
            }
            if (size != null)
            {
                r.SetDisplaySize(size);
            }
        }

        private static void AddColorDepthAttribute(App app, Resource r)
        {
            ColorDepth colorDepth = null;
            // Only the codes 1, 2, 4 and 8 map to a colour depth; any other value, including 0,
            // leaves it unset.
            switch (app.ColorDepth)
            {
                case 1:
                    colorDepth = ColorDepth.COLOR_16;
                    break;
                case 2:
                    colorDepth = ColorDepth.COLOR_256;
                    break;
                case 4:
                    colorDepth = ColorDepth.COLOR_HIGH;
                    break;
                case 8:
                    colorDepth = ColorDepth.COLOR_TRUE;
                    break;
            }
            if (colorDepth != null)
            {
                r.SetColorDepth(colorDepth);
            }
        }

        private static IEnumerable<ClientCookie> GetCookies(App app)
        {
            // Null or empty cookies give null, so callers skip SetClientCookies. Otherwise each
            // triplet becomes one ClientCookie in an array.
            NameValueTargetTriplet[] nvts = app.ClientCookies;
            if (CollectionUtils.IsNullOrEmpty(nvts))
            {
                return null;
            }

            return nvts.Select(nvt => new ClientCookie(nvt.Name, nvt.Value, nvt.Target)).ToArray();
        }

        private static void AddAudioQualityAttribute(App app, Resource r)
        {
            String xmlSoundType = app.SoundType;
            // A null sound type or exactly "basic" leaves audio quality unset; any other value
            // sets AudioQuality.OFF.
            if (xmlSoundType != null && xmlSoundType != "basic")
            {
                var audioQuality = AudioQuality.OFF;
                r.SetAudioQuality(audioQuality);
            }
        }

        private static void AddEncryptionAttribute(App app, Resource r)
        {
            String xmlEncryption = app.EncryptionLevel;
            // When fromString returns null for the given string, no encryption level is set.
            EncryptionLevel level = EncryptionLevel.fromString(xmlEncryption);
            if (level != null)
            {
                r.SetEncryptionLevel(level);
            }
        }

        private static void AddFileTypeAttributes(App app, Resource r)
        {
            FileType[] fileTypes = app.FileTypes;
            if (fileTypes != null)
            {
                // Extensions are uppercased, so ".doc" becomes ".DOC". File types with null
                // extension or MIME lists contribute nothing, and each list is stored only if
                // non-empty.
                r.SetFileTypes(fileTypes);

                string[] extensions = fileTypes.
                    SelectMany(type => type.SupportedExtensions ?? Enumerable.Empty<string>()).
                    Select(fileExt => fileExt.ToUpper()).ToArray();
                if (extensions.Any())
                {
                    r.SetPlaysFileExtensions(extensions);
                }

                string[] types = fileTypes.SelectMany(type => type.SupportedMimeTypes ?? Enumerable.Empty<string>()).ToArray();
                if (types.Any())
                {
                    r.SetPlaysMimetypes(types);
                }
            }
        }

        private static void AddDesktopAssignmentTypeAttribute(App app, Resource r)
        {
            String xmlDesktopAssignmentType = app.DesktopAssignmentType;
            // When fromString returns null for the given string, the assignment type stays unset.
            DesktopAssignmentType assignmentType = DesktopAssignmentType.fromString(xmlDesktopAssignmentType);
            if (assignmentType != null)
            {
                r.SetDesktopAssignmentType(assignmentType);
            }
        }

        /// <summary>
        /// Builds a <see cref="Resource"/> which represents the session controller for this source.
        /// </summary>
        /// <returns>The <see cref="Resource"/> representing the session controller.</returns>
        public Resource BuildSessionControlResource()
        {
            // One controller resource per source; its id is the current-sessions prefix and the
            // source name joined by '.'.
            Resource currentSessionsResource = new ResourceImpl();

            currentSessionsResource.SetResourceTypes(new[] { "Obrotro.MPS.CurrentSessions" });
            currentSessionsResource.SetId(MPSNamespacePrefix.CURRENT_SESSIONS + '.' + source.Name);
            currentSessionsResource.SetNameOfSource(source.Name);
            currentSessionsResource.SetTypeOfSource(source.FarmConfig.FarmType);
            currentSessionsResource.SetSessionControl(new MPSSessionControlImpl(source));

            return currentSessionsResource;
        }
    }
}
