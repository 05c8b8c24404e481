/*
 * Supplies the SmartAccess header parser. Each Create call builds a new
 * HttpHeaderAccessConditionProvider from the configuration section and certificate manager
 * captured at construction, paired with a fresh AccessConditionsSigningVerifier.
 */
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using PublicAPI.coreapi;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
   public class AccessConditionsProviderFactory : IAccessConditionsProviderFactory
   {
      private readonly PnaResourcesSection pnaConfiguration;
      private readonly ICertificateManager certificates;

      /// <summary>
      /// Both arguments are stored unchecked, so a null section or manager only surfaces when
      /// Create runs and the provider constructor throws ArgumentNullException.
      /// </summary>
      public AccessConditionsProviderFactory(PnaResourcesSection pnaResourcesSection, ICertificateManager certificateManager)
      {
         this.pnaConfiguration = pnaResourcesSection;
         this.certificates = certificateManager;
      }

      public IAccessConditionParsing Create()
      {
         return new HttpHeaderAccessConditionProvider(pnaConfiguration, certificates, new AccessConditionsSigningVerifier());
      }
   }
}
