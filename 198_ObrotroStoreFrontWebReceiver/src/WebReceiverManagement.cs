/*
 * Manages one web receiver site: it checks and replaces the site's authentication methods, sets
 * the classic-UI flag, adds and removes child features under the site's receiver feature, and
 * installs or removes the HTML5 client folders. It also reads and writes the site's branding.
 * Default colours and logos come from the minified large-UI CSS, whose hashed file name is found
 * by scanning receiver.html. Custom rules are written between two marker lines in
 * custom\style.css, and logo images are copied into or deleted from the custom folder. Rules are
 * joined with the two-character "\n" marker and split on it again when written, and CSS values are
 * pulled out by a regex followed by index slicing. Apart from the injected framework manager, no
 * state is shared: the style helpers are static and work directly on the file system.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Specialized;
using System.Text;
using System.Drawing;
using System.Globalization;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.StoreFront.Configuration;
using Obrotro.StoreFront.ConfigurationManager.Deployment;
using Obrotro.StoreFront.ConfigurationManager.Deployment.Web;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.Model.Stores;
using Obrotro.StoreFront.WebReceiver.Html5Receiver;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System.Management.Automation;

namespace Obrotro.StoreFront.WebReceiver
{
    /// <summary>
    /// The only instance state is the framework manager. The style and CSS helpers are static and
    /// work from paths under the service's PhysicalPath, plus whatever logo source paths callers
    /// pass in.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1304:NonPrivateReadonlyFieldsMustBeginWithUpperCaseLetter", Justification = "Reviewed. Suppression is OK here since this class derived from DeliveryServices"), SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here since this class derived from DeliveryServices, we don't want to change the name of the fields."), SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1309:FieldNamesMustNotBeginWithUnderscore", Justification = "Reviewed. Suppression is OK here since this class derived from DeliveryServices, we don't want to change the name of the fields.")]
    public class WebReceiverManagement
    {
        #region Private fields
        /// <summary>
        /// Used to build installers and to query FrameworkController.FeatureInstances when
        /// resolving a site's receiver feature and its children.
        /// </summary>
        private readonly IFrameworkManagement frameworkManagement;
        #endregion

        #region Constructors
        /// <summary>
        /// Runs before any static or instance member is first used, so ValidAuthenticationMethods
        /// is already filled with the six public method names when SetWebAuthenticationMethods
        /// checks against it.
        /// </summary>
        static WebReceiverManagement() {
            ValidAuthenticationMethods = new [] { AuthenticationMethod_Explicit, AuthenticationMethod_Passthrough, AuthenticationMethod_Smartcard, AuthenticationMethod_Gateway, AuthenticationMethod_GenericForms, AuthenticationMethod_Saml };
        }

        /// <summary>
        /// The manager is stored without a null check, so a null manager only fails later, where a
        /// method uses it.
        /// </summary>
        public WebReceiverManagement(IFrameworkManagement frameworkManagement) {
            this.frameworkManagement = frameworkManagement;
        }
        #endregion

        #region Private consts
        /// <summary>
        /// This is the two-character sequence backslash plus n, not a real line break. AppendStyle
        /// joins rules with it and SetStyle splits on it, so the two must use the same marker.
        /// </summary>
        private const string NewLineChar = "\\n";
        /// <summary>
        /// A real tab character, placed before each declaration inside the generated CSS rules.
        /// </summary>
        private const string TabChar = "\t";
        /// <summary>
        /// These fixed half-sizes become the CSS background-size when a logo is given as a URL,
        /// because no local file exists to measure. Local logos use half of their measured pixel
        /// size instead.
        /// </summary>
        private const int HeaderLogoHalfWidth = 170;
        private const int HeaderLogoHalfHeight = 40;
        private const int LogonLogoHalfWidth = 175;
        private const int LogonLogoHalfHeight = 60;
        #endregion

        #region Public consts
        /// <summary>
        /// These are the values stored in ServerSettings.Authentication.Methods.
        /// SetWebAuthenticationMethods compares input against them without regard to case.
        /// </summary>
        public const string AuthenticationMethod_Explicit = "ExplicitForms";
        public const string AuthenticationMethod_Passthrough = "IntegratedWindows";
        public const string AuthenticationMethod_Smartcard = "Certificate";
        public const string AuthenticationMethod_Gateway = "GallaVik";
        public const string AuthenticationMethod_GenericForms = "GenericForms";
        public const string AuthenticationMethod_Saml = "Forms-Saml";
        #endregion

        #region Properties
        /// <summary>
        /// Only the static constructor assigns this, through the private setter.
        /// </summary>
        public static string[] ValidAuthenticationMethods { get; private set; }

        #endregion

        /// <summary>
        /// Replaces the site's whole authentication method list after checking it. Null arguments
        /// and an empty list are rejected before anything changes. For example, ["explicitforms",
        /// "Foo"] leaves "Foo" after the case-insensitive Except, so the method throws and the old
        /// list is kept. Accepted names are stored with the casing and order the caller gave, and
        /// duplicates of valid names are kept as given.
        /// </summary>
        public void SetWebAuthenticationMethods(WebReceiverService webReceiverService, List<string> authenticationMethods) {
            if (webReceiverService == null) {
                throw new ArgumentNullException(@"webReceiverService");
            }

            if (authenticationMethods == null) {
                throw new ArgumentNullException(@"authenticationMethods");
            }

            if (authenticationMethods.Count == 0) {
                throw new Exception(@"No authentication methods have been supplied.");
            }

            Trace.WriteLine(string.Format(@"WebReceiverManagement::SetWebAuthenticationMethods: Updating site {0}, authentication methods", webReceiverService));

            // Except performs a set difference using OrdinalIgnoreCase. It also removes repeats,
            // so each unknown name appears only once in the trace and in the exception message.
            var invalidAuthenticationMethods = authenticationMethods.Except(ValidAuthenticationMethods, StringComparer.OrdinalIgnoreCase).ToList();
            if (invalidAuthenticationMethods.Any()) {
                Trace.WriteLine(string.Format(@"WebReceiverManagement::SetWebAuthenticationMethods: Invalid authentication methods, {0}", invalidAuthenticationMethods.ToArrayString(",")));
                throw new Exception(String.Format(@"The following values are not valid authentication methods, {0}", invalidAuthenticationMethods.ToArrayString(",")));
            }

            // Clearing and then adding leaves the list exactly equal to the input. Because
            // validation has already passed, a rejected call never reaches this point and never
            // leaves the list half-cleared.
            webReceiverService.WebReceiver.ServerSettings.Authentication.Methods.Clear();
            webReceiverService.WebReceiver.ServerSettings.Authentication.Methods.AddRange(authenticationMethods);

            Trace.WriteLine(string.Format(@"WebReceiverManagement::SetWebAuthenticationMethods: Added authentication methods, {0}", authenticationMethods.ToArrayString(",")));
        }

        /// <summary>
        /// Sets only the in-memory flag on the service's WebReceiver model. The method writes
        /// nothing else itself.
        /// </summary>
        public void SetReceiverUIExperience(WebReceiverService webReceiverService, bool classicReceiverEnabled) {
            if (webReceiverService == null) {
                throw new ArgumentNullException(@"webReceiverService");
            }

            Trace.WriteLine(string.Format(@"WebReceiverManagement::SetReceiverUIExperience: Updating site {0}, classic receiver enabled: {1}", webReceiverService, classicReceiverEnabled));

            webReceiverService.WebReceiver.ClassicReceiverExperience = classicReceiverEnabled;
        }

        /// <summary>
        /// Resolves the site's receiver-for-web feature instance, then installs
        /// webFeatureClass.Type as a child of it. There are no argument checks. A null service
        /// throws inside GetWebReceiverFeature, and a site with no matching instance throws from
        /// First.
        /// </summary>
        public void AddWebReceiverFeature(WebReceiverService service, FeatureClass webFeatureClass) {
            // The installer is built with no certificate manager and no security group manager.
            // Only its Add and Remove operations are used here.
            InstallWebFeatureBase install = new InstallWebFeatureBase(this.frameworkManagement, (ICertificateManagement)null, (ISecurityGroupManagement)null);
            IFeatureInstance feature = GetWebReceiverFeature(service);
            install.Add(webFeatureClass.Type, feature);
        }

        /// <summary>
        /// When HTML5 mode is Off, the site's HTML5 virtual folder is removed. The shared HTML5
        /// installation is removed only if no other receiver service on the same IIS site still has
        /// HTML5 enabled. In any other mode, the shared client under the install directory is added
        /// first and then mapped into this site. No null check is made, so a null service throws on
        /// the first property access.
        /// </summary>
        public void SetHtml5ClientConfiguration(WebReceiverService webReceiverService, IIISUtilities iisUtilities)
        {
            var html5Installer = new Html5ReceiverInstaller(this.frameworkManagement);
            if (webReceiverService.WebReceiver.ClientSettings.PluginAssistant.Html5.Enabled == Html5ClientMode.Off)
            {
                var html5virtual = new Html5VirtualFolderInstaller(this.frameworkManagement, null, null);
                html5virtual.Remove(webReceiverService);
                var ws = new WebReceiverServiceFactory(iisUtilities, webReceiverService.SiteId);
                // The factory is keyed by this service's SiteId, so only receiver services on the
                // same site are counted. The current service is excluded by ServiceRef.
                bool exists = this.frameworkManagement.GetRootConfigBasedFeatures(ws).Cast<WebReceiverService>()
                                  .Any(rfw => rfw.WebReceiver.ClientSettings.PluginAssistant.Html5.Enabled != Html5ClientMode.Off && rfw.ServiceRef != webReceiverService.ServiceRef);
                if (!exists)
                {
                    html5Installer.Remove();
                }
            }
            else
            {
                // The HTML5 client files are taken from the Html5Client folder under the install
                // directory recorded in the registry.
                var path = Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, @"Html5Client");
                html5Installer.Add(path);
                var html5virtual = new Html5VirtualFolderInstaller(this.frameworkManagement, null, null);
                html5virtual.Add(webReceiverService, path);
            }
        }

        /// <summary>
        /// Removes one child feature of the given class from the site's receiver feature. Only the
        /// first matching child instance is removed. If the class is not installed there, the call
        /// does nothing and writes no second trace line.
        /// </summary>
        public void RemoveWebReceiverFeature(WebReceiverService service, FeatureClass webFeatureClass) {
            if (service == null) {
                throw new ArgumentNullException("service");
            }

            if (webFeatureClass == null) {
                throw new ArgumentNullException("webFeatureClass");
            }

            Trace.WriteLine(string.Format("WebReceiverManagement::RemoveWebReceiverFeature: Removing feature {0}, from Receiver for Web site: {1}", webFeatureClass.Name, service));

            InstallWebFeatureBase install = new InstallWebFeatureBase(this.frameworkManagement, (ICertificateManagement)null, (ISecurityGroupManagement)null);
            IFeatureInstance rfwInstance = GetWebReceiverFeature(service);
            // A child is one whose ParentInstance is the receiver feature's Id and whose ClassType
            // matches the requested class type.
            IFeatureInstance rfwChildFeature = frameworkManagement.FrameworkController
                .FeatureInstances
                .FirstOrDefault(inst => inst.ParentInstance.Equals(rfwInstance.Id)
                                             && inst.ClassType.Equals(webFeatureClass.Type));

            if (rfwChildFeature != null) {
                ((InstallBase)install).Remove(rfwChildFeature.Id);
                Trace.WriteLine(string.Format("WebReceiverManagement::RemoveWebReceiverFeature: Removed feature {0}, from Receiver for Web site: {1}", webFeatureClass.Name, service));
            }

        }

        /// <summary>
        /// Removes the given instance by its Id. The instance is not checked to belong to this
        /// service; the service is used only for the null check and the trace message.
        /// </summary>
        public void RemoveWebReceiverFeature(WebReceiverService service, IFeatureInstance webFeatureInstance) {
            if (service == null) {
                throw new ArgumentNullException("service");
            }

            if (webFeatureInstance == null) {
                throw new ArgumentNullException("webFeatureInstance");
            }

            Trace.WriteLine(string.Format("WebReceiverManagement::RemoveWebReceiverFeature: Removing instance of class {0}, from Receiver for Web site: {1}", webFeatureInstance.ClassType, service));

            InstallWebFeatureBase install = new InstallWebFeatureBase(this.frameworkManagement, (ICertificateManagement)null, (ISecurityGroupManagement)null);
            ((InstallBase)install).Remove(webFeatureInstance.Id);
        }

        /// <summary>
        /// The receiver instance is resolved right away, so a missing site throws here. The Where
        /// query is deferred, however, so the children returned are those present in
        /// FeatureInstances when the caller enumerates the result.
        /// </summary>
        public IEnumerable<IFeatureInstance> GetWebReceiverChildFeatures(WebReceiverService service)
        {
            IFeatureInstance rfwInstance = GetWebReceiverFeature(service);
            IEnumerable<IFeatureInstance> list = frameworkManagement.FrameworkController
                .FeatureInstances
                .Where(inst => inst.ParentInstance.Equals(rfwInstance.Id));
            return list;
        }
        /// <summary>
        /// Lookup in two steps. It first finds the web application instance with the same
        /// VirtualPath (ordinal string Equals) and SiteId, then finds the receiver-for-web feature
        /// instance whose RootInstance is that application's Id. First throws
        /// InvalidOperationException when either step finds nothing.
        /// </summary>
        private IFeatureInstance GetWebReceiverFeature(WebReceiverService service) {
            IWebApplicationInstance rfwWebFeature = frameworkManagement.FrameworkController.FeatureInstances.OfType<IWebApplicationInstance>()
                .First(webApp => webApp.VirtualPath.Equals(service.VirtualPath) && webApp.SiteId == service.SiteId);
            IFeatureInstance rfwFeature = frameworkManagement.FrameworkController.FeatureInstances
                .First(inst => inst.ClassType == FeatureConstants.ReceiverForWebFeatureType && inst.RootInstance == rfwWebFeature.Id);
            return rfwFeature;
        }

        /// <summary>
        /// Builds one tile for each ".appBundleN" rule in the small-UI CSS that has a
        /// background-image. The tile name is the class name without its leading dot, and the tile
        /// path is the image resolved against the CSS folder. For example, ".appBundle12" with
        /// "url('../img/a.png')" gives the name "appBundle12" and a path under the receiver
        /// folder's img directory. Tiles follow the order of the rules in the file.
        /// </summary>
        public List<FeaturedAppGroupTile> GetFeaturedAppGroupTiles(WebReceiverService webReceiverService)
        {
            List<FeaturedAppGroupTile> appGroupTiles = new List<FeaturedAppGroupTile>();
            string cssFolder = GetCSSFolder(webReceiverService);
            string cssFilePath = GetCSSFileName(cssFolder, "ctxs.small-ui.min", webReceiverService.PhysicalPath);
            OrderedDictionary styles = GetBundleStyles(cssFilePath);
            foreach (var key in styles.Keys)
            {
                var headerLogo = GetImagePathFromCSSValue(styles[key].ToString());
                var headerLogoPath = GetAbsoluteCombinedPath(cssFolder, headerLogo);
                var appGroupName = key.ToString().TrimStart(new[] { '.' });
                appGroupTiles.Add(new FeaturedAppGroupTile(appGroupName, headerLogoPath));
            }

            return appGroupTiles;
        }

        /// <summary>
        /// Writes the site's custom branding. It first checks the logo inputs, then builds CSS
        /// rules only for values that differ from the defaults, then reads the logos currently
        /// referenced, rewrites the managed section of style.css, and finally deletes or copies
        /// logo files in the custom folder. All logo checks, and any exception they raise, happen
        /// before any file is touched.
        /// </summary>
        public void SetSiteStyle(WebReceiverService webReceiverService, bool isCloudDeployment, string headerLogoPath, string logonLogoPath,
            string headerBackgroundColor, string headerForegroundColor, string linkColor, bool ignoreNonExistentLogos)
        {
            if (webReceiverService == null)
            {
                throw new ArgumentNullException("webReceiverService");
            }

            // Make sure logo path is valid local image, otherwise set to null
            // unless ignoring non-existent logos.
            bool isHeaderLogoUrl = false;
            bool isLogonLogoUrl = false;
            // A URL logo is accepted only for cloud deployments. A local logo must exist;
            // otherwise it is either dropped (set to null, so it is left unchanged) or causes
            // FileNotFoundException, depending on ignoreNonExistentLogos.
            if (headerLogoPath != null)
            {
                isHeaderLogoUrl = IsUrl(headerLogoPath);
                if (isHeaderLogoUrl && !isCloudDeployment)
                {
                    throw new InvalidOperationException("Logo URLs are not supported for on-premises deployments");
                }
                else if (!isHeaderLogoUrl && !File.Exists(headerLogoPath))
                {
                    if (ignoreNonExistentLogos)
                    {
                        Trace.WriteLine("Ignoring non-existent header logo");
                        headerLogoPath = null;
                    }
                    else
                    {
                        throw new FileNotFoundException(headerLogoPath);
                    }
                }
            }

            // Applies the same checks to the logon logo as to the header logo, independently of
            // it.
            if (logonLogoPath != null)
            {
                isLogonLogoUrl = IsUrl(logonLogoPath);
                if (isLogonLogoUrl && !isCloudDeployment)
                {
                    throw new InvalidOperationException("Logo URLs are not supported for on-premises deployments");
                }
                
                if (!isLogonLogoUrl && !File.Exists(logonLogoPath))
                {
                    if (ignoreNonExistentLogos)
                    {
                        Trace.WriteLine("Ignoring non-existent logon logo");
                        logonLogoPath = null;
                    }
                    else
                    {
                        throw new FileNotFoundException(logonLogoPath);
                    }
                }
            }

            // Colour comparisons against the defaults use ordinal string Equals, so case matters.
            // For example, "#615a64" does not equal a default of "#615A64", and a rule is still
            // written for it.
            SiteStyle defaultStyle = GetDefaultSiteStyle(webReceiverService);

            // If no value differs from its default, this stays empty. SetStyle then clears the
            // managed section, so a call that passes only default or empty values also removes any
            // earlier custom colours and logo rules.
            string customStyle = string.Empty;

            // set custom styles for the receiver
            if (!string.IsNullOrEmpty(headerBackgroundColor) && !defaultStyle.HeaderBackgroundColor.Equals(headerBackgroundColor))
            {
                customStyle = AppendStyle(customStyle, GetHeaderBackgroundStyle(headerBackgroundColor));
            }

            if (!string.IsNullOrEmpty(headerForegroundColor) && !defaultStyle.HeaderForegroundColor.Equals(headerForegroundColor))
            {
                customStyle = AppendStyle(customStyle, GetHeaderForegroundStyle(headerForegroundColor));
            }

            if (!string.IsNullOrEmpty(linkColor) && !defaultStyle.LinkColor.Equals(linkColor))
            {
                customStyle = AppendStyle(customStyle, GetLinkColorStyle(linkColor));
            }

            string customStyleFolder = GetCustomFolder(webReceiverService);
            string customStyleFile = GetCustomCSSFilePath(webReceiverService);

            string existingCustomStyle = string.Empty;
            if (File.Exists(customStyleFile))
            {
                existingCustomStyle = File.ReadAllText(customStyleFile);
            }

            // The current logos are read from the existing file before it is overwritten, so the
            // old image files can still be found and deleted afterwards. When there is no custom
            // file or no logo rule, these come back as empty strings.
            string currentHeaderLogo = GetHeaderLogo(existingCustomStyle, customStyleFolder);
            string currentHeaderLogoFileName = GetFileNameFromPath(currentHeaderLogo);

            string currentLogonLogo = GetLogonLogo(existingCustomStyle, customStyleFolder);
            string currentLogonLogoFileName = GetFileNameFromPath(currentLogonLogo);

            // These stay null for URL logos and for logos equal to the default. A null name never
            // matches in the checks that compare the current and new logos.
            string headerLogoFileName = null;
            string logonLogoFileName = null;

            if (headerLogoPath != null)
            {
                if (isHeaderLogoUrl)
                {
                    // A URL logo goes into the rule unchanged, with the fixed header half-size of
                    // 170 by 40 pixels.
                    customStyle = AppendStyle(customStyle, GetHeaderLogoStyle(headerLogoPath, HeaderLogoHalfWidth, HeaderLogoHalfHeight));
                }
                else if (!defaultStyle.HeaderLogoPath.Equals(headerLogoPath, StringComparison.OrdinalIgnoreCase))
                {
                    // Only the file name goes into the rule, because the image is copied next to
                    // style.css. Halving uses integer division: a 341 by 81 image gives
                    // "background-size: 170px 40px".
                    ImageInfo size = GetImageInfo(headerLogoPath);
                    headerLogoFileName = GetFileNameFromPath(headerLogoPath);
                    customStyle = AppendStyle(customStyle, GetHeaderLogoStyle(headerLogoFileName, size.Width / 2, size.Height / 2));
                }
            }

            if (logonLogoPath != null)
            {
                if (isLogonLogoUrl)
                {
                    customStyle = AppendStyle(customStyle, GetLogonLogoStyle(logonLogoPath, LogonLogoHalfWidth, LogonLogoHalfHeight));
                }
                else if (!defaultStyle.LogonLogoPath.Equals(logonLogoPath, StringComparison.OrdinalIgnoreCase))
                {
                    ImageInfo size = GetImageInfo(logonLogoPath);
                    logonLogoFileName = GetFileNameFromPath(logonLogoPath);
                    customStyle = AppendStyle(customStyle, GetLogonLogoStyle(logonLogoFileName, size.Width / 2, size.Height / 2));
                }
            }

            // check if the logo path in the file is the same as the image being uploaded (in lieu of the same class properties).
            bool isSameAsCurrentHeader = currentHeaderLogoFileName != null && currentHeaderLogoFileName.Equals(logonLogoFileName, StringComparison.OrdinalIgnoreCase);
            bool isSameAsCurrentLogon = currentLogonLogoFileName != null && currentLogonLogoFileName.Equals(headerLogoFileName, StringComparison.OrdinalIgnoreCase);

            // update the files
            SetStyle(customStyleFile, customStyle);

            // With a URL header, the old local header file is deleted unless the new logon logo
            // uses its name. An empty or URL current value deletes nothing, because File.Exists is
            // false for it.
            if (isHeaderLogoUrl)
            {
                if (!isSameAsCurrentHeader)
                {
                    ReplaceImage(currentHeaderLogo, null, null);
                }
            }
            else if (headerLogoPath != null)
            {
                // The isDefault flag tells UpdateLogoFiles to delete only, with nothing copied,
                // because the default image stays in the product's images folder.
                UpdateLogoFiles(headerLogoPath, defaultStyle.HeaderLogoPath.Equals(headerLogoPath, StringComparison.OrdinalIgnoreCase),
                        currentHeaderLogo, isSameAsCurrentHeader, customStyleFolder);
            }

            if (isLogonLogoUrl)
            {
                if (!isSameAsCurrentLogon)
                {
                    ReplaceImage(currentLogonLogo, null, null);
                }
            }
            else if (logonLogoPath != null)
            {
                UpdateLogoFiles(logonLogoPath, defaultStyle.LogonLogoPath.Equals(logonLogoPath, StringComparison.OrdinalIgnoreCase),
                        currentLogonLogo, isSameAsCurrentLogon, customStyleFolder);
            }
        }

        /// <summary>
        /// Reads the custom style.css, which must exist or ReadAllText throws. Each value missing
        /// from it, whether an empty string or null, falls back to the matching default. Logo paths
        /// come back as absolute paths, or as URLs unchanged.
        /// </summary>
        public SiteStyle GetSiteStyle(WebReceiverService webReceiverService)
        {
            string customStyleFolder = GetCustomFolder(webReceiverService);
            string customStyleFile = GetCustomCSSFilePath(webReceiverService);
            string cssFile = File.ReadAllText(customStyleFile);

            string logonLogo = GetLogonLogo(cssFile, customStyleFolder);
            string headerLogo = GetHeaderLogo(cssFile, customStyleFolder);
            string headerBackground = GetHeaderBackground(cssFile);
            string headerForeground = GetHeaderForeground(cssFile);
            string linkColor = GetLinkColor(cssFile);

            SiteStyle defaultStyle = GetDefaultSiteStyle(webReceiverService);

            if (string.IsNullOrEmpty(logonLogo))
            {
                logonLogo = defaultStyle.LogonLogoPath;
            }

            if (string.IsNullOrEmpty(headerLogo))
            {
                headerLogo = defaultStyle.HeaderLogoPath;
            }

            if (string.IsNullOrEmpty(headerBackground))
            {
                headerBackground = defaultStyle.HeaderBackgroundColor;
            }

            if (string.IsNullOrEmpty(headerForeground))
            {
                headerForeground = defaultStyle.HeaderForegroundColor;
            }

            if (string.IsNullOrEmpty(linkColor))
            {
                linkColor = defaultStyle.LinkColor;
            }

            return new SiteStyle { HeaderBackgroundColor = headerBackground, HeaderForegroundColor = headerForeground, HeaderLogoPath = headerLogo, LinkColor = linkColor, LogonLogoPath = logonLogo };
        }

        /// <summary>
        /// Reads the defaults from the large-UI CSS file that receiver.html references. Any value
        /// that file lacks falls back to the fixed paths and colours in the GetDefault helpers
        /// below.
        /// </summary>
        public SiteStyle GetDefaultSiteStyle(WebReceiverService webReceiverService)
        {
            if (webReceiverService == null)
            {
                throw new ArgumentNullException("webReceiverService");
            }

            string cssFolder = GetCSSPath(webReceiverService);
            string cssfilePath = GetCSSFileName(cssFolder, "ctxs.large-ui.min", webReceiverService.PhysicalPath);
            string cssFileContent = File.ReadAllText(cssfilePath);
            string logonLogoDefault = GetDefaultLogonLogo(cssFileContent, cssFolder);
            string headerLogoDefault = GetDefaultHeaderLogo(cssFileContent, cssFolder);
            string headerBackgroundDefault = GetDefaultHeaderBackground(cssFileContent);
            string headerForegroundDefault = GetDefaultHeaderForeground(cssFileContent);
            string linkColorDefault = GetDefaultLinkColor(cssFileContent);

            return new SiteStyle { HeaderBackgroundColor = headerBackgroundDefault, HeaderForegroundColor = headerForegroundDefault, HeaderLogoPath = headerLogoDefault, LogonLogoPath = logonLogoDefault, LinkColor = linkColorDefault };
        }

        /// <summary>
        /// Deletes the local logo files referenced by the custom CSS, then empties the managed
        /// section of style.css. URL logos have no local file and are skipped. An empty logo value
        /// is not a URL, but ReplaceImage ignores it.
        /// </summary>
        public void ClearSiteStyle(WebReceiverService webReceiverService)
        {
            string customStyleFile = GetCustomCSSFilePath(webReceiverService);
            string customStyleFolder = GetCustomFolder(webReceiverService);
            string cssFile = File.ReadAllText(customStyleFile);
            string logonLogo = GetLogonLogo(cssFile, customStyleFolder);
            string headerLogo = GetHeaderLogo(cssFile, customStyleFolder);

            if (!IsUrl(logonLogo))
            {
                ReplaceImage(logonLogo, null, null);
            }

            if (!IsUrl(headerLogo))
            {
                ReplaceImage(headerLogo, null, null);
            }

            SetStyle(customStyleFile, null);
        }

        #region Private Methods

        /// <summary>
        /// Joins rules with the literal "\n" marker. For example, "" and "a" give "a", while "a"
        /// and "b" give "a\nb" with a backslash and n between them, not a real line break.
        /// </summary>
        private static string AppendStyle(string customStyle, string styleToAppend)
        {
            if (string.IsNullOrEmpty(customStyle))
            {
                customStyle = styleToAppend;
            }
            else
            {
                customStyle = customStyle + NewLineChar + styleToAppend;
            }

            return customStyle;
        }

        /// <summary>
        /// Finds the background-image values in the logon-logo rule. The unescaped dot in the
        /// pattern matches the hyphen in ".logon-logo-container". A value containing "2x" is
        /// preferred; otherwise the last value found is used. URLs are returned unchanged, and
        /// relative paths are resolved against cssPath after slashes are turned into backslashes.
        /// The result is an empty string when there is no rule or no value.
        /// </summary>
        private static string GetLogonLogo(string cssFileContent, string cssPath)
        {
            string pattern = @"(?sm)\.logon.logo-container*{*[^}]*}";
            List<string> backgroundImageStyles = GetCSSValue(cssFileContent, null, pattern, "background-image");
            if (!backgroundImageStyles.Any())
            {
                return string.Empty;
            }

            string absoluteLogoPath;
            // Returned when the chosen background-image value reduces to an empty string.
            const string logoFile = "";
            string backgroundImage2xStyle = backgroundImageStyles.FirstOrDefault(itm => itm.Contains("2x"));
            if (backgroundImage2xStyle != null)
            {
                absoluteLogoPath = GetImageFromCSSValue(backgroundImage2xStyle);
            }
            else
            {
                int count = backgroundImageStyles.Count - 1;
                absoluteLogoPath = GetImageFromCSSValue(backgroundImageStyles[count]);
            }

            if (!string.IsNullOrEmpty(absoluteLogoPath))
            {
                return IsUrl(absoluteLogoPath) ? absoluteLogoPath : GetAbsoluteCombinedPath(cssPath, absoluteLogoPath.Replace("/", "\\\\"));
            }

            return logoFile;
        }

        /// <summary>
        /// Falls back to a fixed image under ..\images\2x, relative to the CSS folder, when the CSS
        /// has no logon-logo rule.
        /// </summary>
        private static string GetDefaultLogonLogo(string cssFileContent, string cssFolder)
        {
            string defaultLogonLogo = GetLogonLogo(cssFileContent, cssFolder);
            if (string.IsNullOrEmpty(defaultLogonLogo))
            {
                // we go with what is given in obrotro.ux.store.rfw\css\ctxs.large-ui.css
                defaultLogonLogo = GetAbsoluteCombinedPath(cssFolder, @"..\images\2x\ObrotroStoreFront_auth@2x_1B99A8ADCDDFD9AB.png");
            }

            return defaultLogonLogo;
        }

        /// <summary>
        /// Same fallback as for the logon logo, using the fixed header image path.
        /// </summary>
        private static string GetDefaultHeaderLogo(string cssFileContent, string cssFolder)
        {
            string defaultHeaderLogo = GetHeaderLogo(cssFileContent, cssFolder);
            if (string.IsNullOrEmpty(defaultHeaderLogo))
            {
                // we go with what is given in obrotro.ux.store.rfw\css\ctxs.large-ui.css
                defaultHeaderLogo = GetAbsoluteCombinedPath(cssFolder, @"..\images\2x\ObrotroReceiverLogo_Home@2x_3FEDFD700D66DF42.png");
            }

            return defaultHeaderLogo;
        }

        /// <summary>
        /// Fixed fallback colours are used when the large-UI CSS has no matching theme class; the
        /// link colour and foreground colour work the same way.
        /// </summary>
        private static string GetDefaultHeaderBackground(string cssFileContent)
        {
            string defaultHeaderBackground = GetHeaderBackground(cssFileContent);

            if (string.IsNullOrEmpty(defaultHeaderBackground))
            {
                // we go with what is given in obrotro.ux.store.rfw\css\ctxs.large-ui.css
                defaultHeaderBackground = "#615A64";
            }

            return defaultHeaderBackground;
        }

        private static string GetDefaultLinkColor(string cssFileContent)
        {
            string defaultLinkColor = GetLinkColor(cssFileContent);

            if (string.IsNullOrEmpty(defaultLinkColor))
            {
                // we go with what is given in obrotro.ux.store.rfw\css\ctxs.large-ui.css
                defaultLinkColor = "#02A1C1";
            }

            return defaultLinkColor;
        }

        private static string GetDefaultHeaderForeground(string cssFileContent)
        {
            string defaultHeaderForeground = GetHeaderForeground(cssFileContent);

            if (string.IsNullOrEmpty(defaultHeaderForeground))
            {
                // we go with what is given in obrotro.ux.store.rfw\css\ctxs.large-ui.css
                defaultHeaderForeground = "#FFFFFF";
            }

            return defaultHeaderForeground;
        }

        /// <summary>
        /// Gives the same path as GetCSSFolder: the site's receiver\css folder.
        /// </summary>
        private static string GetCSSPath(WebReceiverService service)
        {
            return GetAbsoluteCombinedPath(service.PhysicalPath, @"receiver\css");
        }

        /// <summary>
        /// The minified CSS file name carries a suffix, so it is found from the link in
        /// receiver.html in the site root. The prefix's dots are regex wildcards, and \w+ needs at
        /// least one word character before ".css". For example, the prefix "ctxs.large-ui.min"
        /// matches "ctxs.large-ui.minXYZ.css", which is then combined with cssFolder. If nothing
        /// matches, the method throws.
        /// </summary>
        private static string GetCSSFileName(string cssFolder, string cssFilePrefix, string webConfigFolder)
        {
            string receiverHtml = File.ReadAllText(GetAbsoluteCombinedPath(webConfigFolder, "receiver.html"));
            string pattern = cssFilePrefix + @"\w+\.css";
            Regex regex = new Regex(pattern);
            Match match = regex.Match(receiverHtml);
            if (match.Success)
            {
                return Path.Combine(cssFolder, match.Value);
            }

            throw new Exception(string.Format(CultureInfo.CurrentCulture, "CSS not found for {0}", cssFolder));
        }

        /// <summary>
        /// Doubled braces produce literal braces. For example, ("a.png", 170, 40) gives
        /// ".logo-container{", a marker, a tab, "background-image: url('a.png');", a marker, a tab,
        /// "background-size: 170px 40px;", a marker, then "}". SetStyle later splits this into
        /// lines at the markers.
        /// </summary>
        private static string GetHeaderLogoStyle(string headerLogo, int width, int height)
        {
            return string.Format(CultureInfo.CurrentCulture, ".logo-container{{{0}{1}background-image: url('{2}');{0}{1}background-size: {3}px {4}px;{0}}}", NewLineChar, TabChar, headerLogo, width, height);
        }

        /// <summary>
        /// Uses the same layout as the header rule, but with selectors for both normal and high-DPI
        /// logon containers.
        /// </summary>
        private static string GetLogonLogoStyle(string logonLogo, int width, int height)
        {
            return string.Format(CultureInfo.CurrentCulture, ".is-hdpi .logon-logo-container, .logon-logo-container{{{0}{1}background-image: url('{2}');{0}{1}background-size: {3}px {4}px;{0}}}", NewLineChar, TabChar, logonLogo, width, height);
        }

        private static string GetHeaderBackgroundStyle(string headerBackgroundColor)
        {
            return string.Format(CultureInfo.CurrentCulture, ".theme-header-bgcolor {{{0}{1}background-color:{2};{0}}}", NewLineChar, TabChar, headerBackgroundColor);
        }

        private static string GetHeaderForegroundStyle(string headerForegroundColor)
        {
            return string.Format(CultureInfo.CurrentCulture, ".theme-header-color {{{0}{1}color:{2};{0}}}", NewLineChar, TabChar, headerForegroundColor);
        }

        private static string GetLinkColorStyle(string linkColor)
        {
            // The colour is written into the .theme-highlight-color rule, which GetLinkColor reads
            // back.
            return string.Format(CultureInfo.CurrentCulture, ".theme-highlight-color {{{0}{1}color:{2};{1}}}", NewLineChar, TabChar, linkColor);
        }

        private static string GetHeaderLogo(string cssFileContent, string cssPath)
        {
            string pattern = @"(?sm)\.logo-container*{*[^}]*}";
            List<string> backgroundImageStyles = GetCSSValue(cssFileContent, null, pattern, "background-image");
            if (!backgroundImageStyles.Any())
            {
                return string.Empty;
            }

            string absoluteLogoPath;
            string logoFile = string.Empty;
            string backgroundImage2xStyle = backgroundImageStyles.FirstOrDefault(val => val.Contains("2x"));
            if (backgroundImage2xStyle != null)
            {
                absoluteLogoPath = GetImageFromCSSValue(backgroundImage2xStyle);
            }
            else
            {
                int count = backgroundImageStyles.Count - 1;
                absoluteLogoPath = GetImageFromCSSValue(backgroundImageStyles[count]);
            }

            if (!string.IsNullOrEmpty(absoluteLogoPath))
            {
                logoFile = IsUrl(absoluteLogoPath) ? absoluteLogoPath : GetAbsoluteCombinedPath(cssPath, absoluteLogoPath.Replace("/", "\\\\"));
            }

            return logoFile;
        }

        /// <summary>
        /// Path.GetFullPath resolves "." and ".." segments, and resolves relative input against the
        /// process's current directory.
        /// </summary>
        public static string GetAbsolutePath(string path)
        {
            string fileLink = Path.GetFullPath(path);
            return fileLink;
        }

        /// <summary>
        /// If path2 is rooted, Path.Combine returns path2 alone. For example,
        /// ("C:\site\receiver\css", "..\images\a.png") resolves to "C:\site\receiver\images\a.png".
        /// </summary>
        public static string GetAbsoluteCombinedPath(string path1, string path2)
        {
            return GetAbsolutePath(Path.GetFullPath(Path.Combine(path1, path2)));
        }

        /// <summary>
        /// Returns the first value found, or null when the class or property is absent.
        /// GetSiteStyle and GetDefaultSiteStyle treat null as empty.
        /// </summary>
        public static string GetHeaderBackground(string cssFileContent)
        {
            return GetCSSValue(cssFileContent, "theme-header-bgcolor", null, "background-color").FirstOrDefault();
        }

        /// <summary>
        /// In ".theme-header-color { color:#FFF; }" the first "color" that GetCSSValue finds is
        /// inside the selector. The slice still ends at the semicolon, and splitting at its first
        /// colon gives "#FFF".
        /// </summary>
        public static string GetHeaderForeground(string cssFileContent)
        {
            return GetCSSValue(cssFileContent, "theme-header-color", null, "color").FirstOrDefault();
        }

        public static string GetLinkColor(string cssFileContent)
        {
            return GetCSSValue(cssFileContent, "theme-highlight-color", null, "color").FirstOrDefault();
        }

        /// <summary>
        /// The trailing ")" is trimmed before the quotes because the quotes sit inside the
        /// parentheses. For example, "url('../img/a.png')" becomes "../img/a.png".
        /// </summary>
        public static string GetImageFromCSSValue(string cssValue)
        {
            return cssValue.Replace("url(", "").TrimEnd(')').Trim('\'', '"');
        }

        /// <summary>
        /// Works like GetImageFromCSSValue, but turns each "/" into a doubled backslash before the
        /// quotes are trimmed.
        /// </summary>
        public static string GetImagePathFromCSSValue(string cssValue)
        {
            return cssValue.Replace("url(", "").TrimEnd(')').Replace("/", "\\\\").Trim('\'', '"');
        }

        public static string GetCSSFolder(WebReceiverService webReceiverService)
        {
            return GetAbsoluteCombinedPath(webReceiverService.PhysicalPath, @"receiver\css");
        }

        /// <summary>
        /// This folder holds style.css and any logo images copied in by SetSiteStyle.
        /// </summary>
        public static string GetCustomFolder(WebReceiverService webReceiverService)
        {
            return GetAbsoluteCombinedPath(webReceiverService.PhysicalPath, "custom");
        }

        public static string GetCustomCSSFilePath(WebReceiverService webReceiverService)
        {
            return GetAbsoluteCombinedPath(webReceiverService.PhysicalPath, @"custom\style.css");
        }

        /// <summary>
        /// Returns one value for each rule matched by pattern, or for each rule matched by a
        /// pattern built from className when pattern is empty. Only rules whose text contains
        /// attributeName are used, and only the first occurrence of that name in each rule. The
        /// value ends at the first ";" after it, or at "}" if no semicolon comes first. It is then
        /// split once at the first colon and trimmed. Empty or null content gives an empty list.
        /// </summary>
        public static List<string> GetCSSValue(string fileContent, string className, string pattern, string attributeName)
        {
            List<string> results = new List<string>();
            string regex = pattern;
            if (string.IsNullOrEmpty(regex))
            {
                // For example, className "theme-header-color" gives
                // "(?sm)\.theme-header-color*{*[^}]*}". This matches from the selector to the
                // first closing brace, because the "r*" and "{*" quantifiers make those characters
                // optional.
                regex = string.Format(CultureInfo.CurrentCulture, @"(?sm)\.{0}*{{*[^}}]*}}", className);
            }

            if (!string.IsNullOrEmpty(fileContent))
            {
                Regex pattern1 = new Regex(regex);
                foreach (Match match in pattern1.Matches(fileContent).Cast<Match>().Where(match => match.Value.Contains(attributeName)))
                {
                    int attributeIndex = match.Value.IndexOf(attributeName, StringComparison.Ordinal);
                    if (attributeIndex != -1)
                    {
                        int cssRuleClosingBracketIndex = match.Value.IndexOf("}", attributeIndex, StringComparison.Ordinal);

                        // Line MMMMMMMMMMMM:MMMMMMMMMMMMMMMMMMMMM{backgroudColor:Red;}
                        // ___________________^__________________^
                        // attributeIndex     cssRuleClosingBracketIndex
                        int semiColonIndex = match.Value.IndexOf(";", attributeIndex, StringComparison.Ordinal);

                        // Line MMMMMMMMMMMM:MMMMMMMMMMMMMMMMMMMMM{backgroudColor:Red;}MMMMMM
                        // __________________________________^_^
                        //                                  semiColon
                        int indexOfEndOfAttribute = cssRuleClosingBracketIndex;
                        if (semiColonIndex != -1 && semiColonIndex < cssRuleClosingBracketIndex)
                        {
                            indexOfEndOfAttribute = semiColonIndex;
                        }

                        string attributeValueRow = match.Value.Substring(attributeIndex, indexOfEndOfAttribute - attributeIndex);

                        // In case when rule is described in one line semicolon character should be cut off
                        // Line MMMMMMMMMMMM:MMMMMMMMMMMMMMMMMMMMM{backgroudColor:Red; }
                        //                                                         -^
                        if (!string.IsNullOrEmpty(attributeValueRow))
                        {
                            attributeValueRow = attributeValueRow.TrimEnd(';');
                        }

                        // Line attributeValueRow = backgroudColor:Red;
                        // _______________________MMMMMMMMMMMM^MMMMMMMM<
                        //                                 colon
                        string result = attributeValueRow.Split(new[] {":"}, 2, StringSplitOptions.RemoveEmptyEntries)[1].Trim();
                        // The indexer needs at least one colon in the slice; a slice without one
                        // would make it throw.
                        results.Add(result);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Keeps every line up to and including the line that starts the managed section. It then
        /// inserts the new rules, split on the "\n" marker with empty pieces dropped, followed by
        /// every line from the end-marker line onward, and writes the result as UTF-8. For example,
        /// [top, START, old, END, tail] with "a\nb" becomes [top, START, a, b, END, tail]. A null
        /// style empties the section. A missing file throws, and a file without the start marker is
        /// left unchanged.
        /// </summary>
        private static void SetStyle(string customStyleFile, string customStyle)
        {
            // Read all the data from the custom style file
            string[] customStyleFileData = File.ReadAllLines(customStyleFile);

            // locate the custom style in the file
            int customStyleStart = Array.FindIndex(customStyleFileData, itm => itm.StartsWith("/* OBROTRO DISCLAIMER: START OF MANAGED SECTION."));
            int customStyleEnd = Array.FindIndex(customStyleFileData, itm => itm.StartsWith("/* OBROTRO DISCLAIMER: END OF MANAGED SECTION."));

            if (customStyleStart != -1)
            {
                List<string> newCustomStyle = customStyleFileData.Take(customStyleStart + 1).ToList();
                if (customStyle != null)
                {
                    newCustomStyle.AddRange(customStyle.Split(new[] { NewLineChar }, StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Replace(@"\t", @"    ")));
                }

                IEnumerable<string> endLines = customStyleFileData.Skip(customStyleEnd);
                newCustomStyle.AddRange(endLines);
                File.WriteAllLines(customStyleFile, newCustomStyle.ToArray(), Encoding.UTF8);
            }
        }

        /// <summary>
        /// Returns null for http or https URLs, so a URL never matches a file-name comparison. Any
        /// other input returns its last path segment.
        /// </summary>
        private static string GetFileNameFromPath(string filePath)
        {
            return !IsUrl(filePath) ? Path.GetFileName(filePath) : null;
        }

        /// <summary>
        /// An empty path gives a size of 0 by 0. A missing file throws. Otherwise the image is
        /// loaded only to read its pixel size, and it is disposed when the using block ends.
        /// </summary>
        private static ImageInfo GetImageInfo(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath))
            {
                return new ImageInfo(0, 0);
            }

            if (!File.Exists(imagePath))
            {
                throw new Exception(string.Format(CultureInfo.CurrentCulture, @"No image found at Path '{0}'", imagePath));
            }

            using (Bitmap img = new Bitmap(imagePath))
            {
                return new ImageInfo(img.Width, img.Height);
            }
        }

        /// <summary>
        /// When isOldInUse is true, the old path is blanked so the old file is kept. For the
        /// default image, only the old file is deleted. Otherwise a different new path, compared
        /// ignoring case, replaces the old file. For example, with old custom\a.png and new
        /// C:\in\b.png, a.png is deleted and b.png is copied into the custom folder.
        /// </summary>
        private static void UpdateLogoFiles(string newLogoPath, bool isDefault, string oldLogoPath, bool isOldInUse, string destinationPath)
        {
            if (isOldInUse)
            {
                oldLogoPath = string.Empty;
            }

            if (isDefault)
            {
                ReplaceImage(oldLogoPath, null, null);
            }
            // if the image is not the same as the one currently in use
            else if (newLogoPath != null && !newLogoPath.Equals(oldLogoPath, StringComparison.OrdinalIgnoreCase))
            {
                ReplaceImage(oldLogoPath, newLogoPath, destinationPath);
            }
        }

        /// <summary>
        /// Deletes one file and copies another into a folder, in that order. If the source already
        /// sits in the destination folder (an ordinal, case-sensitive comparison), it returns
        /// before deleting anything, so an image already in custom is kept as it is. A missing
        /// source throws before the deletion, so the old file survives. The copy overwrites a file
        /// with the same name.
        /// </summary>
        private static void ReplaceImage(string filePathForDeletion, string filePathForCopying, string destinationFolder)
        {
            string currentSourceFolder = string.Empty;
            if (!string.IsNullOrEmpty(filePathForCopying))
            {
                filePathForCopying = filePathForCopying.Replace('/', '\\');
                currentSourceFolder = Path.GetDirectoryName(filePathForCopying);
            }

            if (!string.IsNullOrEmpty(destinationFolder))
            {
                destinationFolder = destinationFolder.Replace('/', '\\');
            }

            if (!string.IsNullOrEmpty(currentSourceFolder) && currentSourceFolder.Equals(destinationFolder))
            {
                return;
            }

            if (!string.IsNullOrEmpty(filePathForCopying) && !File.Exists(filePathForCopying))
            {
                throw new FileNotFoundException(string.Format(CultureInfo.CurrentCulture, @"File does not exist. {0}", filePathForCopying));
            }

            if (!string.IsNullOrEmpty(filePathForDeletion) && File.Exists(filePathForDeletion))
            {
                File.Delete(filePathForDeletion);
            }

            if (!string.IsNullOrEmpty(filePathForCopying) && !string.IsNullOrEmpty(destinationFolder))
            {
                string targetImagePath = GetAbsoluteCombinedPath(destinationFolder, Path.GetFileName(filePathForCopying));
                File.Copy(filePathForCopying, targetImagePath, true);
            }
        }

        /// <summary>
        /// Only absolute http and https URIs count. A local path such as C:\x parses with the file
        /// scheme and returns false, and null or empty input also returns false.
        /// </summary>
        private static bool IsUrl(string logo)
        {
            Uri uriResult;
            return Uri.TryCreate(logo, UriKind.Absolute, out uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Maps each ".appBundle" class with one to three digits to the value of its first
        /// declaration that starts with background-image. For example, ".appBundle7
        /// {background-image:url(a.png);}" gives the key ".appBundle7" and the value "url(a.png)".
        /// If a class name repeats, the first rule wins, and classes without that declaration are
        /// left out. The OrderedDictionary keeps the order in the file.
        /// </summary>
        private static OrderedDictionary GetBundleStyles(string fileName)
        {
            string attributeName = "background-image"; 
            string pattern = @"(?sm)\.appBundle\d{1,3}\s*{*[^}]*}";
            OrderedDictionary results = new OrderedDictionary();
            string cssContent = File.ReadAllText(fileName);
            Regex regex = new Regex(pattern);
            List<string> classList = regex.Matches(cssContent).Cast<Match>().Select(match => match.Value).ToList();
            foreach (string result in classList)
            {
                string[] resultSplit = result.Split('{');
                string className = resultSplit[0].Trim();
                string classContent = resultSplit[1].Trim().TrimEnd('}');
                if (!results.Contains(className))
                {
                    results.Add(className, classContent);
                }
            }

            OrderedDictionary attributeResult = new OrderedDictionary();
            if (results.Count > 0)
            {
                foreach (var key in results.Keys)
                {
                    // Declarations are split on ";" and checked with StartsWith, so a declaration
                    // preceded by whitespace is not matched.
                    string attrResult = results[key].ToString().Split(';').FirstOrDefault(itm => itm.StartsWith(attributeName));
                    if (!string.IsNullOrEmpty(attrResult))
                    {
                        string result = attrResult.Split(':')[1].Trim();
                        attributeResult.Add(key, result);
                    }
                }
            }

            return attributeResult;
        }

        /// <summary>
        /// Pixel size returned by GetImageInfo. The ": this()" call initialises the struct before
        /// the auto-properties are assigned in the constructor.
        /// </summary>
        public struct ImageInfo
        {
            public int Width { get; set; }
            public int Height { get; set; }

            public ImageInfo(int width, int height)
                : this()
            {
                Width = width;
                Height = height;
            }
        }
        #endregion
    }
}
