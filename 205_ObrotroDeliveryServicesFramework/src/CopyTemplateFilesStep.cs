namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Obrotro.DeliveryServices.Framework.Install.Exceptions;
    using Obrotro.DeliveryServices.Framework.Install.Metadata;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Step for copying template files/folders to a target folder.
    /// </summary>
    public class CopyTemplateFilesStep : DeploymentStep
    {
        /// <summary>
        /// Whether existing files should be overwritten.
        /// </summary>
        private bool overwriteFiles;

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyTemplateFilesStep"/> class.
        /// </summary>
        /// <param name="templateRoot">The root folder of the template files.</param>
        /// <param name="templateFiles">The template files or folder.</param>
        /// <param name="targetFolder">The target destination folder.</param>
        /// <exception cref="ArgumentNullException">templateRoot or templateFiles or targetFolder.</exception> 
        public CopyTemplateFilesStep(string templateRoot, FolderDTO templateFiles, string targetFolder)
        {
            // Each argument is validated before any property is set, so a failed construction
            // leaves no partly built step.
            if (string.IsNullOrEmpty(templateRoot))
            {
                throw new ArgumentNullException("templateRoot");
            }

            if (templateFiles == null)
            {
                throw new ArgumentNullException("templateFiles");
            }

            if (string.IsNullOrEmpty(targetFolder))
            {
                throw new ArgumentNullException("targetFolder");
            }

            TemplateFiles = templateFiles;
            // The template folder is templateRoot joined with the DTO's Name. For example, "C:\t"
            // and "web" give "C:\t\web".
            TemplateFolder = new DirectoryInfo(Path.Combine(templateRoot, TemplateFiles.Name));
            TargetFolder = targetFolder;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyTemplateFilesStep"/> class.
        /// </summary>
        /// <param name="templateRoot">The root folder of the template files.</param>
        /// <param name="templateFiles">The template files or folder.</param>
        /// <param name="targetFolder">The target destination folder.</param>
        /// <param name="overwrite">If existing files should be overwritten set to true; otherwise false.</param>
        /// <exception cref="ArgumentNullException">templateRoot or templateFiles or targetFolder.</exception>
        public CopyTemplateFilesStep(string templateRoot, FolderDTO templateFiles, string targetFolder, bool overwrite)
            : this(templateRoot, templateFiles, targetFolder)
        {
            // The three-argument constructor leaves this field false, so existing files are kept
            // unless overwrite is requested.
            overwriteFiles = overwrite;
        }

        /// <summary>
        /// Gets or sets the template files.
        /// </summary>
        /// <value>
        /// The template files to copy.
        /// </value>
        protected FolderDTO TemplateFiles { get; set; }

        /// <summary>
        /// Gets or sets the template folder.
        /// </summary>
        /// <value>
        /// The template folder to copy.
        /// </value>
        protected DirectoryInfo TemplateFolder { get; set; }

        /// <summary>
        /// Gets or sets the target folder.
        /// </summary>
        /// <value>
        /// The target folder.
        /// </value>
        protected string TargetFolder { get; set; }

        /// <summary>
        /// Gets the copied files.
        /// </summary>
        /// <value>
        /// The copied files.
        /// </value>
        protected List<string> CopiedFiles { get; set; }

        /// <summary>
        /// Gets the created folders.
        /// </summary>
        /// <value>
        /// The created folders.
        /// </value>
        protected List<string> CreatedFolders { get; set; }

        /// <summary>
        /// Checks for prerequisites that the step will need in order to succeed.
        /// </summary>
        /// <exception cref="DirectoryNotFoundException">Template folder not found</exception>
        public override void CheckPrerequisites()
        {
            // refresh the template folder
            TemplateFolder.Refresh();
            // Only the template source must exist. The target folder is not checked here.
            if (!TemplateFolder.Exists)
            {
                // we cannot retrieve the template files if the template folder cannot be found
                throw new DirectoryNotFoundException(TemplateFolder.FullName);
            }
        }

        /// <summary>
        /// Executes the work of this step with access to a heterogenous collection of data.
        /// </summary>
        /// <param name="propertyBag">The property bag.</param>
        /// <exception cref="System.Exception">CopyTemplateFiles</exception>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("CopyTemplateFilesStep:Install starts");

            try
            {
                // The lists are created anew on every Execute, so rollback covers only the last
                // run. CopyTemplateFiles fills them as it works, so a failed copy still records
                // what was done.
                CopiedFiles = new List<string>();
                CreatedFolders = new List<string>();

                // copy files
                TemplateFiles.CopyTemplateFiles(TemplateFolder, new DirectoryInfo(TargetFolder), CopiedFiles, CreatedFolders, this.overwriteFiles);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("An exception occurred while copying the template files: " + ex.ToString());
                throw;
            }

            Trace.WriteLine("CopyTemplateFilesStep:Install ends");
        }

        /// <summary>
        /// Try to rollback the work of the step.  Useful if an error occurs after it has been carried out.
        /// </summary>
        public override void RollBack()
        {
            Trace.WriteLine("CopyTemplateFilesStep:RollBack starts");

            // CopiedFiles is null if Execute never ran, and then rollback does nothing. Both lists
            // are created together, so CreatedFolders is set too.
            if (CopiedFiles != null)
            {
                // delete files first
                foreach (var file in CopiedFiles)
                {
                    SafeDeleteFile(file);
                }

                // now delete folders in reverse order in case they are not empty
                foreach (var folder in CreatedFolders.ToArray().Reverse())
                {
                    SafeDeleteEmptyFolder(folder);
                }
            }

            Trace.WriteLine("CopyTemplateFilesStep:RollBack ends");
        }

        /// <summary>
        /// Safe delete of an empty folder.
        /// </summary>
        /// <param name="folder">The folder.</param>
        private static void SafeDeleteEmptyFolder(string folder)
        {
            try
            {
                Trace.WriteLine("Rolling back (deleting) folder '" + folder + "'");
                // A non-recursive delete fails on any folder that still has content, so a folder
                // holding files the step did not create is kept.
                System.IO.Directory.Delete(folder, false);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so that one failure does not stop the rest of
                // the rollback.
                Trace.WriteLine("An exception occurred while deleting a folder: " + ex.ToString());
            }
        }

        /// <summary>
        /// Safe delete of a file.
        /// </summary>
        /// <param name="file">The file.</param>
        private static void SafeDeleteFile(string file)
        {
            try
            {
                Trace.WriteLine("Rolling back (deleting) file '" + file + "'");
                FileUtilities.SafeDelete(file);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so the remaining files and folders are still
                // processed.
                Trace.WriteLine("An exception occurred while deleting a template file: " + ex.ToString());
            }
        }
    }
}
