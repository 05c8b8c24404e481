/*
 * Copies a versioned backup of a feature instance back over that instance's deploy folder. The
 * constructor takes the backup folder for the version as the source and the root ancestor's deploy
 * folder as the target. CheckPrerequisites requires the backup to exist, and Execute copies the
 * tree with overwriting. The target is not emptied first, so deploy files that are absent from the
 * backup remain. RollBack only writes trace lines.
 */
namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

    public class RestoreDeployedInstanceBackupStep : DeploymentStep
    {
        private readonly DirectoryInfo dirSource;
        private readonly DirectoryInfo dirTarget;

        public RestoreDeployedInstanceBackupStep(IFeatureInstance featureInstance, Version restoreVersion)
        {
            if (featureInstance == null)
            {
                throw new ArgumentNullException("featureInstance");
            }

            // This trace runs before the null check on restoreVersion, so a null version appears
            // as empty text in the log just before the exception.
            Trace.WriteLine(string.Format("RestoreDeployedInstanceBackupStep: Instance '{0}', version id '{1}'", featureInstance.Id, restoreVersion));

            if (null == restoreVersion)
            {
                throw new ArgumentNullException("restoreVersion");
            }

            // The version's ToString() selects the backup folder, matching the key the backup step
            // uses for the same version.
            this.dirSource = new DirectoryInfo(featureInstance.GetInstanceBackupPath(restoreVersion.ToString()));
            // The target is the deploy folder of the topmost ancestor, reached through
            // ParentInstance links, not a folder of this instance itself.
            this.dirTarget = new DirectoryInfo(GetInstanceDeployFolder(featureInstance));
            Trace.WriteLine(string.Format("RestoreDeployedInstanceBackupStep: Source '{0}'", this.dirSource));
            Trace.WriteLine(string.Format("RestoreDeployedInstanceBackupStep: Target '{0}'", this.dirTarget));
        }

        public override void CheckPrerequisites()
        {
            if (!this.dirSource.Exists)
            {
                throw new DirectoryNotFoundException(this.dirSource.FullName);
            }
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("RestoreDeployedInstanceBackupStep:Install starts");

            try
            {
                // Copy the files from the source to the target directory and all of its subdirectories.
                Trace.WriteLine(string.Format("RestoreDeployedInstanceBackupStep: Copy files from '{0}' to '{1}'.", this.dirSource.FullName, this.dirTarget.FullName));

                // The target folder is neither cleared nor created here; files with the same name
                // are overwritten and all other files are left as they are.
                CopyFiles(this.dirSource, this.dirTarget);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("An exception occurred while recursively copying a directory: " + ex.ToString());
                throw;
            }

            Trace.WriteLine("RestoreDeployedInstanceBackupStep:Install ends");
        }

        public override void RollBack()
        {
            Trace.WriteLine("RestoreDeployedInstanceBackupStep:RollBack starts");
            // Nothing is undone, because no copy of the overwritten deploy files is kept to put
            // back.
            Trace.WriteLine("RestoreDeployedInstanceBackupStep:RollBack ends");
        }

        /// <summary>
        /// Recursively copy the files from the source to the target directory.
        /// </summary>
        /// <param name="source">Source folder.</param>
        /// <param name="target">Destination folder.</param>
        private static void CopyFiles(DirectoryInfo source, DirectoryInfo target)
        {
            foreach (var dir in source.GetDirectories())
            {
                // Subfolders are handled first; CreateSubdirectory gives the matching target
                // folder at each level of recursion.
                CopyFiles(dir, target.CreateSubdirectory(dir.Name));
            }

            foreach (var file in source.GetFiles())
            {
                // Passing true to CopyTo overwrites existing files, which is what lets the backup
                // replace the current deployed versions.
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
            }
        }

        private static string GetInstanceDeployFolder(IFeatureInstance featureInstance)
        {
            if (featureInstance.ParentInstance == Guid.Empty)
            {
                // A root instance, marked by Guid.Empty, ends the recursion and supplies its
                // "DeployFolder" entry; other instances defer to their parent through the
                // FrameworkController.
                return featureInstance.Data["DeployFolder"];
            }

            return GetInstanceDeployFolder(featureInstance.FrameworkController.GetInstance(featureInstance.ParentInstance));
        }
    }
}
