/*
 * A command-line tool with two modes chosen by flags. With -CallbackUrl it probes an
 * authentication web service through AGProbe and reports the outcome only as the process exit
 * code. Otherwise it reads -StaId, -StaUrl and -StaResultFile and posts a fixed XML ticket request
 * to the STA URL through TryResolveStaUrl. It compares the returned AuthorityID with the expected
 * id and writes a StaValidationStatus as JSON to the result file. Exit code -1 means a flag lacked
 * its value.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;

namespace Obrotro.StoreFront.RoamingSta
{
    class Program
    {
        /// <summary>
        /// Multiplied by 1000 when applied to WebRequest.Timeout, giving 5000 ms.
        /// </summary>
        private const int WebRequestTimeoutSeconds = 5; // 5 seconds => 5 * 1000 milliseconds

        /// <summary>
        /// Posted as UTF-8 text/xml by TryResolveStaUrl; only the reply's ErrorId and
        /// /TalroTo/ResponseTicket/AuthorityID are read back.
        /// </summary>
        private const string RequestTicket = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<!DOCTYPE TalroTo SYSTEM ""CtxSTA.dtd"">
<TalroTo version=""1.0"">
    <RequestTicket>
        <AllowedTicketType>STA-v4</AllowedTicketType>
        <AllowedAuthorityIDType>STA-v1</AllowedAuthorityIDType>
        <TicketData>
            <Value name=""ICAAddress""/>
            <Value name=""CGPAddress""/>
            <Value name=""XData""/>
            <Value name=""Refreshable"">false</Value>
        </TicketData>
    </RequestTicket>
</TalroTo>";


        /// <summary>
        /// Each of these is filled from the argument that follows its flag and stays null when the
        /// flag is absent.
        /// </summary>
        private string CallbackUrl { get; set; }

        private string StaId { get; set; }

        private string StaUrl { get; set; }

        private string StaResultFile { get; set; }


        public static int Main(string[] args)
        {
            // An empty argument list throws instead of returning an exit code, so the caller sees
            // an unhandled exception.
            if (args.Length == 0)
            {
                throw new ArgumentNullException("args");
            }

            // Set process-wide before any request, so both the SOAP probe and the STA POST can
            // negotiate TLS 1.0, 1.1 or 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            Program program = new Program();
            int i = Array.IndexOf(args, "-CallbackUrl");
            // The ++i in the condition moves i onto the value after the flag; if -CallbackUrl is
            // the last argument, no probe runs and control falls through to the STA mode.
            if (i > -1 && args.Length > ++i)
            {
                program.CallbackUrl = args[i];
                
                // new Uri throws on a malformed callback URL, and that exception escapes Main
                // because only the two probe exceptions are caught below.
                AGProbe tester = new AGProbe(new Uri(program.CallbackUrl));
                try
                {
                    // Empty session, user and domain are sent. Exit code 0 means the endpoint
                    // answered, 10001 means a TLS trust or secure channel failure, and 10002 means
                    // any other web failure.
                    tester.ProbeAccessInfo(string.Empty, string.Empty, string.Empty);
                    return 0;
                }
                catch (CertificateTrustException )
                {
                    return 10001;
                }
                catch (AGCommunicationException )
                {
                    return 10002;
                }
            }

            /*
             * Get other info
             */
            i = Array.IndexOf(args, "-StaId");
            if (i > -1)
            {
                // Same ++i pattern, but here a flag given as the last argument is an error, unlike
                // -CallbackUrl.
                if (args.Length > ++i)
                {
                    program.StaId = args[i];
                }
                else
                {
                    Console.Error.WriteLine("No StaId specified.");
                    return -1;
                }
            }

            i = Array.IndexOf(args, "-StaUrl");
            if (i > -1)
            {
                if (args.Length > ++i)
                {
                    program.StaUrl = args[i];
                }
                else
                {
                    Console.Error.WriteLine("No StaUrl specified.");
                    return -1;
                }
            }

            i = Array.IndexOf(args, "-StaResultFile");
            if (i > -1)
            {
                if (args.Length > ++i)
                {
                    program.StaResultFile = args[i];
                }
                else
                {
                    Console.Error.WriteLine("No StaResultFile specified.");
                    return -1;
                }
            }

            string staAuthority;
            string errorCode;
            // StaUrl must be set, because TryResolveStaUrl throws on null before its try block.
            // StaId may be null, which makes any returned authority acceptable.
            bool result = program.TryResolveStaUrl(
                program.StaUrl,
                program.StaId,
                out staAuthority,
                out errorCode);

            // ResultCode is "Success" on a match. On failure it takes the server's ErrorId text,
            // "Unknown Error", "AuthorityId Mismatch" or an exception message.
            Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.StaValidationStatus validationStatus = new Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.StaValidationStatus(
                program.StaUrl,
                program.StaId,
                staAuthority,
                result)
            {
                ResultCode = result ? "Success" : errorCode
            };

            // FileMode.Create overwrites an existing result file; without -StaResultFile the path
            // is null and the FileStream constructor throws.
            using (FileStream stream = new FileStream(program.StaResultFile, FileMode.Create))
            {
                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.StaValidationStatus));
                json.WriteObject(stream, validationStatus);
            }

            // Returned whenever the JSON was written, whatever the validation outcome, so callers
            // must read ResultCode.
            return 0;
        }

        /// <summary>
        /// Tries to resolve an Sta Url, ensuring that the server returns an authority id matching the expectedAuthority.
        /// If the staUrl is resolvable and the authority matches, then return true, otherwise return false.
        /// 
        /// A blank staAuthority is a match if no expectedAuthority is supplied.
        /// </summary>
        /// <param name="staUrl">The absolute server url.</param>
        /// <param name="expectedAuthority">The expected authority of the sta server. This may be blank.</param>
        /// <param name="staAuthority">The returned server authority id.</param>
        /// <param name="errorCode">The returned error code. This could be blank, but will indicate why the sta probe failed</param>
        /// <returns>True if the probable succeeded.</returns>
        private bool TryResolveStaUrl(string staUrl, string expectedAuthority, out string staAuthority, out string errorCode)
        {
            if (staUrl == null)
            {
                throw new ArgumentNullException("staUrl");
            }

            // Cleared first so that every false return leaves it null except the mismatch path,
            // where it keeps the server's id.
            staAuthority = null;

            try
            {
                WebRequest request = WebRequest.Create(staUrl);
                request.Method = "POST";
                
                byte[] requestData = Encoding.UTF8.GetBytes(RequestTicket);

                request.ContentType = "text/xml";
                request.ContentLength = requestData.Length;
                request.Timeout = WebRequestTimeoutSeconds * 1000;
                
                // The whole body is written and the stream closed before GetResponse, matching the
                // ContentLength fixed above.
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(requestData, 0, requestData.Length);
                requestStream.Close();

                // Non-success HTTP statuses, timeouts and connection failures throw here and land
                // in the catch, whose errorCode becomes the exception message.
                WebResponse response = request.GetResponse();

                Stream stream = response.GetResponseStream();

                if (stream != null)
                {
                    XmlParserContext parserContext = new XmlParserContext(null,
                                                                          null,
                                                                          null,
                                                                          XmlSpace.None);

                    // Parses the body as a whole document, with a parser context that carries no
                    // name table, namespace manager or base URI.
                    XmlTextReader reader = new XmlTextReader(stream, XmlNodeType.Document, parserContext);

                    //Someone might point this implementation to a malicious URL
                    // - Use an empty resolver to reject all external DTD's
                    reader.XmlResolver = new EmptyResolver();

                    var xmlDoc = new XmlDocument();
                    xmlDoc.Load(reader);

                    // An ErrorId anywhere in the reply wins over any AuthorityID; only the first
                    // one's text is reported.
                    XmlNodeList errors = xmlDoc.GetElementsByTagName("ErrorId");
                    if (errors.Count > 0)
                    {
                        errorCode = errors[0].InnerText;

                        System.Diagnostics.Trace.WriteLine(string.Format(
                            "StaManagement::TryResolveStaUrl: The sta server {0} returned an error. {1}.",
                            staUrl, errorCode));

                        return false;
                    }

                    XmlNode rt = xmlDoc.SelectSingleNode("/TalroTo/ResponseTicket");
                    if (rt != null)
                    {
                        XmlNode authid = xmlDoc.SelectSingleNode("/TalroTo/ResponseTicket/AuthorityID");
                        if (authid != null)
                        {
                            staAuthority = authid.InnerText;

                            // Example: expected "sta01" and server "STA01" match because case is
                            // ignored. Expected null with server "STA01" does not match but still
                            // returns true.
                            bool matches = string.Equals(expectedAuthority, staAuthority, StringComparison.OrdinalIgnoreCase);

                            // Set even when true is returned because out parameters must be
                            // assigned; Main replaces it with "Success" in that case.
                            errorCode = "AuthorityId Mismatch";

                            /*
                             * If an expected authority ID is not supplied we are just probing the url.
                             * Therefore, we should not fail under this condition.
                             */
                            return (matches || string.IsNullOrEmpty(expectedAuthority));
                        }
                    }

                }

                // Reached when the body is missing or the reply lacks
                // /TalroTo/ResponseTicket/AuthorityID.
                System.Diagnostics.Trace.WriteLine(string.Format(
                    "StaManagement::TryResolveStaUrl: Null response from sta server {0}.",
                    staUrl));

                errorCode = "Unknown Error";

                return false;
            }
            catch (Exception e)
            {
                // Catches everything from request creation onward, including invalid URLs,
                // timeouts, HTTP errors and XML parse errors.
                System.Diagnostics.Trace.WriteLine(string.Format(
                    "StaManagement::TryResolveStaUrl: An http error occurred contacting the sta server {0}. {1}",
                    staUrl, e));

                errorCode = e.Message;

                return false;
            }
        }

        /// <summary>
        /// GetEntity returns an empty stream for any external resource, so the DOCTYPE's system id
        /// loads no declarations. ResolveUri returns a fixed localhost URI whatever it is given,
        /// and supplied credentials are discarded.
        /// </summary>
        private class EmptyResolver : XmlResolver
        {
            public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
            {
                return new MemoryStream();
            }

            public override Uri ResolveUri(Uri baseUri, string relativeUri)
            {
                return new Uri("http://localhost");
            }

            public override ICredentials Credentials
            {
                set
                {
                }
            }
        }
    }
}
