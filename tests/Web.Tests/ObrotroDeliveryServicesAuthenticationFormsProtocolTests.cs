using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Xml;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Attributes;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.PlainText;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Utilities;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Xml;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Web.Tests.FormsProtocol
{
    /// <summary>
    /// The forms protocol of part 319: its controllers run a conversation of forms rendered from the
    /// shipped templates, with the key exchange in front of the delegated one.
    /// </summary>
    public class FormsProtocolTests
    {
        private const string ConversationName = "messageConversation319";

        static FormsProtocolTests()
        {
            RouteTable.Routes.Add(new Route("Forms319/{controller}/{action}", new MvcRouteHandler()));
        }

        public FormsProtocolTests()
        {
            FreshWindsorLocator.Initialize();
            var container = WindsorServiceLocatorInitializer.Locator.Container;
            var templates = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates");
            container.Register(
                Component.For<SessionStateSettings>().Named("session319").Instance(new SessionStateSettings { SessionCookieName = "ASP.NET_SessionId" }),
                Component.For<FormsTemplateEngine>().Named("engine319").Instance(FormsTemplateEngine.CreateTemplateEngine(null, templates)),
                Component.For<IFormsConversationFactory>().Named(ConversationName).Instance(new MessageConversationFactory()),
                Component.For<IKeyExchangeHandlerFactory>().Named(PlainTextKeyExchangeHandlerFactory.ExchangeMethod).Instance(new PlainTextKeyExchangeHandlerFactory()));
        }

        [Fact]
        public void DelegatedConversationExchangesKeysRendersTheFormAndReturnsTheEncryptedResult()
        {
            var session = new Session();
            var start = Controller<DelegatedFormsAuthenticationController>(new Context(session), "DelegatedAuthenticateStart", "DelegatedAuthenticate", "DelegatedCancelAuthenticate");
            start.Item2.Req.Headers[KeyExchangeAttribute.KeyExchangeHeaderName] = "ObrotroNone";

            var exchange = new ActionExecutingContext(start.Item1.ControllerContext, Action(start.Item1, "DelegatedAuthenticateStart"), new Dictionary<string, object>());
            new KeyExchangeAttribute().OnActionExecuting(exchange);
            Assert.Null(exchange.Result);
            Assert.IsType<PlainTextStringCipher>(start.Item1.Cipher);
            Assert.Equal("ObrotroNone", start.Item2.Resp.Headers[KeyExchangeAttribute.KeyExchangeHeaderName]);

            var form = Form(start.Item1.DelegatedAuthenticateStart());
            Assert.Equal("/Forms319/DelegatedFormsAuthentication/DelegatedAuthenticate", Text(form, "//f:PostBack"));
            Assert.Equal("okBtn", Text(form, "//f:Requirement/f:Credential/f:ID"));

            var reply = Controller<DelegatedFormsAuthenticationController>(new Context(session), "DelegatedAuthenticate", "DelegatedAuthenticate", "DelegatedCancelAuthenticate");
            reply.Item2.Req.Method = "POST";
            reply.Item2.Req.Type = ConversationEngine.DelegatedFormsResponseContentType;
            reply.Item2.Req.Body = new MemoryStream(Encoding.UTF8.GetBytes("okBtn=OK"));

            var result = Assert.IsType<XmlResult>(reply.Item1.DelegatedAuthenticate());
            var data = Assert.IsType<DelegatedFormsResult>(result.Data);
            Assert.Equal("Success", data.Status);
            Assert.Equal(@"EXAMPLE\alice", new PlainTextStringCipher().Decrypt(data.User));
            Assert.Null(session["FormsEngine:ConversationState"]);
            Assert.True(reply.Item2.Resp.Cookies["ASP.NET_SessionId"].Expires < DateTime.UtcNow);
        }

        [Fact]
        public void KeyExchangeRefusesUnknownMethodsAndPlainTextWithParameters()
        {
            Assert.Equal("KeyExchangeMethodNotSupported:Foo Bar", Refusal("Foo, Bar"));
            Assert.Equal(KeyExchangeAttribute.KeyExchangeParametersInvalid, Refusal("ObrotroNone key=\"1\""));
            Assert.Equal(KeyExchangeAttribute.KeyExchangeHeaderMissing, Refusal(null));
        }

        [Fact]
        public void CancelEndsTheConversationWithTheCancelledForm()
        {
            var session = new Session();
            var start = Controller<FormsAuthenticationController>(new Context(session), "AuthenticateStart", "Authenticate", "CancelAuthenticate");
            Assert.Equal("more-info", Text(Form(start.Item1.AuthenticateStart()), "/f:AuthenticateResponse/f:Result"));

            var cancel = Controller<FormsAuthenticationController>(new Context(session), "CancelAuthenticate", "Authenticate", "CancelAuthenticate");
            var form = Form(cancel.Item1.CancelAuthenticate());

            Assert.Equal("cancelled", Text(form, "/f:AuthenticateResponse/f:Result"));
            Assert.Null(session["FormsEngine:ConversationState"]);
            Assert.True(session.Abandoned);
        }

        [Fact]
        public void ClientThatCannotShowErrorLabelsGetsTheFailureMessageAndAnyReplyFails()
        {
            var session = new Session();
            var start = Controller<FormsAuthenticationController>(new Context(session), "AuthenticateStart", "Authenticate", "CancelAuthenticate");
            start.Item2.Req.Headers[FormsConversationBase.LabelTypeHeaderName] = "plain";
            var form = Form(start.Item1.AuthenticateStart());
            Assert.Equal("confirmBtn", Text(form, "//f:Requirement/f:Credential/f:ID"));
            Assert.Equal("FormsProtocol:ClientDoesNotMeetMinimumRequirements", Text(form, "//f:Label[f:Type='error']/f:Text"));

            var reply = Controller<FormsAuthenticationController>(new Context(session), "Authenticate", "Authenticate", "CancelAuthenticate");
            reply.Item2.Req.Method = "POST";
            reply.Item2.Req.FormValues["confirmBtn"] = "OK";
            Assert.Equal("fail", Text(Form(reply.Item1.Authenticate()), "/f:AuthenticateResponse/f:Result"));
        }

        private static string Refusal(string header)
        {
            var start = Controller<DelegatedFormsAuthenticationController>(new Context(new Session()), "DelegatedAuthenticateStart", "DelegatedAuthenticate", "DelegatedCancelAuthenticate");
            start.Item2.Req.Headers[KeyExchangeAttribute.KeyExchangeHeaderName] = header;
            var exchange = new ActionExecutingContext(start.Item1.ControllerContext, Action(start.Item1, "DelegatedAuthenticateStart"), new Dictionary<string, object>());
            new KeyExchangeAttribute().OnActionExecuting(exchange);
            var result = Assert.IsType<HttpStatusActionResult>(exchange.Result);
            Assert.Equal(HttpStatusCode.BadRequest, result.StatusCode);
            Assert.Null(start.Item1.Cipher);
            return result.ErrorReason;
        }

        private static Tuple<T, Context> Controller<T>(Context context, string action, string postback, string cancel) where T : ControllerBase, new()
        {
            var controller = new T();
            var routeData = new RouteData();
            routeData.Values["controller"] = typeof(T).Name.Substring(0, typeof(T).Name.Length - "Controller".Length);
            routeData.Values["action"] = action;
            routeData.Values[ConversationEngine.PostbackRouteDataItemName] = postback;
            routeData.Values[ConversationEngine.CancelRouteDataItemName] = cancel;
            routeData.Values[ConversationEngine.ConversationRouteDataItemName] = ConversationName;
            controller.ControllerContext = new ControllerContext(new RequestContext(context, routeData), controller);
            return Tuple.Create(controller, context);
        }

        private static ActionDescriptor Action(ControllerBase controller, string name)
        {
            return new ReflectedActionDescriptor(controller.GetType().GetMethod(name), name, new ReflectedControllerDescriptor(controller.GetType()));
        }

        private static XmlDocument Form(ActionResult result)
        {
            var rendered = Assert.IsType<RenderedFormActionResult>(result);
            Assert.Equal(ConversationEngine.FormsProtocolContentType, rendered.ContentType);
            var doc = new XmlDocument();
            doc.LoadXml(rendered.Content);
            return doc;
        }

        private static string Text(XmlDocument doc, string xpath)
        {
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("f", ConversationEngine.FormsNamespaceV1);
            var node = doc.SelectSingleNode(xpath, ns);
            return node == null ? null : node.InnerText.Trim();
        }

        /// <summary>A conversation of one message box that signs alice on once it is confirmed.</summary>
        private sealed class MessageConversation : FormsConversationBase
        {
            public MessageConversation(FormsTemplateEngine engine, IEnumerable<CultureInfo> cultures) : base(engine, cultures)
            {
            }

            protected override IForm GetInitialForm()
            {
                return new MessageBox(TemplateEngine, Cultures, "Continue", MessageBox.Icon.Information, Endpoint, CancelEndpoint);
            }

            public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
            {
                var result = base.ProcessFormResponse(httpContext, formData);
                if (result == FormResult.Success)
                {
                    AuthenticationResult = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success, UserInfo = UserInfo.Parse(@"EXAMPLE\alice") };
                }
                return result;
            }
        }

        private sealed class MessageConversationFactory : IFormsConversationFactory
        {
            public IFormsConversation Create(ControllerContext controllerContext, FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures)
            {
                return new MessageConversation(templateEngine, cultures);
            }
        }

        private sealed class Session : HttpSessionStateBase
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public bool Abandoned { get; private set; }
            public override object this[string name] { get { object value; return values.TryGetValue(name, out value) ? value : null; } set { values[name] = value; } }
            public override void Add(string name, object value) { values[name] = value; }
            public override void Clear() { values.Clear(); }
            public override void Abandon() { Abandoned = true; }
            public override string SessionID => "session-319";
            public override bool IsNewSession => false;
        }

        private sealed class Request : HttpRequestBase
        {
            public readonly NameValueCollection Values = new NameValueCollection();
            public readonly NameValueCollection FormValues = new NameValueCollection();
            public string Method = "GET";
            public string Type = "application/x-www-form-urlencoded";
            public Stream Body = new MemoryStream();
            public override NameValueCollection Headers => Values;
            public override NameValueCollection Form => FormValues;
            public override string HttpMethod => Method;
            public override string ContentType { get => Type; set => Type = value; }
            public override Stream InputStream => Body;
            public override string[] UserLanguages => new[] { "en-US" };
            public override string ApplicationPath => "/";
            public override string AppRelativeCurrentExecutionFilePath => "~/";
            public override string PathInfo => string.Empty;
            public override string UserHostAddress => "127.0.0.1";
        }

        private sealed class Response : HttpResponseBase
        {
            public readonly NameValueCollection Values = new NameValueCollection();
            private readonly HttpCookieCollection cookies = new HttpCookieCollection();
            public override NameValueCollection Headers => Values;
            public override HttpCookieCollection Cookies => cookies;
            public override void AddHeader(string name, string value) => Values.Add(name, value);
            public override void AppendHeader(string name, string value) => Values.Add(name, value);
            public override string ApplyAppPathModifier(string virtualPath) => virtualPath;
        }

        private sealed class Context : HttpContextBase
        {
            public readonly Request Req = new Request();
            public readonly Response Resp = new Response();
            private readonly Session session;
            private readonly IDictionary items = new Hashtable();
            public Context(Session session) { this.session = session; }
            public override HttpRequestBase Request => Req;
            public override HttpResponseBase Response => Resp;
            public override HttpSessionStateBase Session => session;
            public override IDictionary Items => items;
        }
    }
}
