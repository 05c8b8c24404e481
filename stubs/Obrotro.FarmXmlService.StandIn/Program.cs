// Stands in for a farm's XML service (a broker that commands other machines, not rebuilt): a plain HTTP server on
// 127.0.0.1 answering the NFuse requests of 321's client from its own config file (users, one application, a server).
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using com.obrotro.wing.util;
using com.obrotro.xml.rt;
using NFuseProtocol;

namespace Obrotro.FarmXmlService.StandIn
{
    public static class Program
    {
        private static XElement farm;

        /// <summary>Usage: Obrotro.FarmXmlService.StandIn.exe port [farm.xml]</summary>
        public static void Main(string[] args)
        {
            farm = XElement.Load(args.Length > 1 ? args[1] : AppDomain.CurrentDomain.BaseDirectory + "farm.xml");
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/scripts/");
            listener.Start();
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    var marshaller = new NFuseProtocolMarshaller();
                    var body = new byte[context.Request.ContentLength64];
                    int read = 0;
                    while (read < body.Length) read += context.Request.InputStream.Read(body, read, body.Length - read);
                    var request = marshaller.ParseXmlBytes(body);
                    Console.WriteLine("{0} {1}", context.Request.Url.AbsolutePath, request == null ? "(unreadable)" : request.GetType().Name);
                    // Answers in the protocol version 321's client speaks (NFuseDtd 5.8).
                    var answer = Encoding.UTF8.GetBytes(new NFuseProtocolMarshaller(5, 8).MarshallMessageUTF8(Answer(request)));
                    context.Response.ContentType = "text/xml";
                    context.Response.ContentLength64 = answer.Length;
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static XmlMessage Answer(XmlMessage request)
        {
            if (request is TRequestCapabilities)
            {
                // What this stand-in serves beyond the basics: a credentials check of its own, with the user's SID.
                return new TResponseCapabilities { CapabilityId = new[] { "separate-credentials-validation", "user-identity" }.Select(id => new TCapabilityId { CapabilityId = id }).ToArray() };
            }
            if (request is TRequestServerFarmData)
            {
                return new TResponseServerFarmData { ServerFarmData = new[] { new TServerFarmData { ServerFarmName = (string)farm.Attribute("name") } } };
            }
            var credentials = request == null ? null : request.getObjectField("Credentials") as TCredentials;
            var user = FindUser(credentials);
            if (user == null)
            {
                return new TResponseError { ErrorId = credentials == null ? "bad-request" : "failed-credentials" };
            }
            var sid = new TUserIdentityInfo { ID = new[] { new TID { type = "SID", ID = (string)user.Attribute("sid") } } };
            if (request is TRequestValidateCredentials)
            {
                return new TResponseValidateCredentials { UserIdentityInfo = sid };
            }
            if (request is TRequestUserInfo)
            {
                return new TResponseUserInfo { UserIdentityInfo = sid };
            }
            if (request is TRequestAppData)
            {
                var set = new TAppDataSet();
                set.AppDataList.AddRange(farm.Elements("application").Select(app => new TAppData
                {
                    InName = (string)app.Attribute("name"),
                    FName = (string)app.Attribute("title"),
                    DataType = new TDataType { value = "app" },
                    ClientType = new[] { "ica30" }
                }));
                return new TResponseAppData { AppDataSet = new[] { set } };
            }
            if (request is TRequestAddress)
            {
                return new TResponseAddress
                {
                    ServerAddress = new[] { new TServerAddress { addresstype = "dot-port", ServerAddress = (string)farm.Attribute("server") } },
                    ServerType = "win32",
                    ClientType = "ica30",
                    Ticket = Guid.NewGuid().ToString("N").ToUpperInvariant()
                };
            }
            return new TResponseError { ErrorId = "bad-request" };
        }

        /// <summary>The user whose name (and domain, when sent) and password match the config; null otherwise.</summary>
        private static XElement FindUser(TCredentials credentials)
        {
            if (credentials == null || credentials.UserName == null || credentials.Password == null)
            {
                return null;
            }
            var name = credentials.UserName;
            var domain = credentials.Domain == null ? null : credentials.Domain.Domain;
            int at = name.IndexOf('@'), slash = name.IndexOf('\\');
            if (slash >= 0) { domain = name.Substring(0, slash); name = name.Substring(slash + 1); }
            else if (at >= 0) { name = name.Substring(0, at); }
            var password = credentials.Password.encoding == "ctx1"
                ? Encoding.UTF8.GetString(ObrotroCodec.decodeXOR(ObrotroCodec.decodeAtoP(credentials.Password.Password), 0xA5))
                : credentials.Password.Password;
            if (!string.IsNullOrEmpty(domain) && !string.Equals(domain, (string)farm.Attribute("domain"), StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return farm.Elements("user").FirstOrDefault(user =>
                string.Equals((string)user.Attribute("name"), name, StringComparison.OrdinalIgnoreCase) && (string)user.Attribute("password") == password);
        }
    }
}
