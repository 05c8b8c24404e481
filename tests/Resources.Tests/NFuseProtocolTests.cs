using System.Text;
using Xunit;

namespace Resources.Tests.NFuse
{
    public class NFuseProtocolTests
    {
        [Fact]
        public void AppDataRequestRoundTripsThroughTheNFuseMarshaller()
        {
            var marshaller = new NFuseProtocol.NFuseProtocolMarshaller(5, 4);
            var request = new NFuseProtocol.TRequestAppData
            {
                Scope = new NFuseProtocol.TScope { traverse = "subtree", Scope = "farm" },
                ClientName = "client & co",
                ClientType = new[] { "ica30", "rade" },
                ServerType = new[] { "all" },
                Credentials = new NFuseProtocol.TCredentials { UserName = "alice", Password = new NFuseProtocol.TPassword { encoding = "cleartext", Password = "pw" } },
            };

            string xml = marshaller.MarshallMessageUTF8(request);
            Assert.Contains("<!DOCTYPE NFuseProtocol SYSTEM \"NFuse.dtd\">", xml);
            Assert.Contains("<NFuseProtocol version=\"5.4\">", xml);

            var parsed = Assert.IsType<NFuseProtocol.TRequestAppData>(new NFuseProtocol.NFuseProtocolMarshaller().ParseXmlBytes(Encoding.UTF8.GetBytes(xml)));
            Assert.Equal("subtree", parsed.Scope.traverse);
            Assert.Equal("farm", parsed.Scope.Scope);
            Assert.Equal("client & co", parsed.ClientName);
            Assert.Equal(new[] { "ica30", "rade" }, parsed.ClientType);
            Assert.Equal("alice", parsed.Credentials.UserName);
            Assert.Equal("pw", parsed.Credentials.Password.Password);
            Assert.Equal("cleartext", parsed.Credentials.Password.encoding);
        }

        [Fact]
        public void AppDataResponseFillsNestedSettings()
        {
            const string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><!DOCTYPE NFuseProtocol SYSTEM \"NFuse.dtd\">" +
                "<NFuseProtocol version=\"5.4\"><ResponseAppData><AppDataSet><AppData><InName>Notepad</InName><Details>" +
                "<Settings appisdisabled=\"true\"><WinScale>75</WinScale><SoundType minimum=\"false\">basic</SoundType>" +
                "<SSLEnabled>true</SSLEnabled></Settings></Details></AppData></AppDataSet></ResponseAppData></NFuseProtocol>";

            var response = Assert.IsType<NFuseProtocol.TResponseAppData>(new NFuseProtocol.NFuseProtocolMarshaller().ParseXmlBytes(Encoding.UTF8.GetBytes(xml)));

            var app = response.AppDataSet[0].AppDataList[0];
            Assert.Equal("Notepad", app.InName);
            var settings = app.Details[0].Settings[0];
            Assert.True(settings.appisdisabled);
            Assert.Equal(75, settings.WinScale);
            Assert.Equal("basic", settings.SoundType.SoundType);
            Assert.Equal("true", settings.SSLEnabled);
        }

        [Fact]
        public void EachMarshallerReadsItsOwnProtocolsClasses()
        {
            var bytes = Encoding.UTF8.GetBytes("<AdminProtocol version=\"1.0\"><ResponseError><ErrorId>bad-credentials</ErrorId></ResponseError></AdminProtocol>");

            var error = Assert.IsType<AdminProtocol.TResponseError>(new AdminProtocol.AdminProtocolMarshaller().ParseXmlBytes(bytes));

            Assert.Equal("bad-credentials", error.ErrorId);
        }

        [Fact]
        public void TracedMessageHidesThePasswordButTheSentOneKeepsIt()
        {
            string traced = null;
            var request = new NFuseProtocol.TRequestValidateCredentials
            {
                Credentials = new NFuseProtocol.TCredentials { UserName = "alice", Password = new NFuseProtocol.TPassword { Password = "secret" } }
            };

            string xml = new NFuseProtocol.NFuseProtocolMarshaller().MarshallMessageUTF8(request, t => traced = t);

            Assert.Contains("secret", xml);
            Assert.DoesNotContain("secret", traced);
            Assert.Contains("<Password>******</Password>", traced);
        }
    }
}
