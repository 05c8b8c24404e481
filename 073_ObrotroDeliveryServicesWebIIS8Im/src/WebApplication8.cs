using Obrotro.DeliveryServices.Web.IIS8.Properties;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions;
using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;
using Microsoft.Web.Administration;
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Web.IIS8.Impl
{
    /// <summary>
    /// Web application.
    /// </summary>
    public class WebApplication8 : WebApplicationBase
    {
        #region Overloaded Methods

        /// <summary>
        /// Setting authentication flags for a folder.
        /// </summary>
        /// <param name="path">Relative folder path to set flags.</param>
        /// <param name="flags">Authentication flags.</param>
        /// <param name="authenticationMetadata">Additional metadata related to authentication, like forms authetication loginUrl, which has to be set for given path; It consists of Authentication type, provided as a key of the outer dictionary and the dictionary of metadata, each key of such metadata dictionary being a different attribute, the value being it's value. Can be null, if such data doesn't need to be set.</param>
        public override void SetFolderAuthFlags(string path, AuthFlags flags, Dictionary<AuthFlags, Dictionary<string, string>> authenticationMetadata = null)
        {
            // The full path is the site name followed by the application-relative location, for
            // example "Default Web Site/App/Sub" for path "Sub".
            var fullPath = GetFullPath(path);

            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetFolderAuthFlags] " +
                                          "Virtual path: '{0}' " +
                                          "Full path: '{1}' " +
                                          "Flags: '{2}'",
                                          VirtualPath, fullPath, flags);

            // Only folder paths carry authentication metadata; the file and virtual-folder setters
            // always pass none.
            SetAuthFlags(fullPath, flags, authenticationMetadata);

            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetFolderAuthFlags] Completed");
        }

        /// <summary>
        /// Setting authentication flags for a file.
        /// </summary>
        /// <param name="path">Relative file path to set flags.</param>
        /// <param name="flags">Authentication flags.</param>
        public override void SetFileAuthFlags(string path, AuthFlags flags)
        {
            // A trailing '/' would leave an empty file name, so folder paths are rejected here and
            // belong in SetFolderAuthFlags instead.
            if (path.EndsWith("/"))
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.SetFileAuthFlags] Path: {0} should not end with '/'", path);
                throw new ArgumentOutOfRangeException("path", 
                                                      String.Format(Resources.ExMsgInvalidFilepath, path));
            }

            // A path with no '/' gives LastIndexOf -1, so the whole path is the file name and the
            // directory part passed on below is empty.
            var filename = path.Substring(path.LastIndexOf("/", StringComparison.Ordinal) + 1);
            // Worked example: with site "Default Web Site", VirtualPath "/App" and path
            // "Sub/Page.aspx", the directory part is "Sub/" and the result is "Default Web
            // Site/App/Sub//Page.aspx".
            var fullPath = String.Format("{0}{1}/{2}", WebSite.Name, GetLocationPathForAttributesSetting(path.Substring(0, path.Length - filename.Length)), filename);

            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetFileAuthFlags] " +
                          "Virtual path: '{0}' " +
                          "Full path: '{1}' " +
                          "Flags: '{2}'",
                          VirtualPath, fullPath, flags);

            SetAuthFlags(fullPath, flags);

            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetFileAuthFlags] Completed");
        }

        /// <summary>
        /// Setting authentication flags for a virtual directory.
        /// </summary>
        /// <param name="path">Relative  virtual folder path to set flags.</param>
        /// <param name="flags">Authentication flags.</param>
        public override void SetVirtualFolderAuthFlags(string path, AuthFlags flags)
        {
            // Virtual folders are resolved the same way as ordinary folders.
            var fullPath = GetFullPath(path);

            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetVirtualFolderAuthFlags] " +
                                          "Virtual path: '{0}' " +
                                          "Full path: '{1}' " +
                                          "Flags: '{2}'",
                                          VirtualPath, fullPath, flags);

            SetAuthFlags(fullPath, flags);

            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetVirtualFolderAuthFlags] Completed");
        }

        /// <summary>
        /// Sets default documents for a given path.
        /// </summary>
        /// <param name="path">Path to set default documents.</param>
        /// <param name="defaultDocuments">List of default docuemnts.</param>
        public override void SetDefaultDocuments(string path, IEnumerable<string> defaultDocuments)
        {
            // Default documents are set on the resolved full path, not on the relative path that
            // was passed in.
            var fullPath = GetFullPath(path);

            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetDefaultDocuments] " +
                                          "Virtual path: '{0}' " +
                                          "Full path: '{1}'",
                                          VirtualPath, fullPath);

            SetDefaultDocumentsForPath(fullPath, defaultDocuments);

            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetDefaultDocuments] Completed");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Validates a web application object.
        /// </summary>
        /// <param name="application">Application to validate.</param>
        static public void Validate(IWebApplication application)
        {
            if (application == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.Validate] Web Application must be specified.");
                throw new ArgumentNullException("application");
            }
            // The checks run in this order so that the null application is caught before
            // VirtualPath is read, and VirtualPath is known to be non-empty before it is compared
            // with "/".
            if (String.IsNullOrEmpty(application.VirtualPath))
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.Validate] Web Application Virtual Path must be specified.");
                throw new ArgumentOutOfRangeException(
                    "application", 
                    String.Format(Resources.ExMsgImproperApplication, "Virtual path"));
            }
            if (application.WebSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.Validate] Web Application Web Site must be specified.");
                throw new ArgumentOutOfRangeException(
                    "application", 
                    String.Format(Resources.ExMsgImproperApplication, "Website"));
            }
            // A virtual path of "/" is the site's root application, and it is rejected here rather
            // than accepted as an ordinary application.
            if (application.VirtualPath.Equals("/"))
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.Validate] Web Application virtual path cannot be '/'.");
                throw new InvalidOperationException(Resources.ExMsgSiteRootAppDeletion);
            }
        }

        #endregion 

        #region Private Methods

        /// <summary>
        /// Gets fullpath using given relative path.
        /// </summary>
        /// <param name="path">Relative path.</param>
        /// <returns>Fullpath.</returns>
        private string GetFullPath(string path)
        {
            // The site name is joined directly to the location with no separator; the location
            // always begins with VirtualPath, which supplies any leading '/'.
            return String.Format("{0}{1}", WebSite.Name, GetLocationPathForAttributesSetting(path));
        }

        /// <summary>
        /// Sets default document into the given path.
        /// </summary>
        /// <param name="path">Path to set default documents.</param>
        /// <param name="defaultDocuments">List of default docuemnts.</param>
        static private void SetDefaultDocumentsForPath(string path, IEnumerable<string> defaultDocuments)
        {
            // The documents are written to the location given by the full path, which is the site
            // name followed by the application-relative location.
            using (var srvMgr = new ServerManager())
            {
                srvMgr.SetDefaultDocuments(path, defaultDocuments);
                // Without CommitChanges the changes made on this ServerManager are dropped when it
                // is disposed.
                srvMgr.CommitChanges();
            }
        }

        /// <summary>
        /// Sets authentication flags for the given path.
        /// </summary>
        /// <param name="path">Path to set flags.</param>
        /// <param name="flags">Authentication flags.</param>
        /// <param name="authenticationMetadata">An optional list of authentication metadata, containing authentication type as key and corresponding attributes with their values list.</param>
        static private void SetAuthFlags(string path, AuthFlags flags, Dictionary<AuthFlags, Dictionary<string, string>> authenticationMetadata = null)
        {
            // Each call opens its own ServerManager and commits at once, so every flag change is
            // saved on its own and is not batched with any other change.
            using (var srvMgr = new ServerManager())
            {
                // The metadata is passed on as given and may be null when no extra attributes are
                // needed.
                srvMgr.SetAuthFlags(path, flags, authenticationMetadata);
                srvMgr.CommitChanges();
            }
        }

        /// <summary>
        /// Gets path for the given path. Virtual path is pre-fixed (ex: in App.Resource.aspx, virtual path would be App). '/' is post-fixed
        /// </summary>
        /// <param name="path">Directory path.</param>
        /// <returns>Directory path, considered for attributes settings.</returns>
        private string GetLocationPathForAttributesSetting(string path)
        {
            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.GetLocationPathForAttributesSetting] Path: {0}.", path);

            // This check guards the string building below; callers such as GetFullPath also read
            // WebSite.Name, so a missing site must fail here with a clear message.
            if (WebSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.GetLocationPathForAttributesSetting] WebSite property has not been set on this object.");
                throw new Exception(String.Format(Resources.ExMsgImproperApplication, "Website"));
            }

            // The path must pass this check before it is joined to VirtualPath, so the returned
            // location is only built from a well-formed virtual path.
            if (!path.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.GetLocationPathForAttributesSetting] Path: {0} is not well formed.", path);
                throw new ArgumentOutOfRangeException(
                    "path", 
                    String.Format(Resources.ExMsgIllFormedVirtualPath, path));
            }

            // Check for root path.
            var location = path.Equals("/")
                ? VirtualPath
                : String.Format(path.StartsWith("/")
                    ? "{0}{1}"
                    : "{0}/{1}", VirtualPath, path);
            
            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.GetLocationPathForAttributesSetting] returns: {0}.", location);

            return location;
        }
        
        #endregion
    }
}
