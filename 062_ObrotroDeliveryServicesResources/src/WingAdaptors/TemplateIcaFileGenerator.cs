namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    extern alias COREAPI;
    
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Utilities;
    using Obrotro.DeliveryServices.WING.Adaptors;
    using Obrotro.DeliveryServices.Web.Helpers;


    using COREAPI::com.obrotro.wing;
    using COREAPI::com.obrotro.wing.core;
    using System.Web;

    /// <summary>
    /// A class that creates an ICA based on the launch parameters.
    /// </summary>
    public class TemplateIcaFileGenerator : ITemplateIcaFileGenerator
    {
        /// <summary>The default path (relative to the application) to the <c>default.ica</c> file.</summary>
        private const string DefaultIcaAppRelativePath = "~/App_Data/default.ica";

        /// <summary>The path (relative to the application) to template ICA files.</summary>
        private const string IcaTemplatesFolderAppRelativePath = "~/App_Data/templates/";

        /// <summary>Encoding used to convert ica info in bytes (for storage in the cache) and back.</summary>
        private static readonly Encoding encoding = new UTF8Encoding(false);

        /// <summary>The cached file watcher for the <c>default.ica</c> file.</summary>
        private readonly TemplateIcaFileCreator templateIcaFileCreator;

        /// <summary>The tracer</summary>
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateIcaFileGenerator"/> class.
        /// </summary>
        public TemplateIcaFileGenerator()
        {
            // Paths are resolved from the current HTTP context, so this generator must be created
            // during a request; otherwise defaultIcaPath is null and template support stays off
            // for the life of the instance.
            string defaultIcaPath = GetPhysicalPath(DefaultIcaAppRelativePath);
            string templatePath = GetPhysicalPath(IcaTemplatesFolderAppRelativePath);

            if (defaultIcaPath == null)
            {
                tracer.WriteError("Disabling IcaTemplatesTransformerFactory functionality, unable to obtain path for default.ica file");
                templateIcaFileCreator = null;
                return;
            }

            tracer.WriteVerbose("Looking for default.ica at path: {0}", defaultIcaPath);
            tracer.WriteVerbose("Looking for template ica files in folder: {0}", templatePath);

            // A missing templates folder simply yields no named templates; the default file is
            // still watched even if it does not exist yet.
            FileInfo[] namedIcaTemplates = GetFiles(templatePath, "*.ica");
            FileInfo defaultIcaFileInfo = new FileInfo(defaultIcaPath);

            if (tracer.TraceInfo)
            {
                tracer.WriteInformation("Default ica file found?: {0}", defaultIcaFileInfo.Exists);
                tracer.WriteInformation("Found {0} template ica files: {1}", namedIcaTemplates.Length, namedIcaTemplates.ToArrayString());
            }

            templateIcaFileCreator = new TemplateIcaFileCreator(defaultIcaFileInfo, namedIcaTemplates);
        }

        /// <summary>
        /// Creates an ICA file based on the launch parameters
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="env">The environment.</param>
        /// <param name="launchParameters">The launch parameters.</param>
        /// <returns>The ICA File.</returns>
        public ICAFile CreateIcaTemplate(Dictionary<Object, Object> parameters, Context env, AppLaunchParams launchParameters)
        {
            // Null means template ICA generation was disabled at construction; callers must handle
            // a null file.
            if (templateIcaFileCreator == null)
            {
                return null;
            }

            // The parameters and env arguments are not used; only the template name in the launch
            // parameters selects the file.
            return templateIcaFileCreator.GetIcaFile(launchParameters);
        }

        /// <summary>
        /// Gets the physical path for the specified application relative path.
        /// </summary>
        /// <param name="appRelativePath">The application relative path.</param>
        /// <returns>The physical path; or null if it could not be determined.</returns>
        private static string GetPhysicalPath(string appRelativePath)
        {
            HttpContextBase context = HttpContextBaseUtilities.Current;
            if (context != null)
            {
                try
                {
                    return context.Server.MapPath(appRelativePath);
                }
                catch (Exception ex)
                {
                    tracer.WriteError("Failed to find path for application relative path '{0}' : {1}", appRelativePath, ex);
                    return null;
                }
            }

            tracer.WriteError("No HttpContext");
            return null;
        }

        /// <summary>
        /// Gets the files in a folder matching a given pattern.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="pattern">The pattern.</param>
        /// <returns>zero or more <see cref="FileInfo"/> objects for the matching files.</returns>
        /// <remarks>
        /// Just returns an empty array if the folder does not exist.
        /// </remarks>
        private static FileInfo[] GetFiles(string folder, string pattern)
        {
            if (string.IsNullOrEmpty(folder) ||
                !Directory.Exists(folder))
            {
                return new FileInfo[0];
            }

            string[] fileNames = Directory.GetFiles(folder, pattern);
            // Directory.GetFiles already returns full paths, and Path.Combine returns its second
            // argument unchanged when that is rooted.
            FileInfo[] fileInfos = fileNames
                .Select(name => new FileInfo(Path.Combine(folder, name)))
                .ToArray();

            return fileInfos;
        }

        /// <summary>
        /// A class that creates an ICA File as specified by a template
        /// </summary>
        private class TemplateIcaFileCreator
        {
            /// <summary>The period over which to check for changes to files</summary>
            private static readonly TimeSpan updatePeriod = TimeSpan.FromMinutes(1);

            /// <summary>The default application ica watcher</summary>
            private readonly FileContentWatcher<ICAFile> defaultIcaFileWatcher;

            /// <summary>The named template ica watchers</summary>
            private readonly Dictionary<string, FileContentWatcher<ICAFile>> templateIcaFileWatchers;

            /// <summary>
            /// Initializes a new instance of the <see cref="TemplateIcaFileCreator"/> class.
            /// </summary>
            /// <param name="defaultIcaPath">The default ica path.</param>
            /// <param name="namedIcaTemplates">The named ica templates.</param>
            public TemplateIcaFileCreator(FileInfo defaultIcaPath, params FileInfo[] namedIcaTemplates)
            {
                this.defaultIcaFileWatcher = CreateWatcher(defaultIcaPath);
                // Templates are keyed by file name without extension, ignoring case, so
                // "Kiosk.ica" serves a request for "kiosk"; two files differing only in case would
                // make ToDictionary throw.
                this.templateIcaFileWatchers = namedIcaTemplates.ToDictionary(
                    file => Path.GetFileNameWithoutExtension(file.FullName),
                    CreateWatcher,
                    StringComparer.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Gets the ICA File
            /// </summary>
            /// <param name="appLaunchParameters">The app launch parameters</param>
            /// <returns>The Ica File</returns>
            public ICAFile GetIcaFile(AppLaunchParams appLaunchParameters)
            {
                string template = appLaunchParameters?.IcaTemplate;

                // An unknown template name, or a named template whose file is unreadable, falls
                // back to default.ica; the result is null only when that also fails.
                return this.GetTemplateIcaFile(template) ?? this.GetDefaultIca();
            }

            /// <summary>
            /// Gets an ica file by name.
            /// </summary>
            /// <param name="template">Name of the template.</param>
            /// <returns>The <see cref="ICAFile" />; or null if the template could not be found.</returns>
            private ICAFile GetTemplateIcaFile(string template)
            {
                if (template == null)
                {
                    TemplateIcaFileGenerator.tracer.WriteVerbose("No ica template requested");
                    return null;
                }

                tracer.WriteVerbose("Find ica template: '{0}'", template);

                var icaFileWatcher = this.templateIcaFileWatchers.GetOrDefault(template);
                if (icaFileWatcher == null)
                {
                    TemplateIcaFileGenerator.tracer.WriteVerbose("Template '{0}' not found", template);
                    return null;
                }

                var icaFile = icaFileWatcher.Value;
                if (icaFile == null)
                {
                    TemplateIcaFileGenerator.tracer.WriteVerbose("File not found for template '{0}'", template);
                }

                return icaFile;
            }

            /// <summary>
            /// Gets a copy of a default ica file from the cache.
            /// </summary>
            /// <returns>The <see cref="ICAFile" />; or null if the default.ica file could not be found.</returns>
            private ICAFile GetDefaultIca()
            {
                TemplateIcaFileGenerator.tracer.WriteVerbose("Use default.ica template");
                var icaFile = this.defaultIcaFileWatcher.Value;
                if (icaFile == null)
                {
                    TemplateIcaFileGenerator.tracer.WriteVerbose("default.ica not found");
                }

                return icaFile;
            }

            /// <summary>
            /// Creates the watcher.
            /// </summary>
            /// <param name="file">The file.</param>
            /// <returns>A caching file watcher for the file.</returns>
            private static FileContentWatcher<ICAFile> CreateWatcher(FileInfo file)
            {
                // Each watcher rechecks its file at most once a minute, so edits to templates take
                // up to that long to appear.
                return new FileContentWatcher<ICAFile>(file.FullName, ParseIcaContent, updatePeriod);
            }

            /// <summary>
            /// Parses the ica content.
            /// </summary>
            /// <param name="icaBytes">The bytes comprising the ica content.</param>
            /// <returns>The <see cref="ICAFile" />.</returns>
            private static ICAFile ParseIcaContent(byte[] icaBytes)
            {
                // Bytes are decoded as UTF-8; a byte order mark is not stripped by this decoder
                // and reaches the ICA parser as text.
                using (var stringReader = new StringReader(TemplateIcaFileGenerator.encoding.GetString(icaBytes)))
                {
                    return ICAFile.fromReader(stringReader, true);
                }
            }
        }
    }
}
