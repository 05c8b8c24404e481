namespace Web.Tests.DeliveryServicesWebHelpers
{
    using System.Configuration;
    using System.IO;
    using System.Web;
    using Obrotro.DeliveryServices.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Web.Helpers;
    using Xunit;

    public class ApplicationObjectsSection : ConfigurationSection
    {
        [ConfigurationProperty("iconCache")]
        public ObjectElement IconCache { get { return (ObjectElement)this["iconCache"]; } }
    }

    public class ObrotroDeliveryServicesWebHelpersTests
    {
        private static readonly string FactoryType = typeof(ApplicationStateFactory).AssemblyQualifiedName;

        private static HttpContext NewRequest()
        {
            return new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
        }

        [Fact]
        public void FactoryReturnsTheApplicationStateObjectNamedByTheElement()
        {
            var section = new ApplicationObjectsSection();
            section.IconCache.Name = "WEBHELPERS_TEST_CACHE";
            var cache = new object();
            try
            {
                Assert.Null(ObjectFactory.CreateObjectFromFactory(FactoryType, section, "iconCache"));

                HttpContext.Current = NewRequest();
                HttpContextBaseUtilities.Current.Application["WEBHELPERS_TEST_CACHE"] = cache;

                Assert.Same(cache, ObjectFactory.CreateObjectFromFactory(FactoryType, section, "iconCache"));
                Assert.Null(ObjectFactory.CreateObjectFromFactory(FactoryType, section));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void CurrentWrapsTheRequestUnlessASubstituteIsSet()
        {
            var substitute = new HttpContextWrapper(NewRequest());
            try
            {
                Assert.Null(HttpContextBaseUtilities.Current);

                var request = NewRequest();
                HttpContext.Current = request;
                Assert.Same(request.Request, ((HttpContextWrapper)HttpContextBaseUtilities.Current).GetService(typeof(HttpRequest)));

                HttpContextBaseUtilities.CachedContext = substitute;
                Assert.Same(substitute, HttpContextBaseUtilities.Current);
            }
            finally
            {
                HttpContextBaseUtilities.CachedContext = null;
                HttpContext.Current = null;
            }
        }
    }
}
