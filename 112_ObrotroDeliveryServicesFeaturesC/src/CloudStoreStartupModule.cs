/*
 * Registers this module's Windsor components: a named endpoint filter and a named factory for the
 * CAS service client. When Windsor resolves ICasServiceClient, CreateCasServiceClient reads the
 * current ICloudCustomer from service location. If that configuration has a CAS base URL, it
 * builds a real client from the customer's service name and private key. Otherwise it returns a
 * private stub whose members throw NotImplementedException.
 */
using Castle.MicroKernel.Registration;
using Component = Castle.MicroKernel.Registration.Component;
using Castle.Windsor;
using Obrotro.DeliveryServices.Features.CloudStore.Service.Properties;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Features.CloudStore.Service.Helpers;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas;

namespace Obrotro.DeliveryServices.Features.CloudStore.Service
{
    ///<summary> Module entry point for the Cloud Store Service.</summary>
    [Localizable(false)]
    public class CloudStoreStartupModule : IStartupModule
    {
        /// <summary>
        /// Registration names, so that other code can tell these components apart from other
        /// IEndpointFilter or ICasServiceClient registrations.
        /// </summary>
        private const string CloudStoreEndpointFilter = "cloudStoreEndpointFilter";
        private const string CasServiceClientName = "casServiceClient";

        /// <inheritdoc />
        public void Initialize()
        {
        }

        /// <inheritdoc />
        public void RegisterComponents()
        {
            // Registers into the container owned by the global Windsor service locator, not into a
            // container that this module creates.
            var container = GetWindsorContainer();

            // Component set-up in this module:
            //  - EndpointFilter to configure endpoints based on cloud customer.
            //  - ICasServiceClient client configuration, initialized from the endpoint in the
            //    customer's StoreFrontConfiguration instance; an 'absent' stub is used if no
            //    back-end url is present.

            container.Register(Component.For<IEndpointFilter>()
                .Named(CloudStoreEndpointFilter)
                .ImplementedBy<CloudStoreEndpointFilter>());

            // A factory method instead of ImplementedBy, because the concrete client depends on
            // the cloud customer configuration found when the component is resolved.
            container.Register(Component.For<ICasServiceClient>()
                .Named(CasServiceClientName)
                .UsingFactoryMethod(CreateCasServiceClient));
        }

        /// <inheritdoc />
        public void PreRegisterComponents()
        {
        }

        /// <inheritdoc />
        public void PostRegisterComponents()
        {
        }

        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }

        /// <summary>
        /// Decides which ICasServiceClient Windsor hands out. CasTicketController resolves it only
        /// after checking the same base URL, so it gets the real client.
        /// </summary>
        private static ICasServiceClient CreateCasServiceClient()
        {
            ICloudCustomer storeFrontConfiguration = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>(); 
            // A null configuration and an empty URL both go to the stub branch, because of the
            // null-conditional.
            if (!string.IsNullOrEmpty(storeFrontConfiguration?.CasServiceBaseUrl))
            {
                // Only the URL's presence is tested here. The URL itself is not given to the
                // client; callers pass it on each call, as the controller does with
                // CasServiceBaseUrl.
                return CasServiceClient.CreateDefaultInstance(storeFrontConfiguration.ServiceName,
                    storeFrontConfiguration.PrivateKey);
            }
            else
            {
                return new AbsentCasServiceStub();
            }
        }

        /// <summary>
        /// Lets resolution succeed for customers without a CAS back end. Any call on it throws
        /// NotImplementedException.
        /// </summary>
        private class AbsentCasServiceStub : ICasServiceClient
        {
            public Task<CcCasEnablementResult> GetEnablementConfigurationDataAsync(string requestUrl, CcCasTicketParams ticketParams)
            {
                throw new NotImplementedException();
            }

            public Task<CcCasRegistrationNotificationResult> SendRegistrationNotificationAsync(string url, CcCasRegistrationNotification registrationNotification)
            {
                throw new NotImplementedException();
            }

            public Task<CcCasEventResult> SendCasEventWithPayloadAsync(string eventHubUrl, string eventHubToken, CcCasEventParams casEvent)
            {
                throw new NotImplementedException();
            }
        }
    }
}
