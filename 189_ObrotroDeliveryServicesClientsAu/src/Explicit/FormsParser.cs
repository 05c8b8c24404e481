/*
 * Parses an HTTP response into a forms-protocol XML document and answers questions about it
 * through XPath. The constructor reads the whole body and loads it as XML without external
 * resolution. It registers the "ag" prefix for the protocol namespace and rejects documents
 * without a root AuthenticateResponse. The Tag/Element constants build absolute paths by
 * concatenation, which GetNode evaluates. The Status and Result readers feed the Is* flags, while
 * the postback readers supply the URLs ExplicitAuthenticator posts to next.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public class FormsParser
    {
        #region XML schema tags

        public const string NsMgrPrefix = "ag";

        public const string AuthResponseTag = "AuthenticateResponse";
        /// <summary>
        /// Each Element constant is "/ag:" plus its tag, so paths are formed by joining them. For
        /// example, AuthResponseElement + ResultElement is "/ag:AuthenticateResponse/ag:Result".
        /// </summary>
        public const string AuthResponseElement = "/" + NsMgrPrefix + ":" + AuthResponseTag;

        public const string StatusTag = "Status";
        public const string StatusElement = "/" + NsMgrPrefix + ":" + StatusTag;

        public const string ResultTag = "Result";
        public const string ResultElement = "/" + NsMgrPrefix + ":" + ResultTag;

        public const string StateContextTag = "StateContext";
        public const string StateContextElement = "/" + NsMgrPrefix + ":" + StateContextTag;

        public const string LogMessageTag = "LogMessage";
        public const string LogMessageElement = "/" + NsMgrPrefix + ":" + LogMessageTag;

        // Credential Update Info List Element
        public const string CredentialUpdateInfoListTag = "CredentialUpdateInformationList";
        public const string CredentialUpdateInfoListElement = "/" + NsMgrPrefix + ":" + CredentialUpdateInfoListTag;

        public const string CredentialUpdateInfoTag = "CredentialUpdateInformation";
        public const string CredentialUpdateInfoElement = "/" + NsMgrPrefix + ":" + CredentialUpdateInfoTag;

        public const string CredentialDisplayNameTag = "CredentialDisplayName";
        public const string CredentialDisplayNameElement = "/" + NsMgrPrefix + ":" + CredentialDisplayNameTag;

        public const string AuthenticationInfoIdTag = "AuthenticationInfoId";
        public const string AuthenticationInfoIdElement = "/" + NsMgrPrefix + ":" + AuthenticationInfoIdTag;

        public const string ExpiryTimeTag = "ExpiryTime";
        public const string ExpiryTimeElement = "/" + NsMgrPrefix + ":" + ExpiryTimeTag;

        public const string TimeRemainingTag = "TimeRemaining";
        public const string TimeRemainingElement = "/" + NsMgrPrefix + ":" + TimeRemainingTag;

        public const string CredentialUpdateServiceTag = "CredentialUpdateService";
        public const string CredentialUpdateServiceElement = "/" + NsMgrPrefix + ":" + CredentialUpdateServiceTag;

        // Authentication requirements elements

        public const string AuthRequirementsTag = "AuthenticationRequirements";
        /// <summary>
        /// Combined with AuthResponseElement and PostBackElement this gives
        /// "/ag:AuthenticateResponse/ag:AuthenticationRequirements/ag:PostBack".
        /// </summary>
        public const string AuthRequirementsElement = "/" + NsMgrPrefix + ":" + AuthRequirementsTag;

        public const string PostBackTag = "PostBack";
        public const string PostBackElement = "/" + NsMgrPrefix + ":" + PostBackTag;

        public const string CancelPostBackTag = "CancelPostBack";
        public const string CancelPostBackElement = "/" + NsMgrPrefix + ":" + CancelPostBackTag;

        public const string CancelButtonTextTag = "CancelButtonText";
        public const string CancelButtonTextElement = "/" + NsMgrPrefix + ":" + CancelButtonTextTag;

        public const string TimeoutTag = "Timeout";
        public const string TimeoutElement = "/" + NsMgrPrefix + ":" + TimeoutTag;

        public const string RequirementsTag = "Requirements";
        public const string RequirementsElement = "/" + NsMgrPrefix + ":" + RequirementsTag;

        public const string RequirementTag = "Requirement";
        public const string RequirementElement = "/" + NsMgrPrefix + ":" + RequirementTag;

        // Credential Elements

        public const string CredentialTag = "Credential";
        public const string CredentialElement = "/" + NsMgrPrefix + ":" + CredentialTag;

        public const string IdTag = "ID";
        public const string IdElement = "/" + NsMgrPrefix + ":" + IdTag;

        public const string SaveIdTag = "SaveID";
        public const string SaveIdElement = "/" + NsMgrPrefix + ":" + SaveIdTag;

        public const string TypeTag = "Type";
        public const string TypeElement = "/" + NsMgrPrefix + ":" + TypeTag;

        public const string LabelTag = "Label";
        public const string LabelElement = "/" + NsMgrPrefix + ":" + LabelTag;

        public const string HighlightFieldsTag = "HighlightFields";
        public const string HighlightFieldsElement = "/" + NsMgrPrefix + ":" + HighlightFieldsTag;

        public const string CredentialIdTag = "CredentialID";
        public const string CredentialIdElement = "/" + NsMgrPrefix + ":" + CredentialIdTag;

        // Credential Element Elements

        public const string TextTag = "Text";
        public const string TextElement = "/" + NsMgrPrefix + ":" + TextTag;

        public const string BinaryTag = "Binary";
        public const string BinaryElement = "/" + NsMgrPrefix + ":" + BinaryTag;

        public const string InputTag = "Input";
        public const string InputElement = "/" + NsMgrPrefix + ":" + InputTag;

        public const string AssistiveTextTag = "AssistiveText";
        public const string AssistiveTextElement = "/" + NsMgrPrefix + ":" + AssistiveTextTag;

        public const string SecretTag = "Secret";
        public const string SecretElement = "/" + NsMgrPrefix + ":" + SecretTag;

        public const string ReadOnlyTag = "ReadOnly";
        public const string ReadOnlyElement = "/" + NsMgrPrefix + ":" + ReadOnlyTag;

        public const string InitialValueTag = "InitialValue";
        public const string InitialValueElement = "/" + NsMgrPrefix + ":" + InitialValueTag;

        public const string ConstraintTag = "Constraint";
        public const string ConstraintElement = "/" + NsMgrPrefix + ":" + ConstraintTag;

        public const string RadioButtonTag = "RadioButton";
        public const string RadioButtonElement = "/" + NsMgrPrefix + ":" + RadioButtonTag;

        public const string InitialSelectionTag = "InitialSelection";
        public const string InitialSelectionElement = "/" + NsMgrPrefix + ":" + InitialSelectionTag;

        public const string DisplayValuesTag = "DisplayValues";
        public const string DisplayValuesElement = "/" + NsMgrPrefix + ":" + DisplayValuesTag;

        public const string DisplayValueTag = "DisplayValue";
        public const string DisplayValueElement = "/" + NsMgrPrefix + ":" + DisplayValueTag;

        public const string DisplayTag = "Display";
        public const string DisplayElement = "/" + NsMgrPrefix + ":" + DisplayTag;

        public const string ValueTag = "Value";
        public const string ValueElement = "/" + NsMgrPrefix + ":" + ValueTag;

        public const string ComboBoxTag = "ComboBox";
        public const string ComboBoxElement = "/" + NsMgrPrefix + ":" + ComboBoxTag;

        public const string MultiComboBoxTag = "MultiComboBox";
        public const string MultiComboBoxElement = "/" + NsMgrPrefix + ":" + MultiComboBoxTag;

        public const string SelectTag = "Select";
        public const string SelectElement = "/" + NsMgrPrefix + ":" + SelectTag;

        public const string ButtonTag = "Button";
        public const string ButtonElement = "/" + NsMgrPrefix + ":" + ButtonTag;

        public const string CheckBoxTag = "CheckBox";
        public const string CheckBoxElement = "/" + NsMgrPrefix + ":" + CheckBoxTag;

        #endregion XML schema tags

        /// <summary>
        /// Loaded once in the constructor; every property re-queries this document, so repeated
        /// reads do no further I/O.
        /// </summary>
        private readonly XmlDocument xmlDoc;
        private readonly XmlNamespaceManager nsManager;

        public FormsParser(HttpWebResponse response)
        {
            // Reading the body here consumes the response stream, so the parser must be built
            // before, or instead of, any other reader of the body.
            xmlDoc = this.GetXmlDocument(response);
            nsManager = CreateNsManager(xmlDoc);

            // Fails unless the root is AuthenticateResponse in the v1 namespace. XML that is valid
            // but in another namespace throws FormsParserException here.
            if (!ContainsFormsProtocolResponse())
            {
                throw new FormsParserException("The response does not contain a Forms Protocol message");
            }
        }

        /// <summary>
        /// mainly meant for use by FormsServiceHandler to determine whether a response is a forms protocol response, and go default path if not.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static bool IsFormsProtocolResponse(HttpWebResponse response)
        {
            // Requires HTTP 200 and an ordinal, case-sensitive content-type prefix match; a
            // non-200 reply of the right type is not treated as a forms response.
            if (response.StatusCode == HttpStatusCode.OK &&
                response.ContentType.StartsWith(FormsElements.FormsProtocolContentType, StringComparison.Ordinal))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The raw body text, kept alongside the parsed document.
        /// </summary>
        public string Response { get; private set; }

        public string Result
        {
            get
            {
                var node = GetNode(AuthResponseElement + ResultElement);
                // Returns null when the element is absent; the Is* checks then all report false.
                return node != null ? node.InnerText : null;
            }
        }

        public string Status
        {
            get
            {
                var node = GetNode(AuthResponseElement + StatusElement);
                return node != null ? node.InnerText : null;
            }
        }

        public bool IsSuccessStatus
        {
            get
            {
                // The Is*Status and Is*Result flags are exact, ordinal comparisons of the element
                // text with the FormsElements values, with no trimming or case folding.
                return CheckStatus(FormsElements.StatusSuccess);
            }
        }

        public bool IsInternalFailureStatus
        {
            get
            {
                return CheckStatus(FormsElements.StatusErrorInternalFailure);
            }
        }

        public bool IsParamsNotExpectedStatus
        {
            get
            {
                return CheckStatus(FormsElements.StatusErrorParamsNotExpected);
            }
        }

        public bool IsSessionInvalidStatus
        {
            get
            {
                return CheckStatus(FormsElements.StatusErrorSessionInvalid);
            }
        }

        public bool IsBadRequestStatus
        {
            get
            {
                return CheckStatus(FormsElements.StatusErrorBadRequest);
            }
        }


        public bool IsSuccessResult
        {
            get
            {
                return CheckResult(FormsElements.ResultSuccess);
            }
        }

        public bool IsCancelledResult
        {
            get
            {
                return CheckResult(FormsElements.ResultCancelled);
            }
        }

        public bool IsFailResult
        {
            get
            {
                return CheckResult(FormsElements.ResultFail);
            }
        }

        public bool IsMoreInfoResult
        {
            get
            {
                return CheckResult(FormsElements.ResultMoreInfo);
            }
        }

        public bool IsUpdateCredentialsResult
        {
            get
            {
                return CheckResult(FormsElements.ResultUpdateCredentials);
            }
        }

        public string PostbackUrl
        {
            get
            {
                var node = GetNode(FormsParser.AuthResponseElement + FormsParser.AuthRequirementsElement + FormsParser.PostBackElement);

                if (node != null && !string.IsNullOrEmpty(node.InnerText))
                {
                    return node.InnerText;
                }


                // Missing and empty are both errors here, unlike CancelPostbackUrl, which is
                // optional.
                throw new FormsParserException("The message does not contain a PostBack value");
            }
        }

        public string CancelPostbackUrl
        {
            get
            {
                var node = GetNode(FormsParser.AuthResponseElement + FormsParser.AuthRequirementsElement + FormsParser.CancelPostBackElement);

                // A present but empty element returns its empty text, and a missing one returns
                // string.Empty, so callers test with IsNullOrEmpty.
                if (node != null)
                {
                    return node.InnerText;
                }

                return string.Empty;

            }
        }

        /// <summary>
        /// Returns XmlNode inside XmlDocument using "ag" as selector name.
        /// </summary>
        /// <param name="xPath">XmlNode path in XmlDocument</param>
        /// <returns>XmlNode found in XmlDocument. null if the node is not found.</returns>
        public XmlNode GetNode(string xPath)
        {
            // Paths are resolved against the document root with the "ag" namespace manager;
            // unprefixed names in a path would not match protocol elements.
            var node = xmlDoc.SelectSingleNode(xPath, nsManager);
            return node;
        }

        private bool CheckStatus(string expected)
        {
            // Calling Equals on the constant avoids a null dereference when Status is missing;
            // null simply compares unequal.
            return expected.Equals(Status, StringComparison.Ordinal);
        }

        private bool CheckResult(string expected)
        {
            return expected.Equals(Result, StringComparison.Ordinal);
        }

        private bool ContainsFormsProtocolResponse()
        {
            var node = xmlDoc.SelectSingleNode(AuthResponseElement, nsManager);
            return node != null;
        }

        private static XmlNamespaceManager CreateNsManager(XmlDocument doc)
        {
            // The manager must use the document's own NameTable, so it is created after the
            // document is loaded.
            var nsManager = new XmlNamespaceManager(doc.NameTable);
            nsManager.AddNamespace(NsMgrPrefix, FormsElements.FormsProtocolXmlNamespaceV1);

            return nsManager;
        }

        private XmlDocument GetXmlDocument(HttpWebResponse response)
        {
            // Both the stream and the reader are disposed when loading completes, so the response
            // body cannot be read again.
            using (var stream = response.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    this.Response = reader.ReadToEnd();
                    XmlDocument doc = new XmlDocument();
                    // A null resolver keeps the loader from fetching external entities or DTDs
                    // named in the server's XML.
                    doc.XmlResolver = null;
                    doc.LoadXml(this.Response);
                    return doc;
                }
            }
        }
    }
}
