using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Parser;
using Xunit;

namespace Authentication.Tests.FormsProtocolParser
{
    /// <summary>
    /// The forms protocol parser of part 116, fed real HTTP responses from a listener on 127.0.0.1.
    /// </summary>
    public class FormsParserTests
    {
        private const string ContentType = FormsElements.FormsProtocolContentType + "; charset=utf-8";

        private const string LoginForm =
            "<AuthenticateResponse xmlns=\"http://obrotro.com/authentication/response/1\">" +
            "<Status>success</Status><Result>more-info</Result><StateContext>ctx</StateContext>" +
            "<AuthenticationRequirements>" +
            "<PostBack>/Authentication/Login</PostBack><CancelPostBack>/Authentication/Cancel</CancelPostBack>" +
            "<CancelButtonText>Cancel</CancelButtonText>" +
            "<Requirements>" +
            "<Requirement><Credential><ID>username</ID><Type>username</Type></Credential>" +
            "<Label><Text>User name:</Text><Type>plain</Type></Label></Requirement>" +
            "<Requirement><Credential><Type>none</Type></Credential>" +
            "<Label><Text>BadPassword</Text><Type>error</Type>" +
            "<HighlightFields><CredentialID>password</CredentialID><CredentialID>username</CredentialID></HighlightFields></Label></Requirement>" +
            "<Requirement><Label><Text>Expired</Text><Type>error</Type></Label></Requirement>" +
            "<Requirement><Label><Text>ExpiresSoon</Text><Type>warning</Type>" +
            "<HighlightFields><CredentialID>password</CredentialID></HighlightFields></Label></Requirement>" +
            "</Requirements></AuthenticationRequirements></AuthenticateResponse>";

        [Fact]
        public void ParsesALoginFormReply()
        {
            using (var response = Fetch(HttpStatusCode.OK, ContentType, LoginForm))
            {
                Assert.True(FormsParser.IsFormsProtocolResponse(response));
                var parser = new FormsParser(response);

                Assert.Equal(LoginForm, parser.Response);
                Assert.True(parser.IsSuccessStatus);
                Assert.False(parser.IsBadRequestStatus);
                Assert.True(parser.IsMoreInfoResult);
                Assert.False(parser.IsSuccessResult);
                Assert.Equal("/Authentication/Login", parser.PostbackUrl);
                Assert.Equal("/Authentication/Cancel", parser.CancelPostbackUrl);
                Assert.True(parser.HasCancelButton);
                Assert.Equal("Cancel", parser.CancelButtonText);
                Assert.Equal("ctx", parser.GetNode(FormsParser.AuthResponseElement + FormsParser.StateContextElement).InnerText);

                Assert.Equal(
                    new[]
                    {
                        new FormsMessage { Key = "BadPassword", Type = "error", Ids = new[] { "username", "password" } },
                        new FormsMessage { Key = "Expired", Type = "error", Ids = new string[0] },
                    },
                    parser.ErrorMessages);
                Assert.Equal(new[] { new FormsMessage { Key = "ExpiresSoon", Type = "warning", Ids = new[] { "password" } } }, parser.WarningMessages);
                Assert.Empty(parser.InfoMessages);
            }
        }

        [Fact]
        public void OnlyAnOkReplyOfTheProtocolContentTypeIsAFormsReply()
        {
            using (var response = Fetch(HttpStatusCode.OK, "text/html", LoginForm))
            {
                Assert.False(FormsParser.IsFormsProtocolResponse(response));
            }

            using (var response = Fetch(HttpStatusCode.Forbidden, ContentType, LoginForm))
            {
                Assert.False(FormsParser.IsFormsProtocolResponse(response));
            }
        }

        [Fact]
        public void AReplyOutsideTheProtocolNamespaceIsRejected()
        {
            using (var response = Fetch(HttpStatusCode.OK, ContentType, "<AuthenticateResponse><Status>success</Status></AuthenticateResponse>"))
            {
                var ex = Assert.Throws<FormsParserException>(() => new FormsParser(response));
                Assert.Equal(Obrotro.DeliveryServices.Authentication.FormsProtocol.Parser.Properties.Resources.NotFormsProtocolResponse, ex.Message);
                Assert.False(string.IsNullOrEmpty(ex.Message));
            }
        }

        [Fact]
        public void AReplyWithoutRequirementsHasNoPostBackNorUsableCancelButton()
        {
            const string body =
                "<AuthenticateResponse xmlns=\"http://obrotro.com/authentication/response/1\">" +
                "<Status>error-sessionid-invalid</Status>" +
                "<AuthenticationRequirements><CancelButtonText></CancelButtonText></AuthenticationRequirements>" +
                "<Requirements><Requirement><Label><Text>NotDirect</Text><Type>error</Type></Label></Requirement></Requirements>" +
                "</AuthenticateResponse>";
            using (var response = Fetch(HttpStatusCode.OK, ContentType, body))
            {
                var parser = new FormsParser(response);

                Assert.True(parser.IsSessionInvalidStatus);
                Assert.Null(parser.Result);
                Assert.False(parser.IsFailResult);
                Assert.Throws<FormsParserException>(() => parser.PostbackUrl);
                Assert.Equal(string.Empty, parser.CancelPostbackUrl);
                Assert.True(parser.HasCancelButton);
                Assert.Throws<FormsParserException>(() => parser.CancelButtonText);
                Assert.Empty(parser.ErrorMessages);
            }
        }

        /// <summary>
        /// Serves one reply from 127.0.0.1 and returns the client's response to it.
        /// </summary>
        private static HttpWebResponse Fetch(HttpStatusCode status, string contentType, string body)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            try
            {
                var serve = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = (int)status;
                    context.Response.ContentType = contentType;
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                });

                var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/Authentication/Forms");
                request.Proxy = null;
                request.Timeout = 10000;
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    response = (HttpWebResponse)ex.Response;
                }

                Assert.True(serve.Wait(10000));
                return response;
            }
            finally
            {
                listener.Close();
            }
        }
    }

    /// <summary>
    /// Message equality that callers use to compare the parser's messages.
    /// </summary>
    public class FormsMessageTests
    {
        [Fact]
        public void MessagesCompareIdsWithoutOrderAndTellNoIdsFromEmptyIds()
        {
            var a = new FormsMessage { Key = "k", Type = "error", Ids = new[] { "x", "y" } };
            var b = new FormsMessage { Key = "k", Type = "error", Ids = new[] { "y", "x" } };

            Assert.Equal(a, b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.NotEqual(a, new FormsMessage { Key = "k", Type = "warning", Ids = new[] { "x", "y" } });
            Assert.NotEqual(a, new FormsMessage { Key = "k", Type = "error", Ids = new[] { "x" } });

            var none = new FormsMessage { Key = "k", Type = "error" };
            var empty = new FormsMessage { Key = "k", Type = "error", Ids = new string[0] };
            Assert.Empty(none.Ids);
            Assert.False(none.Equals(empty));
            Assert.False(empty.Equals(none));
        }
    }
}
