using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Ticketing.Api;
using Xunit;

namespace Cloud.Tests.TicketingApi
{
    public class ObrotroCloudServicesTicketingApiTests : IDisposable
    {
        private readonly RecordingServer server = new RecordingServer();
        private readonly TicketingClient client;

        public ObrotroCloudServicesTicketingApiTests()
        {
            client = new TicketingClient(server.BaseUri);
        }

        public void Dispose()
        {
            client.Dispose();
            server.Dispose();
        }

        [Fact]
        public async Task AddTicket_PostsModelUnderCustomer_AndReadsResult()
        {
            server.Answer(200, "OK", "{\"Id\":\"t1\",\"Customer\":\"c1\",\"Type\":2,\"Tag\":\"web\",\"IsRefreshable\":true}");
            var model = new AddTicketModel
            {
                Id = "t1", Type = TicketType.SingleUse, Tag = "web", Lifetime = 60, IsRefreshable = true,
                DataItems = new[] { new TicketDataItemModel { Name = "user", Value = "alice" } }
            };

            var result = await client.AddTicketAsync("c1", model);

            var request = Assert.Single(server.Requests);
            Assert.Equal("POST", request.Method);
            Assert.Equal("/api/c1/tickets", request.Url);
            Assert.Contains("\"Id\":\"t1\"", request.Body);
            Assert.Contains("\"Type\":2", request.Body);
            Assert.Contains("\"Name\":\"user\"", request.Body);
            Assert.Equal("t1", result.Id);
            Assert.Equal("c1", result.Customer);
            Assert.Equal(TicketType.SingleUse, result.Type);
            Assert.True(result.IsRefreshable);
        }

        [Fact]
        public async Task AddTicket_InvalidModel_FailsBeforeAnyRequest()
        {
            var noType = await Assert.ThrowsAsync<ArgumentException>(() => client.AddTicketAsync(new AddTicketModel { Id = "t1" }));
            Assert.Equal("model.Type", noType.ParamName);
            Assert.StartsWith("Ticket type is not set or is invalid.", noType.Message);

            var noId = await Assert.ThrowsAnyAsync<ArgumentException>(() => client.AddTicketAsync(new AddTicketModel { Type = TicketType.LongLived }));
            Assert.Equal("model.Id", noId.ParamName);
            await Assert.ThrowsAsync<ArgumentNullException>(() => client.AddTicketAsync(null));
            Assert.Empty(server.Requests);
        }

        [Fact]
        public async Task GetTicket_SendsEncodedIdAsQuery_ForRequestingCustomer()
        {
            server.Answer(200, "OK", "{\"Id\":\"a b/c\",\"Type\":1,\"DataItems\":[{\"Name\":\"user\",\"Value\":\"alice\"}]}");

            var result = await client.GetTicketAsync("a b/c");

            var request = Assert.Single(server.Requests);
            Assert.Equal("GET", request.Method);
            Assert.Equal("/api/tickets?id=a+b%2Fc", request.Url);
            Assert.Equal(TicketType.LongLived, result.Type);
            Assert.Equal("alice", Assert.Single(result.DataItems).Value);
        }

        [Fact]
        public async Task RefreshTicket_PutsUnderCustomer_AndReadsResult()
        {
            server.Answer(200, "OK", "{\"Id\":\"t1\",\"Customer\":\"c1\",\"Type\":1,\"ExpirationTime\":\"2030-01-02T03:04:05\"}");

            var result = await client.RefreshTicketAsync("c1", "t1", CancellationToken.None);

            var request = Assert.Single(server.Requests);
            Assert.Equal("PUT", request.Method);
            Assert.Equal("/api/c1/tickets?id=t1", request.Url);
            Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), result.ExpirationTime);
        }

        [Fact]
        public async Task RemoveTicket_Deletes_AndTurnsAFailedStatusIntoTicketingException()
        {
            server.Answer(204, "No Content", "");
            await client.RemoveTicketAsync("t1");
            Assert.Equal("DELETE", server.Requests[0].Method);
            Assert.Equal("/api/tickets?id=t1", server.Requests[0].Url);

            server.Answer(404, "Ticket Missing", "no such ticket");
            var error = await Assert.ThrowsAsync<TicketingException>(() => client.RemoveTicketAsync("c1", "t2", CancellationToken.None));
            Assert.Equal("/api/c1/tickets?id=t2", server.Requests[1].Url);
            Assert.Equal("Ticket Missing", error.Message);
            Assert.Equal("no such ticket", error.Detail);
            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
        }

        [Fact]
        public async Task Ping_ReadsTheBody_AndAnswersFalseOnAFailedStatus()
        {
            server.Answer(200, "OK", "true");
            Assert.True(await client.PingAsync());
            Assert.Equal("/api/ping", server.Requests[0].Url);

            server.Answer(200, "OK", "false");
            Assert.False(await client.PingAsync("c1"));
            Assert.Equal("/api/c1/ping", server.Requests[1].Url);

            server.Answer(401, "Unauthorized", "not allowed");
            Assert.False(await client.PingAsync("c1", CancellationToken.None));
        }

        [Fact]
        public async Task EmptyCustomerOrId_IsRejected_WithoutARequest()
        {
            // The plain overloads throw at once; the cancellable ones fault their task.
            Assert.IsType<ArgumentException>(Record.Exception(() => { client.GetTicketAsync("", "t1"); }));
            await Assert.ThrowsAsync<ArgumentException>(() => client.RemoveTicketAsync("", "t1", CancellationToken.None));
            await Assert.ThrowsAsync<ArgumentException>(() => client.RefreshTicketAsync(""));
            Assert.Empty(server.Requests);
        }
    }
}
