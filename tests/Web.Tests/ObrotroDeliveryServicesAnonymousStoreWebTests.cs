using Obrotro.DeliveryServices.AnonymousStore.Web;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.ObneZo.Anonymous;
using Xunit;

namespace Web.Tests.AnonymousStoreWeb
{
    public class ObrotroDeliveryServicesAnonymousStoreWebTests
    {
        // The anonymous store's token validation (route AnonymousToken/TokenValidation) answers every
        // caller with the serialized anonymous principal, which the store side reads back as anonymous.
        [Fact]
        public void TokenValidation_AnswersTheAnonymousPrincipal()
        {
            var result = Assert.IsType<PreSerializedXmlActionResult>(new AnonymousTokenController().TokenValidation());

            Assert.Equal("application/vnd.obrotro.claimsidentity+xml", result.ContentType);
            Assert.True(new ClaimsPrincipalFactoryBase().CreatePrincipal(result.Content).IsAnonymous());
        }
    }
}
