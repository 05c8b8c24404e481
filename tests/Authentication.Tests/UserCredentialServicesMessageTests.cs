using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Obrotro.Authentication.UserCredentialServices;
using Xunit;

namespace Authentication.Tests.UserCredentialServices
{
    /// <summary>
    /// The named pipe messages of part 004: framing, wire format and faults.
    /// </summary>
    public class NamedPipeMessageTests
    {
        [Fact]
        public async Task MessagesSentBackToBackOverANamedPipeComeBackAsTheirOwnTypes()
        {
            var pipeName = "ucs004-" + Guid.NewGuid().ToString("N");
            using (var server = new NamedPipeServerStream(pipeName, PipeDirection.In))
            using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                var accept = Task.Run(() => server.WaitForConnection());
                client.Connect(10000);
                await accept;

                new NopMessage().Serialize(client);
                new RequestSmartcardHandleMessage { CertificateThumbprint = "AB12", ProcessId = 4242, ProcessName = "wfshell", UcsAddress = "fas1.example", SmartcardHandle = "h\u00e9", Error = RequestSmartcardHandleMessage.ErrorCode.AccessDenied }.Serialize(client);
                new InitializeSmartcardSessionMessage { CertificateThumbprint = "CD34", ProcessId = 7, ProcessName = "p", ProcessSecret = -5 }.Serialize(client);
                new GetSmartcardCertificateMessage { ProcessSecret = 9, Certificate = new byte[] { 1, 2, 3 } }.Serialize(client);
                new PerformSmartcardSignMessage { ProcessSecret = 10, HashToSign = new byte[5000], HashType = 32772, SignedData = new byte[] { 7 } }.Serialize(client);
                new PerformSmartcardDecryptMessage { ProcessSecret = 11, DataToDecrypt = new byte[] { 8, 9 }, DecryptedData = new byte[] { 10 } }.Serialize(client);
                client.Flush();
                client.Dispose();

                Assert.IsType<NopMessage>(NamedPipeMessage.Deserialize(server));

                var handle = Assert.IsType<RequestSmartcardHandleMessage>(NamedPipeMessage.Deserialize(server));
                Assert.Equal(new object[] { "AB12", 4242, "wfshell", "fas1.example", "h\u00e9", RequestSmartcardHandleMessage.ErrorCode.AccessDenied },
                             new object[] { handle.CertificateThumbprint, handle.ProcessId, handle.ProcessName, handle.UcsAddress, handle.SmartcardHandle, handle.Error });

                var session = Assert.IsType<InitializeSmartcardSessionMessage>(NamedPipeMessage.Deserialize(server));
                Assert.Equal(new object[] { "CD34", 7, "p", -5 }, new object[] { session.CertificateThumbprint, session.ProcessId, session.ProcessName, session.ProcessSecret });

                var certificate = Assert.IsType<GetSmartcardCertificateMessage>(NamedPipeMessage.Deserialize(server));
                Assert.Equal(9, certificate.ProcessSecret);
                Assert.Equal(new byte[] { 1, 2, 3 }, certificate.Certificate);

                var sign = Assert.IsType<PerformSmartcardSignMessage>(NamedPipeMessage.Deserialize(server));
                Assert.Equal(5000, sign.HashToSign.Length);
                Assert.Equal(32772, sign.HashType);
                Assert.Equal(new byte[] { 7 }, sign.SignedData);

                var decrypt = Assert.IsType<PerformSmartcardDecryptMessage>(NamedPipeMessage.Deserialize(server));
                Assert.Equal(11, decrypt.ProcessSecret);
                Assert.Equal(new byte[] { 8, 9 }, decrypt.DataToDecrypt);
                Assert.Equal(new byte[] { 10 }, decrypt.DecryptedData);

                Assert.Equal(-1, server.ReadByte());
            }
        }

        [Fact]
        public void WireFormatIsBigEndianWithUtf16StringsEndedByTwoZeroBytes()
        {
            var stream = new MemoryStream();
            new InitializeSmartcardSessionMessage { CertificateThumbprint = "A\u0102", ProcessId = 258, ProcessName = null, ProcessSecret = -2 }.Serialize(stream);

            Assert.Equal(new byte[]
            {
                0, 0, 0, 2,             // message id
                0, 0x41, 1, 2, 0, 0,    // "A\u0102"
                0, 0, 1, 2,             // 258
                0, 0,                   // null string
                0xFF, 0xFF, 0xFF, 0xFE  // -2
            }, stream.ToArray());

            stream = new MemoryStream();
            new GetSmartcardCertificateMessage { ProcessSecret = 1, Certificate = null }.Serialize(stream);
            Assert.Equal(new byte[] { 0, 0, 0, 3, 0, 0, 0, 1, 0, 0, 0, 0 }, stream.ToArray());

            stream.Position = 0;
            var read = (GetSmartcardCertificateMessage)NamedPipeMessage.Deserialize(stream);
            Assert.Empty(read.Certificate);
        }

        [Theory]
        [InlineData(new byte[] { 0, 0, 0, 6 }, "Unknown message 6")]
        [InlineData(new byte[] { 0, 0 }, "Unexpected end of stream")]
        [InlineData(new byte[] { 0, 0, 0, 1, 0, 0x41 }, "Unexpected end of stream")]
        [InlineData(new byte[] { 0, 0, 0, 3, 0, 0, 0, 1, 0, 0, 0, 4, 1, 2 }, "Unexpected end of stream")]
        [InlineData(new byte[] { 0, 0, 0, 3, 0, 0, 0, 1, 0xFF, 0xFF, 0xFF, 0xFF }, "Invalid array length -1")]
        public void MalformedInputIsRejected(byte[] wire, string message)
        {
            var error = Assert.Throws<Exception>(() => NamedPipeMessage.Deserialize(new MemoryStream(wire)));
            Assert.Equal(message, error.Message);
        }

        [Fact]
        public void StringWithEmbeddedNullCannotBeSent()
        {
            var message = new RequestSmartcardHandleMessage { CertificateThumbprint = "A\0B" };
            var error = Assert.Throws<Exception>(() => message.Serialize(new MemoryStream()));
            Assert.Equal("String contains embedded null", error.Message);
        }
    }
}
