namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
    using Diagnostics = System.Diagnostics;
    using Management = System.Management;

    /// <summary>
    /// Deployment step to change the owner of a folder to an identity.
    /// </summary>
    public class SetFolderOwnerStep : DeploymentStep
    {
        protected NTAccount Account { get; set; }

        protected DirectoryInfo Directory { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetFolderOwnerStep" /> class.
        /// </summary>
        /// <param name="account">Identity to which the directory's ownership will be transferred</param>
        /// <param name="directory">Directory whose ownership will be transfered</param>
        /// <exception cref="System.ArgumentNullException">account</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">directory</exception>
        public SetFolderOwnerStep(NTAccount account, string directory)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            if (string.IsNullOrEmpty(directory))
            {
                throw new ArgumentOutOfRangeException("directory");
            }

            this.Account = account;
            this.Directory = new DirectoryInfo(directory);
        }

        /// <summary>
        /// Executes the ownership change.
        /// </summary>
        /// <param name="notUsed">
        /// The property bag (not used).
        /// </param>
        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            Diagnostics.Trace.WriteLine(string.Format("[SetFolderOwnerStep] Setting: {0} as owner of folder: {1}", this.Account, this.Directory.FullName));

            // Refresh discards cached state, so the existence check reflects the disk at execute
            // time and not at construction time.
            this.Directory.Refresh();
            if (!this.Directory.Exists)
            {
                Diagnostics.Trace.WriteLine(string.Format("Folder not found to set the owner of: {0}", this.Directory.FullName));
                throw new DirectoryNotFoundException(this.Directory.FullName);
            }

            // Verify runs before the privilege is enabled, so an account that cannot be resolved
            // fails before any security change is attempted.
            this.Account.Verify();

            // The privilege is held only for the duration of SetOwner and is released when the
            // using block is disposed.
            using (new ProcessPrivilegeEnabler("SeRestorePrivilege")) // This is the only privilege required to use the Win32_SecurityDescriptor class
            {
                SetOwner(this.Directory, this.Account);
            }

            Diagnostics.Trace.WriteLine("[SetFolderOwnerStep] Execute ends");
        }

        /// <summary>
        /// Unspported.  Does nothing.
        /// </summary>
        public override void RollBack()
        {
            /* Unsupported - most folders will have a different owner than what we change to */
        }

        /// <summary>
        /// Sets the owner.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <param name="account">The account.</param>
        private static void SetOwner(DirectoryInfo directory, NTAccount account)
        {
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }

            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            bool previousEnablePrivilegesState = false; // Explicit declaration for readability and documentation
            Management.ManagementObject file = null;
            try
            {
                // For purposes of securitization, we need to use the SID rather than the name.
                SecurityIdentifier sid = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
                // GetBinaryForm fills exactly BinaryLength bytes starting at offset 0, and WMI
                // receives the SID in that binary form.
                var sidBytes = new byte[sid.BinaryLength];
                sid.GetBinaryForm(sidBytes, 0);

                // Setup the win32 trustee object with the information about the account.
                Management.ManagementClass winTrustee = new Management.ManagementClass(new Management.ManagementPath("Win32_Trustee"), null);
                winTrustee["Name"] = account.Value;
                winTrustee["SID"] = sidBytes;

                // Prepare the new security descriptor with the new owner trustee
                Management.ManagementClass winSecurityDescriptor = new Management.ManagementClass(new Management.ManagementPath("Win32_SecurityDescriptor"), null);
                winSecurityDescriptor["Owner"] = winTrustee;
                // Only SelfRelative is set, so the descriptor carries an owner and no DACL or SACL
                // flags.
                winSecurityDescriptor["ControlFlags"] = (int)ControlFlags.SelfRelative; // Reset flags otherwise will not be able to apply the new security descriptor

                // Create the management path object used for WMI
                Management.ManagementPath managementPath = new Management.ManagementPath();
                managementPath.Server = "."; // Local machine server
                managementPath.NamespacePath = @"root\cimv2"; // Full WMI namespace for files
                // The path is placed inside single quotes in the WMI object path, so a directory
                // name containing a quote would change how the key parses.
                managementPath.RelativePath = string.Format("Win32_LogicalFileSecuritySetting.Path='{0}'", directory.FullName);

                // Apply the security descriptor to the target path
                file = new Management.ManagementObject(managementPath);
                // The scope's previous setting is saved so the finally block can restore it after
                // the call.
                previousEnablePrivilegesState = file.Scope.Options.EnablePrivileges;
                file.Scope.Options.EnablePrivileges = true;
                Management.ManagementBaseObject inParameters = file.GetMethodParameters("SetSecurityDescriptor");
                inParameters["Descriptor"] = winSecurityDescriptor;
                Management.ManagementBaseObject returnValue = file.InvokeMethod("SetSecurityDescriptor", inParameters, null);
                if (returnValue == null)
                {
                    throw new NullReferenceException("SetSecurityDescriptor return value null");
                }

                // Non-zero WMI return codes are mapped to exceptions below, and the message
                // carries both the path and the code.
                uint returnValueData = Convert.ToUInt32(returnValue.Properties["ReturnValue"].Value);
                string message = string.Format("SetSecurityDescriptor: {0} ({1})", directory.FullName, returnValueData);
                switch (returnValueData)
                {
                    case 0: // Success
                        break;

                    case 2: // FILE_NOT_FOUND (from winerror.h)
                    case 5: // ACCESS_DENIED (from winerror.h) 
                        throw new UnauthorizedAccessException(message);

                    case 9: // SeSecurityPrivilege not enabled on the process
                        throw new PrivilegeNotHeldException(string.Format("SeSecurityPrivilege missing. {0}", message));

                    case 21: // The parameter specified is incorrect
                        throw new ArgumentOutOfRangeException(message);

                    // Any other code is raised as a plain Exception that still includes the
                    // numeric value.
                    default:
                        throw new Exception(message);
                }
            }
            finally
            {
                // file stays null if construction failed, and in that case there is no scope to
                // restore.
                if (null != file)
                {
                    file.Scope.Options.EnablePrivileges = previousEnablePrivilegesState;
                }
            }
        }
    }
}
