using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using CommonServiceLocator;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.ModelBinders;
using Obrotro.DeliveryServices.Mvc.PeriodicTasks;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;
using Xunit;

namespace Web.Tests.Mvc
{
    public class ObrotroDeliveryServicesMvcTests : IDisposable
    {
        private readonly Locator locator = new Locator();

        public ObrotroDeliveryServicesMvcTests()
        {
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        public void Dispose() => ServiceLocator.SetLocatorProvider(null);

        private sealed class Locator : ServiceLocatorImplBase
        {
            public readonly List<object> Services = new List<object>();
            protected override object DoGetInstance(Type serviceType, string key) => Services.First(serviceType.IsInstanceOfType);
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => Services.Where(serviceType.IsInstanceOfType);
        }

        private sealed class Request : HttpRequestBase
        {
            public readonly NameValueCollection Values = new NameValueCollection();
            public readonly NameValueCollection Query = new NameValueCollection();
            public string[] Accept;
            public string Type;
            public override NameValueCollection Headers => Values;
            public override NameValueCollection QueryString => Query;
            public override string[] AcceptTypes => Accept;
            public override string ContentType { get => Type; set => Type = value; }
            public override string ApplicationPath => "/Citrix/Store";
            public override string HttpMethod => "GET";
            public override Stream Filter { get; set; } = new MemoryStream();
        }

        private sealed class Response : HttpResponseBase
        {
            public readonly MemoryStream Body = new MemoryStream();
            public readonly NameValueCollection Values = new NameValueCollection();
            public override int StatusCode { get; set; }
            public override string ContentType { get; set; }
            public override Encoding ContentEncoding { get; set; }
            public override Stream OutputStream => Body;
            public override Stream Filter { get; set; } = new MemoryStream();
            public override void AddHeader(string name, string value) => Values.Add(name, value);
            public override void AppendHeader(string name, string value) => Values.Add(name, value);
        }

        private sealed class Context : HttpContextBase
        {
            private readonly Hashtable items = new Hashtable();
            public readonly Request Req = new Request();
            public readonly Response Resp = new Response();
            public override HttpRequestBase Request => Req;
            public override HttpResponseBase Response => Resp;
            public override IDictionary Items => items;
        }

        private sealed class HolderController : Controller, IContentTypeHolder, IRequestContentTypeHolder
        {
            public string AcceptedContentType { get; set; }
            public string RequestContentType { get; set; }
        }

        private sealed class OddEndpointsOut : IEndpointFilter
        {
            public bool Passes(EndpointRoute endpoint) => endpoint.Id != "Odd";
        }

        private static ActionExecutingContext Executing(Context context, ControllerBase controller) =>
            new ActionExecutingContext { HttpContext = context, Controller = controller, RouteData = new RouteData(), ActionParameters = new Dictionary<string, object>() };

        [Fact]
        public void Endpoints_ListsFilteredEndpointsWithFullUrls()
        {
            locator.Services.Add(new RoutingSettings
            {
                Endpoints = new List<EndpointRoute>
                {
                    new EndpointRoute { Id = "Auth", Url = "auth/v1", Capabilities = new List<string> { "explicit" } },
                    new EndpointRoute { Id = "Abs", Url = "https://other.test/x", IsAbsoluteUrl = true, Capabilities = new List<string>() },
                    new EndpointRoute { Id = "Odd", Url = "odd", Capabilities = new List<string>() },
                }
            });
            locator.Services.Add(new OddEndpointsOut());
            var context = new Context();
            var controller = new EndpointsController(() => "https://ds.test");
            controller.ControllerContext = new ControllerContext(context, new RouteData(), controller);

            var result = Assert.IsType<XmlResult>(controller.Endpoints());
            result.ExecuteResult(controller.ControllerContext);

            string xml = Encoding.UTF8.GetString(context.Resp.Body.ToArray());
            Assert.Equal("application/vnd.obrotro.endpoints+xml", context.Resp.ContentType);
            Assert.Contains("https://ds.test/Citrix/Store/auth/v1", xml);
            Assert.Contains("https://other.test/x", xml);
            Assert.DoesNotContain("odd", xml);
        }

        [Fact]
        public void Endpoints_WithoutRoutingSettings_Answers500()
        {
            var controller = new EndpointsController(() => "https://ds.test");
            var result = Assert.IsType<HttpStatusActionResult>(controller.Endpoints());
            Assert.Equal(HttpStatusCode.InternalServerError, result.StatusCode);
        }

        [Fact]
        public void ContentTypeFilters_MatchHeadersOrRefuse()
        {
            var controller = new HolderController();
            var context = new Context();
            context.Req.Accept = new[] { "text/html", "application/*;q=0.5" };
            context.Req.Type = "application/vnd.obrotro.requesttoken+xml; charset=utf-8";
            var executing = Executing(context, controller);

            new AcceptResponseContentTypesAttribute("application/vnd.obrotro.endpoints+xml").OnActionExecuting(executing);
            new AcceptRequestContentTypesAttribute("application/vnd.obrotro.requesttoken+xml").OnActionExecuting(executing);
            Assert.Null(executing.Result);
            Assert.Equal("application/vnd.obrotro.endpoints+xml", controller.AcceptedContentType);
            Assert.Equal("application/vnd.obrotro.requesttoken+xml", controller.RequestContentType);

            new AcceptResponseContentTypesAttribute("application/a+xml", "text/plain") { ClientMustAcceptAllTypes = true }.OnActionExecuting(executing);
            Assert.Equal(HttpStatusCode.NotAcceptable, ((HttpStatusActionResult)executing.Result).StatusCode);

            executing.Result = null;
            context.Req.Type = null;
            new AcceptRequestContentTypesAttribute("text/plain").OnActionExecuting(executing);
            Assert.Equal(HttpStatusCode.UnsupportedMediaType, ((HttpStatusActionResult)executing.Result).StatusCode);
        }

        private enum Colour { Red, Green }

        [Fact]
        public void ExceptionHandler_AnswersABinderRefusalWithItsResult()
        {
            var context = new Context();
            context.Req.Query.Add("colour", "green");
            context.Req.Query.Add("colour", "blue");
            var controllerContext = new ControllerContext(context, new RouteData(), new HolderController());
            var binding = new ModelBindingContext { ModelName = "colour" };

            var thrown = Assert.Throws<ControllerActionException>(() => new QueryStringEnumListModelBinder<Colour>().BindModel(controllerContext, binding));
            var exceptionContext = new ExceptionContext(controllerContext, thrown);
            new ControllerExceptionHandlerAttribute().OnException(exceptionContext);
            Assert.True(exceptionContext.ExceptionHandled);
            Assert.Equal(HttpStatusCode.BadRequest, ((HttpStatusActionResult)exceptionContext.Result).StatusCode);

            exceptionContext = new ExceptionContext(controllerContext, new InvalidOperationException());
            new ControllerExceptionHandlerAttribute().OnException(exceptionContext);
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpStatusActionResult)exceptionContext.Result).StatusCode);
        }

        [Fact]
        public void EncodingFilter_GzipsTheResponseWhenAccepted()
        {
            var context = new Context();
            context.Req.Values.Add("Accept-Encoding", "deflate, GZIP");
            var filtered = new MemoryStream();
            context.Resp.Filter = filtered;

            new EncodingFilterAttribute().OnActionExecuting(Executing(context, new HolderController()));

            Assert.Equal("gzip", context.Resp.Values["Content-Encoding"]);
            Assert.IsType<GZipStream>(context.Resp.Filter);
        }

        private sealed class Module : IStartupModule
        {
            public readonly List<string> Calls;
            public Module(List<string> calls) { Calls = calls; }
            public void PreRegisterComponents() => Calls.Add("pre");
            public void RegisterComponents() => Calls.Add("register");
            public void PostRegisterComponents() => Calls.Add("post");
            public void Initialize() => Calls.Add("init");
        }

        [Fact]
        public void StartupModules_RunEachPhaseOverAllModules()
        {
            var calls = new List<string>();
            locator.Services.Add(new Module(calls));
            locator.Services.Add(new Module(calls));

            StartupModulesHelper.RunStartupModules();
            StartupModulesHelper.Initialize();

            Assert.Equal(new[] { "pre", "pre", "register", "register", "post", "post", "init", "init" }, calls);
            locator.Services.Add(new Module(null));
            Assert.Throws<StartupModuleException>(() => StartupModulesHelper.RunStartupModules());
        }

        private sealed class Task : IPeriodicTask
        {
            public int Runs;
            public bool Enabled => true;
            public TimeSpan Period => TimeSpan.FromMilliseconds(50);
            public bool RunBeforeFirstWait => true;
            public void PerformTask() { Interlocked.Increment(ref Runs); throw new InvalidOperationException(); }
        }

        [Fact]
        public void PeriodicTaskRunner_KeepsRunningAFailingTask()
        {
            var task = new Task();
            var runner = new PeriodicTaskRunner(new IPeriodicTask[] { task, null });
            for (int i = 0; i < 100 && task.Runs < 2; i++) Thread.Sleep(50);
            Assert.True(task.Runs >= 2);
            GC.KeepAlive(runner);
        }

        [Fact]
        public void ParseUserLanguages_OrdersByQuality()
        {
            var languages = LocaliserConsumerAttribute.ParseUserLanguages(new[] { "fr;q=0.5", "de", "xx-bogus-1;q=1", "fr" });
            Assert.Equal(new[] { "de", "fr" }, languages.Select(c => c.Name));
        }
    }
}
