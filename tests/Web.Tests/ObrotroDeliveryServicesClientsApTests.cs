using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Obrotro.DeliveryServicesClients.AppController;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Web.Tests.ClientsAppController
{
    public class ObrotroDeliveryServicesClientsApTests
    {
        // An app controller service on a free localhost port: answers one request and hands it back with its body.
        private static Tuple<HttpListenerRequest, string> Serve(Action<string> client, int status, string body, string authenticate = null)
        {
            return OneRequestServer.Serve(client, "/AppController/prelaunch", status, "text/plain", body, authenticate);
        }

        [Fact]
        public void PreLaunch_PostsTheContentUrlWithTheToken_AndReturnsTheResultUrl()
        {
            string result = null;
            ObneZoChallenge challenge = null;
            var received = Serve(url => result = new AppControllerClient().PreLaunch(url, "tok1", "https://apps/launch?id=7", out challenge),
                200, "https://apps/ready/7");

            Assert.Equal("POST", received.Item1.HttpMethod);
            Assert.StartsWith("text/plain", received.Item1.ContentType);
            Assert.Equal("ObneZo tok1", received.Item1.Headers["Authorization"]);
            Assert.Equal("https://apps/launch?id=7", received.Item2);
            Assert.Equal("https://apps/ready/7", result);
            Assert.Null(challenge);
        }

        [Fact]
        public void PreLaunch_ReturnsAChallengeForTheService_AndRethrowsOtherFailures()
        {
            string result = "x", serviceUrl = null;
            ObneZoChallenge challenge = null;
            Serve(url => result = new AppControllerClient().PreLaunch(serviceUrl = url, "old", "https://apps/l", out challenge),
                401, "", "ObneZo realm=\"Store\", reqtokentemplate=\"http://tpl\"");
            Assert.Null(result);
            Assert.Equal("Store", challenge.Realm);
            Assert.Equal(new Uri(serviceUrl), challenge.RequestUri);

            WebException thrown = null;
            Serve(url => { try { new AppControllerClient().PreLaunch(url, "tok1", "https://apps/l", out challenge); } catch (WebException e) { thrown = e; } },
                500, "boom");
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)thrown.Response).StatusCode);
            Assert.Null(challenge);
        }
    }
}
