/*
 * Removes every subdirectory of a directory but keeps the directory itself and the files directly
 * inside it. A missing path is logged and skipped. The class defines no RollBack, so it restores
 * nothing that it deleted.
 */
namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    public class RemoveSubDirectoriesStep : DeploymentStep
    {
        protected string path;

        public RemoveSubDirectoriesStep(string directoryPath)
        {
            if (string.IsNullOrEmpty(directoryPath))
            {
                throw new ArgumentNullException("directoryPath");
            }

            this.path = directoryPath;
        }

        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine(string.Format("RemoveSubDirectoriesStep:Execute starts for path: {0}", this.path));
            if (Directory.Exists(this.path))
            {
                // GetDirectories lists only the immediate children; each is deleted with its whole
                // tree. An exception on one child stops the loop and leaves the later children in
                // place.
                foreach (string dir in Directory.GetDirectories(this.path))
                {
                    Trace.WriteLine(string.Format("Deleting directory: {0}", dir));

                    Directory.Delete(dir, true);
                }
            }
            else
            {
                Trace.WriteLine("RemoveSubDirectoriesStep:Execute path not found, no work to do");
            }

            Trace.WriteLine("RemoveSubDirectoriesStep:Execute ends");
        }
    }
}
