using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Web.Helpers;
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents production environment adaptor detections and services for running WINGs
    /// using a static configuration.
    /// </summary>
    public class WingStaticEnvAdaptor : StaticEnvironmentAdaptor
    {
        private const string WingResourceRelativePath = "~/App_Data/WING";

        private const string WebInterfaceEventIdsFile = "/WebInterfaceEventIds.txt";

        public const string ResbundleEventLog = "eventlog_strings";

        public const string ResbundleCommonStrings = "common_strings";

        /// <summary>
        /// Internal file path to resource directory where WING will find specific configuration resources 
        /// </summary>
        private readonly string wingResourcesPath;

        /// <summary>
        /// The file path to the root wing web application top level directory (i.e. normally "~")
        /// </summary>
        private readonly string webApplicationPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="WingStaticEnvAdaptor"/> class.
        /// </summary>
        public WingStaticEnvAdaptor()
        {
            // Outside an HTTP request there is no context, so both paths stay null and the
            // resource methods return empty results.
            var applicationContext = HttpContextBaseUtilities.Current;
            if (applicationContext != null)
            {
                var server = applicationContext.Server;
                if (server != null)
                {
                    // The server maps both virtual paths, so they resolve against the current
                    // application's physical folder.
                    this.wingResourcesPath = server.MapPath(WingResourceRelativePath);
                    this.webApplicationPath = server.MapPath("~");
                }

                // Reading Request can throw where no request is available; such a failure is
                // turned into an empty application path.
                try
                {
                    var request = applicationContext.Request;
                    this.RequestingApplication = request != null ? request.ApplicationPath : string.Empty;
                }
                catch (Exception)
                {
                    this.RequestingApplication = string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the current requesting application
        /// </summary>
        public string RequestingApplication { get; private set; }

        /// <summary>
        /// Attempts to list the set of resources described by the specified file path within the resource root, wing_gui.
        /// </summary>
        /// <param name="root">
        /// The root of desired files, always use "wing_gui".
        /// </param>
        /// <param name="path">
        /// The file system path to list contents from.
        /// </param>
        /// <returns>
        /// The array of resources located in the WING gui resources folder.
        /// </returns>
        public string[] listResourcePath(string root, string path)
        {
            // Null only when no HTTP context or server was available at construction.
            if (this.wingResourcesPath == null)
            {
                TraceHelper.Tracer.WriteWarning("No resources path is registered. Failed to list resource paths.");
                return new string[0];
            }

            var wingConfigurationPath = this.wingResourcesPath;
            string[] files;
            try
            {
                // Plain concatenation, so path must start with a separator, e.g. "/wing_gui". A
                // missing or unreadable folder yields no files rather than an error.
                files = Directory.GetFiles(wingConfigurationPath + path);
            }
            catch (Exception)
            {
                files = new string[0];
            }

            string[] directories;
            try
            {
                directories = Directory.GetDirectories(wingConfigurationPath + path);
            }
            catch (Exception)
            {
                directories = new string[0];
            }

            // Files come first, then directories, which are marked by a trailing "/".
            var resources = new string[files.Length + directories.Length];
            for (var i = 0; i < files.Length; i++)
            {
                // The resource root prefix is cut off. For a root of "C:\app\App_Data\WING" the
                // file "C:\app\App_Data\WING/wing_gui/a.css" becomes "/wing_gui/a.css".
                resources[i] = files[i].Substring(wingConfigurationPath.Length);
            }

            for (var i = 0; i < directories.Length; i++)
            {
                resources[i + files.Length] = directories[i].Substring(wingConfigurationPath.Length) + "/";
            }

            return resources;
        }

        /// <summary>
        /// Attempts to retrieve a specified resource stream from the specific file root location.
        /// </summary>
        /// <param name="root">
        /// The root of desired files, always use "wing_gui".
        /// </param>
        /// <param name="path">
        /// The file system path to a file to retrieve as a stream.
        /// </param>
        /// <returns>
        /// The FileStream of the resource at the path.
        /// </returns>
        public Stream getResourceStream(string root, string path)
        {
            if (this.wingResourcesPath == null)
            {
                TraceHelper.Tracer.WriteWarning("No resources path is registered. Failed to find resource stream.");
                return null;
            }

            var fileInfo = new FileInfo(this.wingResourcesPath + path);
            // Returns null for a missing file. The caller owns the returned stream and must close
            // it; the file can still vanish between the check and the open.
            return fileInfo.Exists ? new StreamReader(this.wingResourcesPath + path).BaseStream : null;
        }
    }
}
