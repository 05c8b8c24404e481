/*
 * Installs and removes the single HTML5 client feature instance in the delivery-services
 * framework. Add returns early when any instance of the HTML5 client feature class already exists.
 * Otherwise it makes sure the feature class is registered and then passes the class id and folder
 * to the base Add. Remove finds the first existing instance and removes it by id through the base
 * Remove, and does nothing when there is none. Failures in Add are traced with the folder name and
 * rethrown.
 */
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Deployment;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.StoreFront.WebReceiver.Html5Receiver
{
    public class Html5ReceiverInstaller : InstallBasicBase
    {
        /// <summary>
        /// HTML5 Receiver Client name.
        /// </summary>
        private const string HTML5ClientName = "HTML5Client";

        /// <summary>
        /// The other two base constructor arguments are passed as null, so this installer works
        /// only through the framework management.
        /// </summary>
        public Html5ReceiverInstaller(IFrameworkManagement management) : base(management, null, null) { }

        public void Add(string folder)
        {
            Trace.WriteLine(string.Format("Html5ReceiverInstaller::AddHtml5Receiver: Using folder name {0}", folder));

            try
            {
                // Nothing to do if the HTML5 client is already configured
                if (FrameworkManagement.FrameworkController.GetInstancesOfClass(FeatureConstants.Html5ClientFeatureType).Any())
                {
                    Trace.WriteLine("Html5ReceiverInstaller::AddHtml5Receiver: Html5 Receiver already configured");
                    return;
                }

                // If we are installing for the first time the client feature won't be installed, so install it.
                var classId = FeatureConstants.Html5ClientFeatureType;
                // Registering the class has to come before the base Add, because on a first
                // install the HTML5 client feature class does not exist yet.
                FrameworkManagement.GetOrInstallClass(FeatureConstants.Html5ClientFeatureType, HTML5ClientName);
                Add(classId, folder, Guid.Empty);

                Trace.WriteLine(string.Format("Html5ReceiverInstaller::AddHtml5Receiver: Completed addition of {0}", folder));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Html5ReceiverInstaller::AddHtml5Receiver: Failed to add the Html5 Receiver feature: Folder: {0}, {1}", folder, ex));
                // A bare throw keeps the original stack trace, so the caller sees the real failure
                // after it has been traced.
                throw;
            }
        }

        public void Remove()
        {
            // Only the first instance is looked up, so a single call removes at most one HTML5
            // client instance.
            var existingHTMLClient = FrameworkManagement.FrameworkController.GetInstancesOfClass(FeatureConstants.Html5ClientFeatureType).FirstOrDefault();
            // When nothing is installed the method returns without tracing and without error, so
            // calling Remove twice is harmless.
            if (existingHTMLClient == null)
            {
                return;
            }

            Trace.WriteLine(string.Format("Html5ReceiverInstaller::Remove: Removing id {0}", FeatureConstants.Html5ClientFeatureType));

            Remove(existingHTMLClient.Id);
        }
    }
}
