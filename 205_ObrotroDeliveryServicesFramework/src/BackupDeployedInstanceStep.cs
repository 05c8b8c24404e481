/*
 * Backs up a feature instance's deployed files into a backup folder keyed by a version, replacing
 * any earlier backup at that path. The constructor resolves both folders once. CheckPrerequisites
 * requires the source folder to exist. Execute then deletes and recreates the target and copies
 * the whole tree into it. RollBack deletes the backup folder again.
 */
namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

    public class BackupDeployedInstanceStep : DeploymentStep
    {
        private readonly DirectoryInfo dirSource;
        private readonly DirectoryInfo dirTarget;

        public BackupDeployedInstanceStep(IFeatureInstance featureInstance, Version backupVersion)
        {
            if (featureInstance == null)
            {
                throw new ArgumentNullException("featureInstance");
            }

            // The source is the deploy folder of the topmost ancestor instance, found by following
            // ParentInstance links, so a child instance backs up its root's folder.
            this.dirSource = new DirectoryInfo(GetInstanceDeployFolder(featureInstance));
            this.dirTarget = new DirectoryInfo(featureInstance.GetInstanceBackupPath(backupVersion.ToString()));
        }

        public override void CheckPrerequisites()
        {
            if (!this.dirSource.Exists)
            {
                throw new DirectoryNotFoundException(dirSource.FullName);
            }
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("RecursivelyCopyDirectoryStep:Install starts");
            try
            {
                // Always overwrite target folder
                if (this.dirTarget.Exists)
                {
                    // A recursive delete before Create makes the backup hold only files from this
                    // run, with no leftovers from an earlier backup of the same version.
                    this.dirTarget.Delete(true);
                }

                this.dirTarget.Create();
                BackupInstanceFiles(this.dirSource, this.dirTarget);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("An exception occurred while recursively copying a directory: " + ex.ToString());
                // A bare throw rethrows the logged exception with its original stack trace.
                throw;
            }

            Trace.WriteLine("RecursivelyCopyDirectoryStep:Install ends");
        }

        public override void RollBack()
        {
            Trace.WriteLine("RecursivelyCopyDirectoryStep:RollBack starts");
            // Delete(true) removes the backup folder with all its contents, including anything a
            // partial copy left behind.
            this.dirTarget.Delete(true);
            Trace.WriteLine("RecursivelyCopyDirectoryStep:RollBack ends");
        }

        /// <summary>
        /// Recursively copy the files from the source to the target directory.
        /// </summary>
        /// <param name="source">Source folder.</param>
        /// <param name="target">Destination folder.</param>
        private static void BackupInstanceFiles(DirectoryInfo source, DirectoryInfo target)
        {
            // Subfolders are copied before the files of the current folder; CreateSubdirectory
            // gives the matching folder under the target for each level of recursion.
            foreach (var dir in source.GetDirectories())
            {
                BackupInstanceFiles(dir, target.CreateSubdirectory(dir.Name));
            }

            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
            }
        }

        private static string GetInstanceDeployFolder(IFeatureInstance featureInstance)
        {
            // Guid.Empty marks a root instance, which ends the recursion and reads the
            // "DeployFolder" entry of its Data; every other level looks up its parent through the
            // FrameworkController.
            if (featureInstance.ParentInstance == Guid.Empty)
            {
                return featureInstance.Data["DeployFolder"];
            }

            return GetInstanceDeployFolder(featureInstance.FrameworkController.GetInstance(featureInstance.ParentInstance));
        }
    }
}
