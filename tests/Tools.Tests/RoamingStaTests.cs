using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
using Obrotro.StoreFront.RoamingSta;
using Xunit;

namespace Tools.Tests.RoamingSta
{
    /// <summary>
    /// Runs Obrotro.StoreFront.RoamingSta through its Main against a ticket authority or gateway
    /// served by an HttpListener on 127.0.0.1.
    /// </summary>
    public class RoamingStaTests : IDisposable
    {
        const string Ticket = "<?xml version=\"1.0\"?><!DOCTYPE TalroTo SYSTEM \"CtxSTA.dtd\"><TalroTo version=\"1.0\"><ResponseTicket>{0}</ResponseTicket></TalroTo>";

        readonly HttpListener listener = new HttpListener();
        readonly string url;
        readonly string resultFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        string requestBody;

        public RoamingStaTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
        }

        public void Dispose()
        {
            listener.Close();
            File.Delete(resultFile);
        }

        static int Main(params string[] args) =>
            (int)typeof(AGException).Assembly.GetType("Obrotro.StoreFront.RoamingSta.Program").GetMethod("Main").Invoke(null, new object[] { args });

        // Answers the next request with the given status and body.
        Task Serve(int status, string body, string contentType = "text/xml") => Task.Run(() =>
        {
            var context = listener.GetContext();
            using (var reader = new StreamReader(context.Request.InputStream))
                requestBody = reader.ReadToEnd();
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        });

        StaValidationStatus Check(params string[] args)
        {
            Assert.Equal(0, Main(args));
            using (var file = File.OpenRead(resultFile))
                return (StaValidationStatus)new DataContractJsonSerializer(typeof(StaValidationStatus)).ReadObject(file);
        }

        [Fact]
        public async Task WritesTheAuthorityTheServerReports()
        {
            var served = Serve(200, string.Format(Ticket, "<Ticket>T1</Ticket><AuthorityID>STA01</AuthorityID>"));

            var status = Check("-StaId", "sta01", "-StaUrl", url + "Scripts/sta.dll", "-StaResultFile", resultFile);

            await served;
            Assert.Contains("<AllowedTicketType>STA-v4</AllowedTicketType>", requestBody);
            Assert.True(status.IsValid);
            Assert.Equal("Success", status.ResultCode);
            Assert.Equal("STA01", status.DetectedStaAuthorityId);
            Assert.Equal("sta01", status.ConfigurationStaAuthorityId);
            Assert.Equal(url + "Scripts/sta.dll", status.StaUrl);
        }

        [Theory]
        [InlineData("STA02", 200, "<AuthorityID>STA01</AuthorityID>", false, "AuthorityId Mismatch", "STA01")]
        [InlineData(null, 200, "<AuthorityID>STA01</AuthorityID>", true, "Success", "STA01")]
        [InlineData("STA01", 200, "<ErrorId>bad-request</ErrorId><AuthorityID>STA01</AuthorityID>", false, "bad-request", null)]
        [InlineData("STA01", 200, "<Ticket>T1</Ticket>", false, "Unknown Error", null)]
        [InlineData("STA01", 500, "", false, "(500)", null)]
        public async Task ReportsWhyTheAuthorityFails(string expected, int httpStatus, string ticket, bool valid, string code, string detected)
        {
            var served = Serve(httpStatus, string.Format(Ticket, ticket));
            var args = expected == null
                ? new[] { "-StaUrl", url, "-StaResultFile", resultFile }
                : new[] { "-StaId", expected, "-StaUrl", url, "-StaResultFile", resultFile };

            var status = Check(args);

            await served;
            Assert.Equal(valid, status.IsValid);
            Assert.Contains(code, status.ResultCode);
            Assert.Equal(detected, status.DetectedStaAuthorityId);
        }

        [Fact]
        public async Task ProbesTheGateway()
        {
            var served = Serve(200,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                "<GetAccessInformationResponse xmlns=\"http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0\"><GetAccessInformationResult><StatusCode>0</StatusCode></GetAccessInformationResult></GetAccessInformationResponse>" +
                "</soap:Body></soap:Envelope>", "text/xml; charset=utf-8");

            Assert.Equal(0, Main("-CallbackUrl", url + "AuthService.asmx", "-StaId", "ignored"));

            await served;
            Assert.Contains("GetAccessInformation", requestBody);
            Assert.False(File.Exists(resultFile));
        }

        [Fact]
        public async Task GatewayFailuresBecomeExitCodes()
        {
            var served = Serve(404, "");
            Assert.Equal(10002, Main("-CallbackUrl", url + "AuthService.asmx"));
            await served;

            listener.Close();
            Assert.Equal(10002, Main("-CallbackUrl", url + "AuthService.asmx"));
        }

        [Theory]
        [InlineData("-StaUrl", "http://127.0.0.1:1/", "-StaId")]
        [InlineData("-StaId", "a", "-StaUrl")]
        [InlineData("-StaId", "a", "-StaUrl", "http://127.0.0.1:1/", "-StaResultFile")]
        public void RefusesAnOptionWithoutValue(params string[] args)
        {
            var error = new StringWriter();
            var old = Console.Error;
            Console.SetError(error);
            try
            {
                Assert.Equal(-1, Main(args));
            }
            finally
            {
                Console.SetError(old);
            }
            Assert.StartsWith("No " + args[args.Length - 1].Substring(1) + " specified.", error.ToString());
        }
    }
}
