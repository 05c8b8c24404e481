namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Registers an executable as a Windows service (created disabled) with the service control
    /// manager, running as the given account; rollback removes it again. Windows only: elsewhere
    /// the prerequisite check fails with PlatformNotSupportedException.
    /// </summary>
    public class InstallServiceStep : DeploymentStep
    {
        protected string BinaryPath { get; set; }
        protected string ServiceName { get; set; }
        protected string DisplayName { get; set; }
        protected string Description { get; set; }
        protected string Account { get; set; }
        protected string Password { get; set; }
        private bool installed;

        public InstallServiceStep(string binaryPath, string serviceName, string displayName, string description, string account)
            : this(binaryPath, serviceName, displayName, description, account, null)
        {
        }

        /// <param name="password">The account's password; null for a built-in account.</param>
        public InstallServiceStep(string binaryPath, string serviceName, string displayName, string description, string account, string password)
        {
            if (string.IsNullOrEmpty(binaryPath))
            {
                throw new ArgumentNullException("binaryPath");
            }

            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            BinaryPath = binaryPath;
            ServiceName = serviceName;
            DisplayName = displayName;
            Description = description;
            Account = account;
            Password = password;
        }

        public override void CheckPrerequisites()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                throw new PlatformNotSupportedException(string.Format("InstallServiceStep: the service {0} cannot be installed: there is no Windows service control manager on this system.", ServiceName));
            }
        }

        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine(string.Format("InstallServiceStep:Execute starts for {0} ({1})", ServiceName, BinaryPath));
            // Quoted, so that a path with spaces names the executable and nothing else.
            if (!Native.Install("\"" + BinaryPath + "\"", ServiceName, DisplayName, Description, Account, Password))
            {
                throw new InvalidOperationException(string.Format("InstallServiceStep: the service {0} could not be installed.", ServiceName));
            }

            installed = true;
            Trace.WriteLine("InstallServiceStep:Execute ends");
        }

        public override void RollBack()
        {
            if (installed)
            {
                Trace.WriteLine(string.Format("InstallServiceStep:RollBack removing {0}", ServiceName));
                ServiceUtilities.RemoveService(ServiceName);
            }
        }
    }
}
