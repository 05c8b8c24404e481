namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Web.Deployment;

    /// <summary>
    /// Deletes the specified web folder while rolling back the deployment.
    /// </summary>
    public class RemoveWebFolderStep : DeploymentStep
    {
        /// <summary>
        /// Gets or sets the folder.
        /// </summary>
        /// <value>The folder.</value>
        protected string Folder { get; set; }

        /// <summary>
        /// Gets or sets the deployer.
        /// </summary>
        /// <value>The deployer.</value>
        protected WebApplicationDeployer Deployer { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveWebFolderStep"/> class.
        /// </summary>
        /// <param name="deployer">Feature Instance.</param>
        /// <param name="folder">Folder to be deleted.</param>
        public RemoveWebFolderStep(WebApplicationDeployer deployer, string folder)
        {
            if (deployer == null)
            {
                throw new ArgumentNullException("deployer");
            }

            if (string.IsNullOrEmpty(folder))
            {
                throw new ArgumentNullException("folder");
            }

            Deployer = deployer;
            Folder = folder;
        }

        /// <summary>
        /// Executes the specified step.
        /// </summary>
        /// <param name="propertyBag">The property bag.</param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            var instance = (IConfigurableFeatureInstance)Deployer.Instance;
            // Trimming both sides means there is exactly one separator at the join. For example,
            // "C:\site\" with "\bin" gives "C:\site\bin".
            var userFolder = instance.Path.TrimEnd('\\') + "\\" + Folder.TrimStart('\\');

            // A missing folder is logged rather than thrown, so rollback carries on past steps
            // that never ran.
            if (Directory.Exists(userFolder))
            {
                Trace.WriteLine("Folder \"" + userFolder + "\" exists. Deleting..");
                // The delete is recursive and removes every file and subfolder beneath the folder.
                Directory.Delete(userFolder, true);
                Trace.WriteLine("Folder \"" + userFolder + "\" deleted.");
            }
            else
            {
                Trace.WriteLine("Folder \"" + userFolder + "\" was going to be deleted but does not exist!");
            }
        }
    }
}
