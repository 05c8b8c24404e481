/*
 * Deletes one directory if it exists and treats a missing path as nothing to do. The class
 * overrides neither CheckPrerequisites nor RollBack, so it restores nothing that it deleted.
 */
namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    public class RemoveDirectoryStep : DeploymentStep
    {
        private readonly string path;
        private readonly bool deleteSubDirectories;

        public RemoveDirectoryStep(string directoryPath, bool includeSubDirectories = true)
        {
            if (string.IsNullOrEmpty(directoryPath))
            {
                throw new ArgumentNullException("directoryPath");
            }

            this.path = directoryPath;
            // This defaults to true, which removes the whole tree.
            this.deleteSubDirectories = includeSubDirectories;
        }

        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine(string.Format("RemoveDirectoryStep:Execute starts for path: {0}, {1} sub-directories", this.path, this.deleteSubDirectories ? "including" : "excluding"));
            if (Directory.Exists(this.path))
            {
                Trace.WriteLine(string.Format("\\tDeleting directory: {0}", this.path));

                // When deleteSubDirectories is false, Directory.Delete throws an IOException if
                // the folder still holds any files or subfolders.
                Directory.Delete(this.path, this.deleteSubDirectories);
            }
            else
            {
                Trace.WriteLine("RemoveDirectoryStep:Execute path not found, no work to do");
            }

            Trace.WriteLine("RemoveDirectoryStep:Execute ends");
        }
    }
}
