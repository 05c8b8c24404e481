namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;

    /// <summary>
    /// Grants an account rights on a folder, inherited by its files and subfolders. Rollback takes
    /// away only the rule this step added.
    /// </summary>
    public class GrantFolderPermissionStep : DeploymentStep
    {
        protected NTAccount Account { get; set; }

        protected string Folder { get; set; }

        protected FileSystemRights Rights { get; set; }

        private FileSystemAccessRule addedRule;

        public GrantFolderPermissionStep(NTAccount account, string folder, FileSystemRights rights)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            if (string.IsNullOrEmpty(folder))
            {
                throw new ArgumentOutOfRangeException("folder");
            }

            Account = account;
            Folder = folder;
            Rights = rights;
        }

        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine(string.Format("[GrantFolderPermissionStep] Granting {0} {1} on {2}", Account, Rights, Folder));
            if (!Directory.Exists(Folder))
            {
                throw new DirectoryNotFoundException(Folder);
            }

            var rule = new FileSystemAccessRule(Account, Rights, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow);
            var security = Directory.GetAccessControl(Folder);
            security.AddAccessRule(rule);
            Directory.SetAccessControl(Folder, security);
            addedRule = rule;

            Trace.WriteLine("[GrantFolderPermissionStep] Execute ends");
        }

        public override void RollBack()
        {
            if (addedRule != null && Directory.Exists(Folder))
            {
                Trace.WriteLine(string.Format("[GrantFolderPermissionStep] Rollback: removing {0} from {1}", Account, Folder));
                var security = Directory.GetAccessControl(Folder);
                security.RemoveAccessRule(addedRule);
                Directory.SetAccessControl(Folder, security);
                addedRule = null;
            }
        }
    }
}
