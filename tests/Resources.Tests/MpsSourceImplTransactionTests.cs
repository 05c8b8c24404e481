using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient;
using com.obrotro.wing.core.xmlclient.transactions.nfuse;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using Xunit;

namespace Resources.Tests.Wing
{
    /// <summary>
    /// The farms' XML client (321) against an in-process XML service on a free port of this machine.
    /// </summary>
    public class MpsSourceImplTransactionTests : IDisposable
    {
        private const string Head = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><!DOCTYPE NFuseProtocol SYSTEM \"NFuse.dtd\"><NFuseProtocol version=\"5.4\">";
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> requests = new List<string>();
        private readonly int port;
        /// <summary>The answer to each kind of request, by the request's element name.</summary>
        private readonly Dictionary<string, string> answers = new Dictionary<string, string>();

        public MpsSourceImplTransactionTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            try
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    string request;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        request = reader.ReadToEnd();
                    }
                    lock (requests) requests.Add(context.Request.Url.AbsolutePath + " " + request);
                    var answer = answers.First(a => request.Contains("<" + a.Key)).Value;
                    var body = Encoding.UTF8.GetBytes(Head + answer + "</NFuseProtocol>");
                    context.Response.ContentType = "text/xml";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // the listener was closed
            }
        }

        private MPSServiceImpl Service()
        {
            var config = new MPSConnectionConfig("farm") { Transport = XMLServiceTransport.HTTP, Address = new ServiceAddress("127.0.0.1", port) };
            return new MPSServiceImpl(config);
        }

        private static IOConfig IoConfig()
        {
            return new IOConfig(5000, 5000, 1, false, 0, null);
        }

        private static AccessToken User()
        {
            return new UserDomainPasswordCredentials("alice", "CORP", "secret");
        }

        [Fact]
        public void LogoffSendsTheUsersCredentialsDeviceAndTicketsToTheNFuseScript()
        {
            answers["RequestLogoffUserSessions"] = "<ResponseLogoffUserSessions/>";
            var transaction = new LogoffTransaction(IoConfig(), Service(), User(), "device-1", "client-1", "ica30", "all")
            {
                TicketsAndTagsToInvalidate = new List<TicketData> { new TicketData { Ticket = "T1", Tag = "tag1" } }
            };

            transaction.Transact();

            var request = Assert.Single(requests);
            Assert.StartsWith("/scripts/wpnbr.dll <?xml", request);
            Assert.Contains("<RequestLogoffUserSessions>", request);
            Assert.Contains("<UserName>alice</UserName>", request);
            Assert.Contains("<DeviceId>device-1</DeviceId>", request);
            Assert.Contains("<ClientType>ica30</ClientType>", request);
            Assert.Contains("<Ticket tag=\"tag1\">T1</Ticket>", request);
        }

        [Fact]
        public void ReconnectListsTheUsersSessionsAndFlagsAnErrorBesideThemAsPartialFailure()
        {
            answers["RequestReconnectSessionData"] = "<ResponseReconnectSessionData><ErrorId>unspecified</ErrorId><AppDataSet><AppData>" +
                "<InName>Notepad</InName><FName>Notepad</FName><ServerType>win32</ServerType><HostId type=\"ipv4\">10.1.2.3</HostId>" +
                "<SessionId>42</SessionId></AppData></AppDataSet></ResponseReconnectSessionData>";
            var transaction = new ReconnectTransaction(IoConfig(), Service(), User(), "device-1", "client-1", "ica30", "all", true, false);

            transaction.Transact();

            Assert.Contains("<SessionType>active</SessionType>", requests.Single());
            var session = Assert.Single(transaction.ReconnectAppData);
            Assert.Equal("Notepad", session.AppName);
            Assert.Equal("42", session.SessionId);
            Assert.True(transaction.WorkspaceControlPartialFailure);
        }

        [Fact]
        public void ReconnectRaisesAnErrorThatCameWithoutSessions()
        {
            answers["RequestReconnectSessionData"] = "<ResponseReconnectSessionData><ErrorId>not-trusted</ErrorId></ResponseReconnectSessionData>";
            var transaction = new ReconnectTransaction(IoConfig(), Service(), User(), "device-1", "client-1", "ica30", "all", false, false);

            var error = Assert.Throws<TransactionStatusException>(() => transaction.Transact());

            Assert.True(error.isEqual("WorkspaceControlNotTrusted"));
            Assert.Empty(transaction.ReconnectAppData);
            error.logException(transaction); // the error's message template must exist for the log
            Assert.Same(transaction, error.FailedTransaction);
        }

        [Fact]
        public void TicketIsIssuedForTheUserOfTheToken()
        {
            answers["RequestTicket"] = "<ResponseTicket><Ticket>ABCDEF</Ticket></ResponseTicket>";
            var transaction = new TicketTransaction(IoConfig(), Service())
            {
                AccessToken = User(), TicketType = "CtxLogon", TicketTag = "tag1", TimeToLive = 200, LaunchReference = "ref1"
            };

            transaction.Transact();

            Assert.Contains("<TimetoLive>200</TimetoLive>", requests.Single());
            Assert.Equal("ABCDEF", transaction.Ticket.TicketValue);
            Assert.Equal("alice", transaction.Ticket.AccountIdentity.getAccount());
        }

        [Fact]
        public void AddressRetryRequiredCarriesTheRetryKeyAndAtLeastTheDefaultDelay()
        {
            answers["RequestCapabilities"] = "<ResponseCapabilities></ResponseCapabilities>";
            answers["RequestAddress"] = "<ResponseAddress><ErrorId>retry-required</ErrorId><RetryDelayHint>0</RetryDelayHint>" +
                "<RetryKey>key-7</RetryKey></ResponseAddress>";
            var transaction = new AddressTransaction(IoConfig(), Service(), "dot")
            {
                NameToResolve = "Notepad", LaunchOverride = new com.obrotro.wing.LaunchOverride { AccessToken = User() }
            };

            var error = Assert.Throws<TransactionStatusException>(() => transaction.Transact());

            Assert.True(error.isEqual("RetryRequired"));
            Assert.Equal("key-7", error.getProperty("RetryKey"));
            Assert.Equal(5, error.getProperty("RetryDelayHint"));
        }
    }
}
