namespace Authentication.Tests.IntegratedWindows
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Principal;
    using System.Web;
    using System.Web.Mvc;
    using CommonServiceLocator;
    using Obrotro.DeliveryServices.Authentication.IntegratedWindows.Controllers;
    using Obrotro.DeliveryServices.Authentication.IntegratedWindows.Diagnostics;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Xunit;

    /// <summary>
    /// Part 229: the Integrated Windows protocol's controller issues a token for the Windows user
    /// that IIS authenticated. Mono's WindowsIdentity has no SID (User throws), so the issuing path
    /// needs Windows; its filter, error answers and success log run here.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class IntegratedWindowsAuthenticationTests : IDisposable
    {
        private readonly DictionaryLocator locator = new DictionaryLocator();

        public IntegratedWindowsAuthenticationTests() => ServiceLocator.SetLocatorProvider(() => locator);

        public void Dispose() => ServiceLocator.SetLocatorProvider(null);


        private sealed class Manager : IProtocolChoicesManager
        {
            public ITokenService IssuingTokenService => null;
            public RequestTokenChoices GetProtocolChoices(RequestToken requestToken, string hostBaseUrl, HttpRequestBase request) => throw new NotSupportedException();
            public bool IsProtocolEnabled(string protocol) => true;
            public bool AnyProtocolsEnabled() => true;
        }

        private sealed class Context : HttpContextBase
        {
            public override IPrincipal User { get; set; }
        }

        // The action's Windows filter hands only an authenticated Windows user to the controller:
        // anything else is refused with 403, and a controller that can't take the user gives 500.
        [Fact]
        public void WindowsFilter_RefusesRequestsWithoutAWindowsUser()
        {
            var filter = typeof(IntegratedWindowsController).GetMethod("Authenticate").GetCustomAttributes(true).OfType<IntegratedWindowsAuthenticationRequiredAttribute>().Single();
            var controller = new IntegratedWindowsController();
            ActionExecutingContext Run(IPrincipal user, ControllerBase target)
            {
                var context = new ActionExecutingContext { Controller = target, HttpContext = new Context { User = user } };
                filter.OnActionExecuting(context);
                return context;
            }

            Assert.Equal(HttpStatusCode.Forbidden, ((HttpStatusActionResult)Run(new WindowsPrincipal(WindowsIdentity.GetAnonymous()), controller).Result).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, ((HttpStatusActionResult)Run(new GenericPrincipal(new GenericIdentity("alice"), null), controller).Result).StatusCode);
            Assert.Null(controller.RequestUserIdentity);
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpStatusActionResult)Run(null, new EmptyResultController()).Result).StatusCode);
        }

        private sealed class EmptyResultController : Controller
        {
        }

        // Without a protocol manager, or with one that has no issuing service, the action answers 500.
        [Fact]
        public void Authenticate_AnswersServerErrorWithoutAnIssuingService()
        {
            var controller = new IntegratedWindowsController();
            Assert.Equal(HttpStatusCode.InternalServerError, Assert.IsType<HttpStatusActionResult>(controller.Authenticate()).StatusCode);

            locator.Services[typeof(IProtocolChoicesManager)] = new Manager();
            Assert.Equal(HttpStatusCode.InternalServerError, Assert.IsType<HttpStatusActionResult>(controller.Authenticate()).StatusCode);
        }

        // A verbose sign-in is logged under category 1010, code 1, with the resource's message.
        [Fact]
        public void LogAuthenticationSuccess_LogsTheUserUnderTheIntegratedWindowsCategory()
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            try
            {
                LogHelper.LogAuthenticationSuccess(@"EXAMPLE\alice");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            Assert.Contains(@"[1010:1] Integrated Windows Authentication: user: EXAMPLE\alice successfully authenticated", writer.ToString());
        }
    }
}
