/*
 * Get-DSFeatureClassBlockingProcesses cmdlet: finds running processes that hold files belonging to
 * installed feature classes. For one class (Type) or for every class (-All), FindFiles walks the
 * class's InstallUtilLibraries and PowerShellSdkFiles folder trees into paths under the class
 * directory. The paths are de-duplicated, Win32Api.GetLockingProcesses returns the processes
 * holding them, and each process is written as a separate pipeline object. Both lookups ask
 * ShouldProcess first and return an empty list when declined. Failures are reported as a warning,
 * the mapped detail and a non-terminating error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management.Automation;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Commands.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    /// <summary>
    /// Returns all processes locking files about to be installed.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDSFeatureClassBlockingProcesses : DSFeatureClassCmdletBase
    {
        private const string Noun = "DSFeatureClassBlockingProcesses";
        /// <summary>
        /// The two parameter sets make Type and All mutually exclusive, and each is mandatory
        /// within its own set.
        /// </summary>
        private const string SINGLE_FEATURE_PARAM_SET = "SingleFeatureClass";
        private const string ALL_FEATURES_PARAM_SET = "AllFeatureClasses";

        private Guid featureType;

        [Parameter(Position = 0, Mandatory = true, ParameterSetName = SINGLE_FEATURE_PARAM_SET)]
        public Guid Type
        {
            get
            {
                return this.featureType;
            }

            set
            {
                // Guid.Empty is refused at binding, so a bound Type is never the all-zero Guid.
                if (value == Guid.Empty)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.featureType = value;
            }
        }

        [Parameter(Position = 0, Mandatory = true, ParameterSetName = ALL_FEATURES_PARAM_SET)]
        public SwitchParameter All { get; set; }

        protected override void ProcessRecord()
        {
            // The label is either "All" or the Guid text, and it is reused in the warning if the
            // lookup fails.
            string tracerInfo = this.All ? "All" : this.Type.ToString();

            using (this.CreateCmdletTracer(tracerInfo))
            {
                try
                {
                    List<Process> blockingProcesses = this.All ?
                        this.GetAllFeatureClassesBlockingProcesses() :
                        this.GetSingleFeatureClassBlockingProcesses();

                    foreach (Process process in blockingProcesses) 
                    {
                        WriteObject(process);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    WriteWarning(Properties.Resources.UninstallFailure, tracerInfo);
                    this.GiveExtraErrorMessageDetails(ex);
                    ErrorRecord er = new System.Management.Automation.ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(er);
                }
            }
        }

        private List<Process> GetSingleFeatureClassBlockingProcesses()
        {
            var frameworkController = DSRegistry.GetRegistry().FrameworkController;
            List<Process> blockingProcesses = new List<Process>();

            if (ShouldProcess(this.Type.ToString()))
            {
                var filesToBeInstalled = new List<string>();

                // Start by checking all files on the featureClass
                FeatureClass theFeatureClass = frameworkController.GetClass(this.Type);
                // An unknown Type yields a null class, which leaves the file list empty and
                // produces an empty result rather than an error.
                if (theFeatureClass != null)
                {
                    filesToBeInstalled.AddRange(this.FindFiles(theFeatureClass));
                }

                if (filesToBeInstalled.Any())
                {
                    // When there are no files the Win32 query is skipped entirely. Distinct drops
                    // paths that appear more than once, so each file is queried only once.
                    blockingProcesses.AddRange(Win32Api.GetLockingProcesses(filesToBeInstalled.Distinct().ToArray()));
                }
            }

            return blockingProcesses;
        }

        private List<Process> GetAllFeatureClassesBlockingProcesses()
        {
            var frameworkController = DSRegistry.GetRegistry().FrameworkController;
            List<Process> blockingProcesses = new List<Process>();

            if (ShouldProcess(this.Type.ToString()))
            {
                var filesToBeInstalled = new List<string>();
                // Files of every installed class are gathered into one list, so the Win32 query
                // runs once in total rather than once per class.
                foreach (FeatureClass featureClass in frameworkController.FeatureClasses)
                {
                    filesToBeInstalled.AddRange(this.FindFiles(featureClass));
                }

                if (filesToBeInstalled.Any())
                {
                    blockingProcesses.AddRange(Win32Api.GetLockingProcesses(filesToBeInstalled.Distinct().ToArray()));
                }
            }

            return blockingProcesses;
        }

        private List<string> FindFiles(FeatureClass featureClass)
        {
            var foundFiles = new List<string>();
            // Breadth-first walk: the queue starts with the two root folders, and each dequeued
            // folder contributes its files and enqueues its subfolders until none remain.
            var directoryQueue = new Queue<FolderDTO>(new[] { featureClass.InstallUtilLibraries, featureClass.PowerShellSdkFiles });
            while (directoryQueue.Any())
            {
                FolderDTO folder = directoryQueue.Dequeue();

                // Each file name is joined to the class's DirectoryPath. For example, with
                // DirectoryPath C:\F and a file named a.dll, the path is C:\F\a.dll at whatever
                // folder depth it was found.
                foundFiles.AddRange(folder.Files.Select(fileDto => System.IO.Path.Combine(featureClass.DirectoryPath, fileDto.Name)));
                folder.Folders.ForEach(directoryQueue.Enqueue);
            }

            return foundFiles;
        }
    }
}
