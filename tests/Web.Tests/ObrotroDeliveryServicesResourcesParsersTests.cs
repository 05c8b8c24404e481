using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Parsers;
using Xunit;

namespace Web.Tests.ResourcesParsers
{
    public class ObrotroDeliveryServicesResourcesParsersTests
    {
        public enum Mode
        {
            [XmlEnum("on-demand")] OnDemand,
            Always,
        }

        private sealed class Request : HttpRequestBase
        {
            private readonly string[] _acceptTypes;
            public Request(string[] acceptTypes) { _acceptTypes = acceptTypes; }
            public override string[] AcceptTypes { get { return _acceptTypes; } }
        }

        private sealed class Context : HttpContextBase
        {
            private readonly HttpRequestBase _request;
            public Context(HttpRequestBase request) { _request = request; }
            public override HttpRequestBase Request { get { return _request; } }
        }

        private sealed class FailingProvider : IValueProvider
        {
            public bool ContainsPrefix(string prefix) { return true; }
            public ValueProviderResult GetValue(string key) { throw new InvalidOperationException("no values"); }
        }

        private static object Bind(IValueProvider provider, string modelName)
        {
            var binder = new ParserModelBinder<XmlEnumParser<Mode>, Mode?>();
            var bindingContext = new ModelBindingContext { ModelName = modelName, ValueProvider = provider };
            return binder.BindModel(new ControllerContext(), bindingContext);
        }

        // A route fragment, as a route such as {controller}/{mode} hands it on.
        private static IValueProvider Fragment(string key, string value)
        {
            var routeData = new RouteData();
            routeData.Values[key] = value;
            return new RouteDataValueProvider(new ControllerContext { RouteData = routeData });
        }

        [Fact]
        public void XmlEnumParser_UsesXmlEnumNameOrMemberName_BothWays()
        {
            IParser<Mode?> parser = new XmlEnumParser<Mode>();

            Assert.Equal(Mode.OnDemand, parser.Parse("on-demand"));
            Assert.Equal(Mode.Always, parser.Parse("Always"));
            Assert.Equal("on-demand", parser.Format(Mode.OnDemand));
            Assert.Equal("Always", parser.Format(Mode.Always));
            Assert.Null(parser.Format(null));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("OnDemand")]
        [InlineData("always")]
        public void XmlEnumParser_UnknownNullOrOtherCase_ParsesToNull(string text)
        {
            Assert.Null(new XmlEnumParser<Mode>().Parse(text));
        }

        [Fact]
        public void ParserModelBinder_ParsesTheNamedValue()
        {
            Assert.Equal(Mode.OnDemand, Bind(Fragment("mode", "on-demand"), "mode"));
        }

        [Fact]
        public void ParserModelBinder_MissingOrNonStringValueOrFailingProvider_BindsNull()
        {
            Assert.Null(Bind(Fragment("other", "Always"), "mode"));
            // A query string value's raw value is a string[], not a string.
            var query = new NameValueCollectionValueProvider(new NameValueCollection { { "mode", "Always" } }, CultureInfo.InvariantCulture);
            Assert.Null(Bind(query, "mode"));
            Assert.Null(Bind(new FailingProvider(), "mode"));
        }

        [Fact]
        public void ParserModelBinder_NullContexts_Throw()
        {
            var binder = new ParserModelBinder<XmlEnumParser<Mode>, Mode?>();
            Assert.Equal("controllerContext",
                Assert.Throws<ArgumentNullException>(() => binder.BindModel(null, new ModelBindingContext())).ParamName);
            Assert.Equal("bindingContext",
                Assert.Throws<ArgumentNullException>(() => binder.BindModel(new ControllerContext(), null)).ParamName);
        }

        [Fact]
        public void AcceptTypesBinder_ReturnsRequestAcceptTypes_OrEmptyWhenNone()
        {
            var binder = new AcceptTypesBinder();
            var types = new[] { "image/png", "application/json" };

            Assert.Same(types, binder.BindModel(new ControllerContext { HttpContext = new Context(new Request(types)) }, null));
            Assert.Equal(new string[0], binder.BindModel(new ControllerContext { HttpContext = new Context(new Request(null)) }, null));
        }
    }
}
