/*
 * Changes the URL on which the monitor Windows service listens, keeping the HTTP URL reservation,
 * the hosted service endpoint and the framework feature data in step. ConfigureServiceUrl reads
 * the old URL from the feature instance data and stops the service. It moves the URL reservation
 * for the service's virtual account from the old prefix to the new one and sets the service to
 * start automatically. It then saves the new URL to the MonitorService and the framework instance,
 * and starts the service again. GetUrlPrefix converts each URL into the wildcard-host form used
 * for the reservations.
 */
namespace Obrotro.StoreFront.WindowsServices.ServiceMonitor
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using Obrotro.DeliveryServices.Framework.Http;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.WindowsServices.ServiceMonitor;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class ServiceMonitorManagement
    {
        /// <summary>
        /// Same value as ServiceMonitorInstaller's ServiceName. It names both the service that is
        /// stopped and started and the NT SERVICE account that is granted the URL.
        /// </summary>
        public const string WindowsServiceName = "ObrotroServiceMonitor";
        private readonly IFrameworkManagement frameworkManagement;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceMonitorManagement"/> class.
        /// </summary>
        /// <param name="frameworkManagement">The framework management.</param>
        public ServiceMonitorManagement(IFrameworkManagement frameworkManagement)
        {
            this.frameworkManagement = frameworkManagement;
        }

        /// <summary>
        /// Configures the service URL.
        /// </summary>
        /// <param name="serviceMonitor">The service monitor.</param>
        /// <param name="serviceUrl">The service URL.</param>
        /// <exception cref="System.UriFormatException"></exception>
        /// <exception cref="System.ArgumentNullException">
        /// serviceMonitor
        /// or
        /// serviceUrl
        /// </exception>
        public void ConfigureServiceUrl(MonitorService serviceMonitor, Uri serviceUrl)
        {
            Trace.WriteLine(string.Format("ServiceMonitorManagement::ConfigureServiceUrl: Updating service url to: {0}",
                              serviceUrl.AbsoluteUri));
            
            if (serviceMonitor == null)
            {
                throw new ArgumentNullException("serviceMonitor");
            }

            if (serviceUrl == null)
            {
                throw new ArgumentNullException("serviceUrl");
            }
            
            try
            {
                // First() throws InvalidOperationException if no instance of the monitor feature
                // type exists; only the first instance is updated.
                var featureInstance = this.frameworkManagement.FrameworkController.GetInstancesOfClass(FeatureConstants.ServiceMonitorFeatureType).First();

                // Matches the hosted service name case-insensitively and throws if there is none.
                var hostedService = serviceMonitor.HostedServices.First(name => name.ServiceName.Equals("serviceMonitorService", StringComparison.OrdinalIgnoreCase));

                // The old URL is taken from the instance data rather than the hosted endpoint, so
                // the reservation removed is the one recorded at the last change or at install.
                string oldEndPoint = featureInstance.Data["ServiceUrl"];

                // The virtual account of the monitor service, built from WindowsServiceName.
                var serviceIdentity = string.Format("NT SERVICE\\{0}", WindowsServiceName);

                // Waits up to 30 seconds for the stop, so the reservation changes and saves happen
                // while the service is down.
                ServiceUtilities.StopService(WindowsServiceName, TimeSpan.FromSeconds(30), false);

                HttpUtils.RemoveAccessToUrlPrefix(GetUrlPrefix(oldEndPoint), serviceIdentity);

                // Both reservations are calculated by GetUrlPrefix, so a URL that differs only in
                // host still maps to the same wildcard prefix.
                HttpUtils.AddAccessToUrlPrefix(GetUrlPrefix(serviceUrl.AbsoluteUri), serviceIdentity);

                ServiceUtilities.SetServiceStartMode(WindowsServiceName, "Automatic");

                //  Save the configuration

                hostedService.Endpoint.Uri = serviceUrl;

                // From here the new URL is stored in three places: the hosted endpoint, the
                // instance Data entry and the instance parameter.
                serviceMonitor.Save();
                
                // Updating Data makes this URL the next call's oldEndPoint, so the next change
                // removes the matching reservation.
                featureInstance.Data["ServiceUrl"] = serviceUrl.AbsoluteUri;

                featureInstance.SetParameterValue("ServiceUrl", serviceUrl.AbsoluteUri);

                featureInstance.FrameworkController.Save();
                
                // Restarted under the same 30-second wait as the stop.
                ServiceUtilities.StartService(WindowsServiceName, TimeSpan.FromSeconds(30), false);

                Trace.WriteLine(string.Format("ServiceMonitorManagement::ConfigureServiceUrl: Updated the service url to: {0}",
                                  serviceUrl.AbsoluteUri));
            }
            catch (Exception ex)
            {
               Trace.WriteLine(string.Format("ServiceMonitorManagement::ConfigureServiceUrl: Error Updating site service url to: {0}. {1}",
                              serviceUrl.AbsoluteUri,
                              ex));
                
                // Rethrown unchanged. If the failure came after the stop, the service is not
                // restarted here.
                throw;
            }
        }

        private static string GetUrlPrefix(string serviceUrl)
        {
            var uri = new Uri(serviceUrl);

            return string.Format("{0}{1}+:{2}{3}", uri.Scheme, Uri.SchemeDelimiter, uri.Port, uri.AbsolutePath);
        }
    }
}
