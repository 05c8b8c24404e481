namespace Web.Tests.WebAuthenticationManager
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;
    using Obrotro.Web.AuthenticationManager;
    using Xunit;

    public class ObrotroWebAuthenticationManagerTests
    {
        [Fact]
        public void WebReceiverChallenge_AnswersOkWithTheChallengeHeaderAndTheUnauthorizedMarker()
        {
            var context = new FakeContext();
            context.Response.Write("partial page");

            new WebReceiverChallenge { Reason = "expired", LocationUrl = "/Citrix/StoreWeb/Home/Login" }
                .ExecuteResult(new ControllerContext { HttpContext = context });

            var response = (FakeResponse)context.Response;
            Assert.Equal(200, response.StatusCode);
            Assert.Equal("reason=\"expired\", location=\"/Citrix/StoreWeb/Home/Login\"", response.Headers["ObrotroWebReceiver-Authenticate"]);
            Assert.Equal("{\"unauthorized\": true}", response.Body.ToString());
        }

        internal sealed class FakeResponse : HttpResponseBase
        {
            readonly NameValueCollection headers = new NameValueCollection();
            readonly HttpCookieCollection cookies = new HttpCookieCollection();
            public readonly StringBuilder Body = new StringBuilder();
            public override int StatusCode { get; set; }
            public override string ContentType { get; set; }
            public override NameValueCollection Headers { get { return this.headers; } }
            public override HttpCookieCollection Cookies { get { return this.cookies; } }
            public override void AddHeader(string name, string value) { this.headers.Add(name, value); }
            public override void ClearContent() { this.Body.Clear(); }
            public override void Write(string s) { this.Body.Append(s); }
        }

        internal sealed class FakeRequest : HttpRequestBase
        {
            public override string ApplicationPath { get { return "/Citrix/StoreWeb"; } }
            public override bool IsSecureConnection { get { return false; } }
        }

        internal sealed class FakeSession : HttpSessionStateBase
        {
            readonly Dictionary<string, object> items = new Dictionary<string, object>();
            public bool Abandoned;
            public override object this[string name]
            {
                get { object value; this.items.TryGetValue(name, out value); return value; }
                set { this.items[name] = value; }
            }
            public override void Abandon() { this.Abandoned = true; }
        }

        internal sealed class FakeContext : HttpContextBase
        {
            readonly HttpRequestBase request = new FakeRequest();
            readonly HttpResponseBase response = new FakeResponse();
            readonly HttpSessionStateBase session = new FakeSession();
            public override HttpRequestBase Request { get { return this.request; } }
            public override HttpResponseBase Response { get { return this.response; } }
            public override HttpSessionStateBase Session { get { return this.session; } }
        }
    }
}
