using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Saml20;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using System;
using System.Collections.Generic;
using System.Globalization;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Forms
{
    /// <summary>
    /// This form is the callback location for SAML webview logons. It will extract a SAML token, validate it, 
    /// then extract the name of the user and authenticate.
    /// 
    /// This form inherits from CloudWebViewForm which inherits from CredentialForm and supports the full set of forms protocol control messages.
    /// </summary>
    public class CloudSamlForm : CloudWebViewForm
    {
        /// <summary>
        /// Manager for validation and processing of SAML responses.
        /// </summary>
        private readonly SamlManager _samlManager;

        ///Representation of the Saml assersion found in the most recently processed 
        /// SAML response. Not set if the SAML response is invalid.
        private SamlResult SamlResult { get; set; }
        
        /// <summary> Constructor for CloudSamlForm. Stores off the <paramref name="samlManager"/>
        /// to parse the result of a WebView authentication and verify that the identity 
        /// it requires is found in the SAML response.    </summary>
        /// 
        /// <param name="templateEngine">  The template engine. </param>
        /// <param name="cultures">        The cultures. </param>
        /// <param name="identityService"> The JWT Token Producer</param>
        /// <param name="samlManager">     The SAML manager. </param>
        /// <param name="webviewStartAddress"> Address used to initialize the WebView. </param>
        public CloudSamlForm(FormsTemplateEngine templateEngine,
                        IEnumerable<CultureInfo> cultures,
                        IIdentityService identityService,
                        SamlManager samlManager,
                        Uri webviewStartAddress,
                        string postbackUrl,
                        string cancelUrl)
            : base(templateEngine, cultures, identityService, webviewStartAddress, postbackUrl, cancelUrl)
        {
            // A missing manager is rejected here, so ProcessWebViewResponse can call it without a
            // check.
            if (samlManager == null)
            {
                throw new ArgumentNullException("samlManager");
            }
            _samlManager = samlManager;
            // No response has been processed yet; the failure handler reads a null result as a
            // failed extraction.
            SamlResult = null;
        }

        /// <summary> Request Security Token Response is the SAML response from the trusted IdP. It
        /// should contain an assertion which can be extracted and validated as an assertion 
        /// we should trust.    </summary>
        /// 
        /// <param name="samlResponse"> Packed saml response from the webview. </param>
        /// <returns> Indication of whether the account was able to be authenticated. </returns>
        protected override AuthenticationResult ProcessWebViewResponse(string samlResponse)
        {
            // The result is kept on the form so the failure and success handlers can log what was
            // found in this response.
            SamlResult = _samlManager.ProcessPackedSamlData(samlResponse);
            // A response with no usable name fails before any account lookup, so AuthenticateUpn
            // never sees an empty or whitespace name.
            if (SamlResult == null || string.IsNullOrWhiteSpace(SamlResult.Name))
            {
                return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Failed };
            }

            //Out of the Saml result should be more or less an upn. This can be a number or something 
            //more readable.
            return AuthenticateUpn(SamlResult.Name);
        }

        /// <summary>
        /// The branches below only choose what gets logged; every path returns the same failure
        /// form.
        /// </summary>
        protected override FormResult HandleAuthenticationFailed(AuthenticationStatus result)
        {
            // With logging off, the SAML result is not inspected at all.
            if (AuthenticationLogLevel == AuthenticationSettings.LogLevel.None)
            {
                return GetAuthenticationFailedForm();
            }
            // A null result means no assertion could be taken from the response.
            if (SamlResult == null)
            {
                CloudFormsLogger.LogSamlAssertionExtractionFailed();
            }
            else if (string.IsNullOrEmpty(SamlResult.Name))
            {
                {
                    // The assertion was extracted, but it carried no name.
                    CloudFormsLogger.LogSamlVerificationFailure(SamlResult.Assertion);
                }
            }
            else
            {
                // A name was found, yet the account check for it failed; the status is logged
                // alongside it.
                CloudFormsLogger.LogSamlAccountVerificationFailure(SamlResult.Name, result);
            }
            return GetAuthenticationFailedForm();

        }

        protected override void LogAuthenticationSuccess()
        {
            // Reached only after a successful authentication, so the result here holds a name.
            CloudFormsLogger.LogSamlAuthenticationSuccess(SamlResult);
        }
    }
}
