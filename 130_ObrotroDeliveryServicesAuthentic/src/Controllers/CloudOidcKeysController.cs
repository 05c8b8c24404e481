/*
 * Publishes the issuing token service's relying-party signing certificate as a JSON Web Key Set.
 * The constructor looks up the protocol choices manager and, only when every link down to the
 * certificate exists, adds one key built from that certificate; otherwise the set stays empty.
 * Jwks serves the set as application/json, and ToJson turns the field into text with the data
 * contract JSON serializer.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using JsonWebKey = Obrotro.DeliveryServices.Authentication.OpenIDConnect.Discovery.JsonWebKey;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Controllers
{
    [ValidateInput(false)]
    [SessionState(System.Web.SessionState.SessionStateBehavior.Required)]
    public class CloudOidcKeysController : BaseMvcController
    {
        /// <summary>
        /// Starts with an empty list so that ToJson writes an empty list rather than null when no
        /// certificate is configured.
        /// </summary>
        private readonly JsonWebKeys _keys = new JsonWebKeys { Keys = new List<JsonWebKey>() };

        public CloudOidcKeysController()
        {
            var manager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            // Each link is checked because GetInstanceOrDefault may give null and any part of the
            // configuration may be unset; failing any check just leaves the key set empty.
            if ((manager != null)
                && (manager.IssuingTokenService != null)
                && (manager.IssuingTokenService.RelyingParties != null)
                && (manager.IssuingTokenService.RelyingParties.SigningCertificate != null))
            {
                CloudFormsTracer.Tracer.WriteVerbose("[CloudOidcKeysController] Add certificate to keys: {0}", manager.IssuingTokenService.RelyingParties.SigningCertificate.SubjectName.Name);
                _keys.Keys.Add(manager.IssuingTokenService.RelyingParties.SigningCertificate.ToPublicJwk());
            }
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Jwks()
        {
            return new ContentResult { Content = ToJson(), ContentType = "application/json" };
        }

        /// <summary>
        /// Converts this instance to JSON.
        /// </summary>
        /// <returns>The json string</returns>
        public string ToJson()
        {
            using (var stream = new MemoryStream())
            {
                var serializer = new DataContractJsonSerializer(
                    _keys.GetType(),
                    new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });

                serializer.WriteObject(stream, _keys);
                // Rewinds after writing, otherwise the reader would start at the end of the stream
                // and return an empty string.
                stream.Position = 0;
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
