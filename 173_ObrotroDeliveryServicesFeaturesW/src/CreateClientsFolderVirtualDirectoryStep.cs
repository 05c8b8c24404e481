namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;

    using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Web.IISInterfaces;

    using Microsoft.Win32;


    /// <summary>
    /// Sets the read permission for the app pool account to the clients folder. 
    /// Creates a virtual directory /clients (under the web app path) which points to 
    /// the Receiver Clients folder of the install directory
    /// </summary>
    public class CreateClientsFolderVirtualDirectoryStep : DeploymentStep
    {
        /// <summary>
        /// Gets or sets the IIS manager.
        /// </summary>
        /// <value>The IIS manager.</value>
        protected IIISManager IISManager { get; set; }
        
        /// <summary>
        /// Gets or sets the ID of site in which parent web app is located.
        /// </summary>
        protected long SiteId { get; set; }
        
        /// <summary>
        /// Gets or sets the parent web application virtual path.
        /// </summary>
        /// <value>The virtual path.</value>
        protected string VirtualPath { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>The path.</value>
        protected string ClientsFolderOnDisk { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateClientsFolderVirtualDirectoryStep"/> class.
        /// </summary>
        /// <param name="siteId">The site ID.</param>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="iisManager">The IIS manager.</param>
        public CreateClientsFolderVirtualDirectoryStep(long siteId, string virtualPath, IIISManager iisManager)
        {
            if (iisManager == null)
            {
                throw new ArgumentNullException("iisManager");
            }

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new MalformedVirtualPathException("virtualPath");
            }

            SiteId = siteId;
            VirtualPath = virtualPath;
            IISManager = iisManager;
            // The folder is read from the registry once, here, and can be null if the key or the
            // value is absent.
            ClientsFolderOnDisk = GetClientFolder();
        }

        /// <summary>
        /// Executes the Step
        /// Adds app pool read permission to clients folder
        /// </summary>
        /// <param name="propertyBag">The property bag.</param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            try
            {
                Trace.WriteLine("CreateClientsFolderVirtualDirectoryStep::Execute starts");
                // Permission is granted before the virtual directory exists, so the directory is
                // never served while the pool account still lacks read access.
                AddAppPoolReadPermissionToClientsFolder();

                CreateClientsVirtualDirectory();

                Trace.WriteLine("CreateClientsFolderVirtualDirectoryStep::Execute ends");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in CreateClientsFolderVirtualDirectoryStep::Execute: " + ex);
                // The exception is logged and rethrown so the failure still reaches the deployment
                // runner.
                throw;
            }
        }

        /// <summary>
        /// Cleans up changes made by this step
        /// </summary>
        public override void RollBack()
        {
            Trace.WriteLine("Rolling back (destroying) client virtual directory /clients in site " + SiteId);
            IWebApplication app = IISManager.FindApplication(SiteId, VirtualPath);
            // If the application is already gone there is nothing to remove, so rollback is a
            // no-op instead of an error.
            if (app != null)
            {
                IISManager.DestroyVirtualDirectory(app, "/clients");
            }
        }

        private void AddAppPoolReadPermissionToClientsFolder()
        {
            Trace.WriteLine("AddAppPoolReadPermissionToClientsFolder Starts");
            // Unlike rollback, this assumes the application and its pool exist; a missing one
            // fails here with a null reference.
            IWebApplication app = IISManager.FindApplication(SiteId, VirtualPath);
            string appPool = app.AppPool;
            IAppPool pool = IISManager.FindAppPool(appPool);
            string physicalPath = ClientsFolderOnDisk;
            SetReadPermissionOnFolder(physicalPath, pool.Account);
            Trace.WriteLine("AddAppPoolReadPermissionToClientsFolder Ends");
        }

        // Creates the "/clients" virtual directory under the parent web app, pointing to the clients folder on disk
        private void CreateClientsVirtualDirectory()
        {
            Trace.WriteLine("CreateClientsVirtualDirectory Starts");
            IWebApplication app = IISManager.FindApplication(SiteId, VirtualPath);
            string physicalPath = ClientsFolderOnDisk;
            IISManager.CreateVirtualDirectory(app, "/clients", physicalPath);
            Trace.WriteLine("CreateClientsVirtualDirectory Ends");
        }
        
        /// <summary>
        /// Returns null when the registry key or the InstallDir string value is missing; callers
        /// then pass null on as the physical path.
        /// </summary>
        private static string GetClientFolder()
        {
            string keyName = @"Software\Obrotro\DeliveryServices";
            
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
            {
                if (key == null)
                {
                    return null;
                }

                string valueName = @"InstallDir";
                object value = key.GetValue(valueName);

                string filePath = value as string;
                if (filePath == null)
                {
                    return null;
                }

                // Remove any trailing directory separators from the directory so that we can apply a common path separator.
                filePath = filePath.Trim('\\').Trim('/');
                // For example, "C:\Program Files\App\" becomes "C:\Program Files\App\Receiver
                // Clients". The trim also strips leading separators, so a UNC path loses its
                // leading "\\".
                return string.Format(@"{0}\Receiver Clients", filePath);
            }
        }        
        
        private static void SetReadPermissionOnFolder(string physicalPath, NTAccount account)
        {
            // InheritOnly puts the rule only on children, not on the folder itself.
            // ContainerInherit and ObjectInherit make it reach both subfolders and files. ReadData
            // alone is granted, not full Read.
            FileSystemAccessRule fileRule = new FileSystemAccessRule(
                      account,
                      FileSystemRights.ReadData,
                      InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                      PropagationFlags.InheritOnly,
                      AccessControlType.Allow);

            System.Security.AccessControl.DirectorySecurity directorySecurity = System.IO.Directory.GetAccessControl(physicalPath);
            // AddAccessRule merges with the existing rules, so entries already on the folder are
            // kept.
            directorySecurity.AddAccessRule(fileRule);
            System.IO.Directory.SetAccessControl(physicalPath, directorySecurity);
        }
    }
}
