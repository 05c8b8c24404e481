namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Security.AccessControl;

    /// <summary>
    /// Creates a directory (and any missing parents), with the given security or the inherited one
    /// when it is null. Rollback deletes the directory only if this step created it and it is empty.
    /// </summary>
    public class CreateDirectoryStep : DeploymentStep
    {
        private readonly string path;
        private readonly DirectorySecurity security;
        private bool created;

        public CreateDirectoryStep(string directoryPath)
            : this(directoryPath, null)
        {
        }

        public CreateDirectoryStep(string directoryPath, DirectorySecurity directorySecurity)
        {
            if (string.IsNullOrEmpty(directoryPath))
            {
                throw new ArgumentNullException("directoryPath");
            }

            this.path = directoryPath;
            this.security = directorySecurity;
        }

        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine(string.Format("CreateDirectoryStep:Execute starts for path: {0}", this.path));
            if (!Directory.Exists(this.path))
            {
                if (this.security == null)
                {
                    Directory.CreateDirectory(this.path);
                }
                else
                {
                    Directory.CreateDirectory(this.path, this.security);
                }

                this.created = true;
            }

            Trace.WriteLine("CreateDirectoryStep:Execute ends");
        }

        public override void RollBack()
        {
            if (this.created && Directory.Exists(this.path) && Directory.GetFileSystemEntries(this.path).Length == 0)
            {
                Trace.WriteLine(string.Format("CreateDirectoryStep:RollBack deleting {0}", this.path));
                Directory.Delete(this.path, false);
            }
        }
    }
}
