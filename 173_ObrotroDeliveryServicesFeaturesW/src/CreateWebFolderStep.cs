using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    /// <summary>
    /// Create a web folder under a virtual scope, granting write permissions to the underlying security principal that is associated with the folder.
    /// </summary>
    public class CreateWebFolderStep : DeploymentStep
    {
        /// <summary>
        /// Indicates whether other processes running as the security principal assigned to the site can have write access to the folder created by this deployment step.
        /// </summary>
        protected bool AllowWrite { get; set; }

        /// <summary>
        /// Gets or sets the site id.
        /// </summary>
        protected long SiteId { get; set; }

        /// <summary>
        /// The path under the web (application) root that the new web folder should be created.
        /// </summary>
        protected string PathUnderRoot { get; set; }

        /// <summary>
        /// Gets or sets the virtual path.
        /// </summary>
        protected string VirtualPath { get; set; }

        /// <summary>
        /// Gets or sets the iis manager.
        /// </summary>
        protected IIISManager IISManager { get; set; }

        /// <summary>
        /// Gets or sets the full path of the web folder that this deployment step created.
        /// </summary>
        protected string CreatedFolder { get; set; }

        public CreateWebFolderStep(long siteId, string virtualPath, IIISManager iisManager, string pathUnderRoot, bool allowWrite)
        {
            if (pathUnderRoot == null)
            {
                throw new ArgumentOutOfRangeException("pathUnderRoot");
            }
            if (iisManager == null)
            {
                throw new ArgumentNullException("iisManager");
            }
            if (pathUnderRoot.Equals(String.Empty))
            {
                throw new ArgumentOutOfRangeException("pathUnderRoot");
            }
            
            // Leading separators are removed so the path joins beneath the app root instead of
            // being read as rooted.
            pathUnderRoot = pathUnderRoot.TrimStart(new[] { '\\', '/' });

            // Validated after pathUnderRoot; a malformed virtual path raises
            // MalformedVirtualPathException, not an argument exception.
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new MalformedVirtualPathException("virtualPath");
            }

            this.SiteId = siteId;
            this.VirtualPath = virtualPath;
            this.IISManager = iisManager;
            this.PathUnderRoot = pathUnderRoot;
            this.AllowWrite = allowWrite;
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            var app = this.IISManager.FindApplication(SiteId, VirtualPath);
            if (app == null)
            {
                throw new WebApplicationNotFoundException("Could not find web app to add folder for site " + SiteId + " and virtual path \"" + VirtualPath + "\"");
            }

            var rootFolder = app.Folder;
            Trace.WriteLine("Found web app with folder \"" + rootFolder + "\"");

            // For example, root "C:\site\" with "App_Data\TraceLogFiles" gives
            // "C:\site\App_Data\TraceLogFiles".
            var newFolderPath = rootFolder.TrimEnd(new[] { '\\', '/' }) + "\\" + this.PathUnderRoot;

            // IIS may or may not have created a folder by now, so we need to check, set a flag if we created anything, then create any new folder and grant the web credentials
            if (!Directory.Exists(newFolderPath))
            {
                Trace.WriteLine("Creating folder \"" + newFolderPath + "\"");
                Directory.CreateDirectory(newFolderPath);
                // Set only when this step created the folder, so RollBack never deletes a folder
                // that already existed.
                CreatedFolder = newFolderPath;
                Trace.WriteLine("Created folder \"" + newFolderPath + "\"");
            }
            else
            {
                Trace.WriteLine("Folder \"" + newFolderPath + "\" already exists!");
            }

            if (this.AllowWrite)
            {
                // If allow write is set, we don't just want to make sure the folder exists, we want to grant write permissions to the site account
                var appPool = this.IISManager.FindAppPool(app.AppPool);

                Trace.WriteLine("AppPool " + app.AppPool + " account is " + appPool.Account.Value);
                var existingDirectorySecurity = Directory.GetAccessControl(newFolderPath);
                Trace.WriteLine("Current security descriptor for file \"" + newFolderPath + "\" is (" + existingDirectorySecurity.GetSecurityDescriptorSddlForm(AccessControlSections.All) + ")");

                // These are write, append and delete rights only, with no inheritance flags, so
                // they apply to the folder itself and not to anything created inside it.
                var accessRule = new FileSystemAccessRule(appPool.Account,
                                                          FileSystemRights.WriteData 
                                                          | FileSystemRights.AppendData 
                                                          | FileSystemRights.WriteExtendedAttributes 
                                                          | FileSystemRights.DeleteSubdirectoriesAndFiles 
                                                          | FileSystemRights.WriteAttributes, 
                                                          AccessControlType.Allow);
                // we only care about extending write access
                existingDirectorySecurity.AddAccessRule(accessRule);
                Trace.WriteLine("Setting security descriptor on file \"" + newFolderPath + "\" to (" + existingDirectorySecurity.GetSecurityDescriptorSddlForm(AccessControlSections.All) + ")");
                Directory.SetAccessControl(newFolderPath, existingDirectorySecurity);
                Trace.WriteLine("Security descriptor has been set");
            }
        }

        /// <summary>
        /// If this deployment step created the web folder, then this method will attempt to delete it.  This method will do nothing and no error will result
        /// if this deployment step did not create the web folder.
        /// </summary>
        public override void RollBack()
        {
            try
            {
                if (!String.IsNullOrEmpty(CreatedFolder) && Directory.Exists(CreatedFolder))
                {
                    Trace.WriteLine("CreateWebFolderStep:Rollback deleting folder \"" + CreatedFolder + "\"");
                    // Recursive, so anything written into the folder after it was created is also
                    // removed.
                    Directory.Delete(CreatedFolder, true);
                }
            }
            catch (Exception e)
            {
                // Rollback failures are swallowed so they do not hide the original deployment
                // error.
                Trace.WriteLine("CreateWebFolderStep:Rollback caught exception which is being ignored:" + e);
            }
        }
    }
}
