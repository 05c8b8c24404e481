/*
 * Checks a credential by walking the token chain an upload would use. It exchanges the user name
 * and password for an identity token over HTTP, then exchanges that for an upload grant token,
 * then exchanges the grant for an upload token. Each step runs only if the previous one returned
 * Valid with a token. The first failing step decides the result: Invalid for a rejected login, or
 * Incomplete with a message for anything else. The grant and upload tokens made during the test
 * are revoked before the status and the message are written to the pipeline.
 */
using System.Management.Automation;
using Telemetry;
using Telemetry.Resource;
using System.IO;
using System.Net;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;

namespace TelemetryModule.Commands
{
    [Cmdlet(VerbsDiagnostic.Test, "ObrotroCallHomeUploadCredentials")]
    public class TestObrotroCallHomeUploadCredentials : PSCmdlet
    {
        /// <summary>
        /// Property that sets Credential parameter.
        /// </summary>
        [Parameter(
              Mandatory = true,
              Position = 1,
              ValueFromPipeline = true,
              ValueFromPipelineByPropertyName = true)]
        public PSCredential Credential { get; set; }

        protected override void ProcessRecord()
        {
            // This replaces the AppDomain-wide protocol setting, so it affects every later
            // ServicePointManager connection in the process, not only this test.
            System.Net.ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls11
                            | SecurityProtocolType.Tls12);
            ObrotroCallHomeUploadCredentialsStatus result;
            string identityToken = null;
            string rttfToken = null;
            string mbaToken = null;
            string incompleteMessage = string.Empty;
            if (Credential != null)
            {
                result = VerifyIdentityToken(Credential, ref identityToken, ref incompleteMessage);
            }
            else
            {
                throw new PSArgumentNullException("Credential");
            }

            // Each exchange feeds the next: identity to upload grant, then upload grant to upload.
            // A failure leaves the later tokens null.
            if (result == ObrotroCallHomeUploadCredentialsStatus.Valid && identityToken != null)
            {
                result = VerifyRTTFToken(identityToken, TokenTypeEnum.Identity, TokenTypeEnum.UploadGrant, ref rttfToken, ref incompleteMessage);
                if (result == ObrotroCallHomeUploadCredentialsStatus.Valid && rttfToken != null)
                {
                    result = VerifyRTTFToken(rttfToken, TokenTypeEnum.UploadGrant, TokenTypeEnum.Upload, ref mbaToken, ref incompleteMessage);
                }
            }

            try
            {
                // Revoke all test tokens
                if (mbaToken != null)
                {
                    TelemetryCoordinator.RevokeToken(mbaToken);
                }
                if (rttfToken != null)
                {
                    TelemetryCoordinator.RevokeToken(rttfToken);
                }

                // Two objects are written: the status, then the message. The message stays an
                // empty string unless a step set it.
                this.WriteObject(result);
                this.WriteObject(incompleteMessage);
            }
            catch (Exception ex)
            {
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                ErrorRecord er = new ErrorRecord(ex, null,
                           ErrorCategory.InvalidData,
                           null)
                { ErrorDetails = new ErrorDetails(ex.Message) };
                this.WriteError(er);
            }
            base.ProcessRecord();
        }

        private ObrotroCallHomeUploadCredentialsStatus VerifyIdentityToken(PSCredential Credential, ref string identityToken, ref string incompleteMessage)
        {
            // Posts the credential as JSON to the configured auth URL and expects a JSON object
            // with a "token" field in reply.
            HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(new Uri(Configuration.Current.CisAuthUrl));

            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";
            // Sends the body right away instead of waiting for a 100-Continue reply.
            httpWebRequest.ServicePoint.Expect100Continue = false;

            string userName = Credential.UserName.Trim();
            if (this.CommandRuntime.Host.Version.Major <= 2)
            {
                if (userName.StartsWith("/") || userName.StartsWith("\\"))
                {
                    userName = userName.Substring(1);
                }
            }

            Dictionary<string, object> credentialsDictionary = new Dictionary<string, object>()
            {
                {"username", userName},
                {"password", Credential.GetNetworkCredential().Password}
            };

            JavaScriptSerializer jss = new JavaScriptSerializer();
            byte[] requestBody = Encoding.UTF8.GetBytes(jss.Serialize(credentialsDictionary));

            // ContentLength must be set before the request stream is opened and written.
            httpWebRequest.ContentLength = requestBody.Length;
            HttpWebResponse webResponse;
            try
            {
                using (Stream reqStream = httpWebRequest.GetRequestStream())
                {
                    reqStream.Write(requestBody, 0, requestBody.Length);
                }

                webResponse = httpWebRequest.GetResponse() as HttpWebResponse;
            }
            catch (WebException ex)
            {
                // Failures with no HTTP response, such as DNS or connection errors, count as
                // Incomplete and carry the exception message.
                if (ex.Status != WebExceptionStatus.ProtocolError)
                {
                    incompleteMessage = ex.Message;
                    return ObrotroCallHomeUploadCredentialsStatus.Incomplete;
                }

                webResponse = ex.Response as HttpWebResponse;

                // Only 403 marks the credential Invalid. Other HTTP error statuses fall through,
                // and their body is read like a success.
                if (webResponse != null && webResponse.StatusCode == HttpStatusCode.Forbidden)
                {
                    return ObrotroCallHomeUploadCredentialsStatus.Invalid;
                }
            }

            if ( webResponse == null)                       
            {
                incompleteMessage = "HttpWebResponse is null"; 
                return ObrotroCallHomeUploadCredentialsStatus.Incomplete; 
            }   

            Stream streamResponse = webResponse.GetResponseStream();     

            if (streamResponse == null)                                 
            {                                                             
                incompleteMessage = "HttpWebResponse stream is null";  
                return ObrotroCallHomeUploadCredentialsStatus.Incomplete;   
            }                                                          

            using (StreamReader responseReader = new StreamReader(streamResponse))
            {
                Dictionary<string, object> responseDictionary = (Dictionary<string, object>)jss.DeserializeObject(responseReader.ReadToEnd());
                // The result is Valid only if the body has a "token" key; otherwise it is
                // Incomplete.
                if (responseDictionary.ContainsKey("token"))    // try to get token
                {
                    identityToken = (string)responseDictionary["token"];
                }
                else
                {
                    incompleteMessage = "Invalid data in HttpResponse"; 
                    return ObrotroCallHomeUploadCredentialsStatus.Incomplete;
                }
            }

            return ObrotroCallHomeUploadCredentialsStatus.Valid;
        }

        /// <summary>
        /// Exchanges token of tokenType for a targetTokenType token. Any exception becomes
        /// Incomplete with its message, so a rejected grant is never reported as Invalid at this
        /// stage.
        /// </summary>
        private ObrotroCallHomeUploadCredentialsStatus VerifyRTTFToken(string token, TokenTypeEnum tokenType, TokenTypeEnum targetTokenType, ref string newToken, ref string incompleteMessage)
        {
            try
            {
                newToken = TelemetryCoordinator.NewCISToken(token, tokenType, targetTokenType);
                return ObrotroCallHomeUploadCredentialsStatus.Valid;
            }
            catch (Exception e)
            {
                incompleteMessage = e.Message;
                return ObrotroCallHomeUploadCredentialsStatus.Incomplete;
            }
            
        } 
    }
}
