using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Parser
{
    /// <summary>
    /// Allows user to access full response document.
    /// </summary>
    public class FormsParser
    {
        /// <summary>
        /// Prefix bound to the protocol namespace in the namespace manager. Every XPath constant
        /// below starts with "/ag:", so renaming this value also requires changing those literals
        /// and the "ancestor::" step built in GetMessages.
        /// </summary>
        public const string NsMgrPrefix = @"ag";
        #region Element Tag Names Constants
        /// <summary>
        /// The AuthenticateResponse tag name.
        /// </summary>
        public const string AuthResponseTag = @"AuthenticateResponse";
        /// <summary>
        /// An XPath for the AuthenticateResponse element.
        /// </summary>
        public const string AuthResponseElement = @"/ag:" + AuthResponseTag;

        /// <summary>
        /// Each XPath constant is a single rooted step, so paths are built by joining them. For
        /// example AuthResponseElement + StatusElement gives "/ag:AuthenticateResponse/ag:Status",
        /// which matches only a Status that is a direct child of the root.
        /// </summary>
        public const string StatusTag = @"Status";
        /// <summary>
        /// An XPath for the Status element.
        /// </summary>
        public const string StatusElement = @"/ag:" + StatusTag;

        public const string ResultTag = @"Result";
        /// <summary>
        /// An XPath for the Result element.
        /// </summary>
        public const string ResultElement = @"/ag:" + ResultTag;

        public const string StateContextTag = @"StateContext";
        /// <summary>
        /// An XPath for the StateContext element.
        /// </summary>
        public const string StateContextElement = @"/ag:" + StateContextTag;

        public const string LogMessageTag = @"LogMessage";
        /// <summary>
        /// An XPath for the LogMessage element.
        /// </summary>
        public const string LogMessageElement = @"/ag:" + LogMessageTag;

        public const string CredentialUpdateInfoListTag = @"CredentialUpdateInformationList";
        /// <summary>
        /// An XPath for the CredentialUpdateInformationList element.
        /// </summary>
        public const string CredentialUpdateInfoListElement = @"/ag:" + CredentialUpdateInfoListTag;

        public const string CredentialUpdateInfoTag = @"CredentialUpdateInformation";
        /// <summary>
        /// An XPath for the CredentialUpdateInformation element.
        /// </summary>
        public const string CredentialUpdateInfoElement = @"/ag:" + CredentialUpdateInfoTag;

        public const string CredentialDisplayNameTag = @"CredentialDisplayName";
        /// <summary>
        /// An XPath for the CredentialDisplayName element.
        /// </summary>
        public const string CredentialDisplayNameElement = @"/ag:" + CredentialDisplayNameTag;

        public const string AuthenticationInfoIdTag = @"AuthenticationInfoId";
        /// <summary>
        /// An XPath for the AuthenticationInfoId element.
        /// </summary>
        public const string AuthenticationInfoIdElement = @"/ag:" + AuthenticationInfoIdTag;

        public const string ExpiryTimeTag = @"ExpiryTime";
        /// <summary>
        /// An XPath for the ExpiryTime element.
        /// </summary>
        public const string ExpiryTimeElement = @"/ag:" + ExpiryTimeTag;

        public const string TimeRemainingTag = @"TimeRemaining";
        /// <summary>
        /// An XPath for the TimeRemaining element.
        /// </summary>
        public const string TimeRemainingElement = @"/ag:" + TimeRemainingTag;

        public const string CredentialUpdateServiceTag = @"CredentialUpdateService";
        /// <summary>
        /// An XPath for the CredentialUpdateService element.
        /// </summary>
        public const string CredentialUpdateServiceElement = @"/ag:" + CredentialUpdateServiceTag;

        public const string AuthRequirementsTag = @"AuthenticationRequirements";
        /// <summary>
        /// An XPath for the AuthenticationRequirements element.
        /// </summary>
        public const string AuthRequirementsElement = @"/ag:" + AuthRequirementsTag;

        public const string PostBackTag = @"PostBack";
        /// <summary>
        /// An XPath for the PostBack element.
        /// </summary>
        public const string PostBackElement = @"/ag:" + PostBackTag;

        public const string CancelPostBackTag = @"CancelPostBack";
        /// <summary>
        /// An XPath for the CancelPostBack element.
        /// </summary>
        public const string CancelPostBackElement = @"/ag:" + CancelPostBackTag;

        public const string CancelButtonTextTag = @"CancelButtonText";
        /// <summary>
        /// An XPath for the CancelButtonText element.
        /// </summary>
        public const string CancelButtonTextElement = @"/ag:" + CancelButtonTextTag;

        public const string TimeoutTag = @"Timeout";
        /// <summary>
        /// An XPath for the Timeout element.
        /// </summary>
        public const string TimeoutElement = @"/ag:" + TimeoutTag;

        public const string RequirementsTag = @"Requirements";
        /// <summary>
        /// An XPath for the Requirements element.
        /// </summary>
        public const string RequirementsElement = @"/ag:" + RequirementsTag;

        public const string RequirementTag = @"Requirement";
        /// <summary>
        /// An XPath for the Requirement element.
        /// </summary>
        public const string RequirementElement = @"/ag:" + RequirementTag;

        /// <summary>
        /// The Credential, Requirement and other tag constants are public so callers can build
        /// their own paths for GetNodes and GetSubNodes. When a path starts from a node rather than
        /// the document, the leading slash has to be stripped.
        /// </summary>
        public const string CredentialTag = @"Credential";
        /// <summary>
        /// An XPath for the Credential element.
        /// </summary>
        public const string CredentialElement = @"/ag:" + CredentialTag;

        public const string IdTag = @"ID";
        /// <summary>
        /// An XPath for the ID element.
        /// </summary>
        public const string IdElement = @"/ag:" + IdTag;

        public const string SaveIdTag = @"SaveID";
        /// <summary>
        /// An XPath for the SaveID element.
        /// </summary>
        public const string SaveIdElement = @"/ag:" + SaveIdTag;

        public const string TypeTag = @"Type";
        /// <summary>
        /// An XPath for the Type element.
        /// </summary>
        public const string TypeElement = @"/ag:" + TypeTag;

        public const string LabelTag = @"Label";
        /// <summary>
        /// An XPath for the Label element.
        /// </summary>
        public const string LabelElement = @"/ag:" + LabelTag;

        public const string HighlightFieldsTag = @"HighlightFields";
        /// <summary>
        /// An XPath for the HighlightFields element.
        /// </summary>
        public const string HighlightFieldsElement = @"/ag:" + HighlightFieldsTag;

        public const string CredentialIdTag = @"CredentialID";
        /// <summary>
        /// An XPath for the CredentialID element.
        /// </summary>
        public const string CredentialIdElement = @"/ag:" + CredentialIdTag;

        public const string TextTag = @"Text";
        /// <summary>
        /// An XPath for the Text element.
        /// </summary>
        public const string TextElement = @"/ag:" + TextTag;

        public const string BinaryTag = @"Binary";
        /// <summary>
        /// An XPath for the Binary element.
        /// </summary>
        public const string BinaryElement = @"/ag:" + BinaryTag;

        public const string InputTag = @"Input";
        /// <summary>
        /// An XPath for the Input element.
        /// </summary>
        public const string InputElement = @"/ag:" + InputTag;

        public const string AssistiveTextTag = @"AssistiveText";
        /// <summary>
        /// An XPath for the AssistiveText element.
        /// </summary>
        public const string AssistiveTextElement = @"/ag:" + AssistiveTextTag;

        public const string SecretTag = @"Secret";
        /// <summary>
        /// An XPath for the Secret element.
        /// </summary>
        public const string SecretElement = @"/ag:" + SecretTag;

        public const string ReadOnlyTag = @"ReadOnly";
        /// <summary>
        /// An XPath for the Read Only element.
        /// </summary>
        public const string ReadOnlyElement = @"/ag:" + ReadOnlyTag;

        public const string InitialValueTag = @"InitialValue";
        /// <summary>
        /// An XPath for the Initial Value element.
        /// </summary>
        public const string InitialValueElement = @"/ag:" + InitialValueTag;

        public const string ConstraintTag = @"Constraint";
        /// <summary>
        /// An XPath for the Constraint element.
        /// </summary>
        public const string ConstraintElement = @"/ag:" + ConstraintTag;

        public const string RadioButtonTag = @"RadioButton";
        /// <summary>
        /// An XPath for the RadioButton element.
        /// </summary>
        public const string RadioButtonElement = @"/ag:" + RadioButtonTag;

        public const string InitialSelectionTag = @"InitialSelection";
        /// <summary>
        /// An XPath for the InitialSelection element.
        /// </summary>
        public const string InitialSelectionElement = @"/ag:" + InitialSelectionTag;

        public const string DisplayValuesTag = @"DisplayValues";
        /// <summary>
        /// An XPath for the DisplayValues element.
        /// </summary>
        public const string DisplayValuesElement = @"/ag:" + DisplayValuesTag;

        public const string DisplayValueTag = @"DisplayValue";
        /// <summary>
        /// An XPath for the DisplayValue element.
        /// </summary>
        public const string DisplayValueElement = @"/ag:" + DisplayValueTag;

        public const string DisplayTag = @"Display";
        /// <summary>
        /// An XPath for the Display element.
        /// </summary>
        public const string DisplayElement = @"/ag:" + DisplayTag;

        public const string ValueTag = @"Value";
        /// <summary>
        /// An XPath for the Value element.
        /// </summary>
        public const string ValueElement = @"/ag:" + ValueTag;

        public const string ComboBoxTag = @"ComboBox";
        /// <summary>
        /// An XPath for the ComboBox element.
        /// </summary>
        public const string ComboBoxElement = @"/ag:" + ComboBoxTag;

        public const string MultiComboBoxTag = @"MultiComboBox";
        /// <summary>
        /// An XPath for the MultiComboBox element.
        /// </summary>
        public const string MultiComboBoxElement = @"/ag:" + MultiComboBoxTag;

        public const string SelectTag = @"Select";
        /// <summary>
        /// An XPath for the Select element.
        /// </summary>
        public const string SelectElement = @"/ag:" + SelectTag;

        public const string ButtonTag = @"Button";
        /// <summary>
        /// An XPath for the Button element.
        /// </summary>
        public const string ButtonElement = @"/ag:" + ButtonTag;

        public const string CheckBoxTag = @"CheckBox";
        /// <summary>
        /// An XPath for the CheckBox element.
        /// </summary>
        public const string CheckBoxElement = @"/ag:" + CheckBoxTag;
        #endregion Element Tag Names Constants

        /// <summary>
        /// Both fields are set once in the constructor and shared by every query. A path that uses
        /// the "ag" prefix only resolves through nsManager.
        /// </summary>
        private readonly XmlDocument xmlDoc;
        private readonly XmlNamespaceManager nsManager;

        /// <summary>
        /// String containing entire response.
        /// </summary>
        public string Response { get; private set; }

        #region Checks
        /// <summary>
        /// Checks to see if the response indicates success.
        /// </summary>
        public bool IsSuccessStatus
        {
            // Each status and result check reads the document again through Status or Result. The
            // comparison is ordinal and case sensitive. A missing element gives false rather than
            // an exception.
            get { return CheckStatus(FormsElements.StatusSuccess); }
        }

        /// <summary>
        /// Checks to see if the response indicates an internal failure.
        /// </summary>
        public bool IsInternalFailureStatus
        {
            get { return CheckStatus(FormsElements.StatusErrorInternalFailure); }
        }

        /// <summary>
        /// Checks to see if the response indicates that too many parameters were sent.
        /// </summary>
        public bool IsParamsNotExpectedStatus
        {
            get { return CheckStatus(FormsElements.StatusErrorParamsNotExpected); }
        }

        /// <summary>
        /// Checks to see if the response indicates the session is invalid.
        /// </summary>
        public bool IsSessionInvalidStatus
        {
            get { return CheckStatus(FormsElements.StatusErrorSessionInvalid); }
        }

        /// <summary>
        /// Checks to see if the response indicates a bad request was received.
        /// </summary>
        public bool IsBadRequestStatus
        {
            get { return CheckStatus(FormsElements.StatusErrorBadRequest); }
        }

        /// <summary>
        /// Checks to see if the result shows success.
        /// </summary>
        public bool IsSuccessResult
        {
            get { return CheckResult(FormsElements.ResultSuccess); }
        }

        /// <summary>
        /// Checks to see if the result shows cancelled.
        /// </summary>
        public bool IsCancelledResult
        {
            get { return CheckResult(FormsElements.ResultCancelled); }
        }

        /// <summary>
        /// Checks to see if the result shows failure.
        /// </summary>
        public bool IsFailResult
        {
            get { return CheckResult(FormsElements.ResultFail); }
        }

        /// <summary>
        /// Checks to see if the result shows more information will be requested.
        /// </summary>
        public bool IsMoreInfoResult
        {
            get { return CheckResult(FormsElements.ResultMoreInfo); }
        }

        /// <summary>
        /// Checks to see if the response shows the need for a new credential.
        /// </summary>
        public bool IsUpdateCredentialsResult
        {
            get { return CheckResult(FormsElements.ResultUpdateCredentials); }
        }

        /// <summary>
        /// Does the login page have a cancel button.
        /// </summary>
        public bool HasCancelButton
        {
            // This presence check uses the same path as CancelButtonText. However, it is true for
            // an empty element, while CancelButtonText throws in that case, so a true value does
            // not guarantee a usable text.
            get { return GetNode(FormsParser.AuthResponseElement + FormsParser.AuthRequirementsElement + FormsParser.CancelButtonTextElement) != null; }
        }

        /// <summary>
        /// Gets the text used by the cancel button on the login screen.
        /// </summary>
        public string CancelButtonText
        {
            get
            {
                // Only the first matching node is used. Whitespace-only text passes the emptiness
                // check and is returned unchanged.
                var cancelButtonTextNode = GetNode(AuthResponseElement + AuthRequirementsElement + CancelButtonTextElement);
                if (cancelButtonTextNode != null)
                {
                    if (!String.IsNullOrEmpty(cancelButtonTextNode.InnerText))
                    {
                        return cancelButtonTextNode.InnerText;
                    }
                }
                
                // This is reached both when the element is missing and when it is empty, so
                // callers cannot tell those two cases apart from the exception.
                throw new FormsParserException(Properties.Resources.CancelButtonTextEmpty);
            }
        }
        #endregion Checks

        #region URLs

        /// <summary>
        /// Gets the URL to post the login to.
        /// </summary>
        public string PostbackUrl
        {
            get
            {
                // The post-back address is required, so a missing or empty element throws
                // FormsParserException. The cancel address below is optional instead.
                var postbackNode = GetNode(AuthResponseElement + AuthRequirementsElement + PostBackElement);
                if (postbackNode != null && !String.IsNullOrEmpty(postbackNode.InnerText))
                {
                    return postbackNode.InnerText;
                }
                throw new FormsParserException(Properties.Resources.NoPostBack);
            }
        }

        /// <summary>
        /// Gets the URL to post when cancel button pressed.
        /// </summary>
        public string CancelPostbackUrl
        {
            get
            {
                // This never throws. A missing element gives String.Empty, and an empty element
                // also gives an empty string, so callers can treat both the same way.
                var postbackNode = GetNode(AuthResponseElement + AuthRequirementsElement + CancelPostBackElement);
                if (postbackNode != null)
                {
                    return postbackNode.InnerText;
                }
                return String.Empty;
            }
        }
        #endregion URLs

        #region Messages
        /// <summary>
        /// Retrieve error messages.
        /// </summary>
        public FormsMessage[] ErrorMessages
        {
            get
            {
                // Each call re-runs the XPath query and returns a new array. The array is empty,
                // never null, when nothing matches.
                var messages = GetMessages(FormsElements.LabelTypeError);
                return messages;
            }
        }

        /// <summary>
        /// Retrieve warning messages.
        /// </summary>
        public FormsMessage[] WarningMessages
        {
            get
            {
                var messages = GetMessages(FormsElements.LabelTypeWarning);
                return messages;
            }
        }

        /// <summary>
        /// Retrieve information messages.
        /// </summary>
        public FormsMessage[] InfoMessages
        {
            get
            {
                var messages = GetMessages(FormsElements.LabelTypeInformation);
                return messages;
            }
        }
        #endregion Messages

        #region Xml Helper Methods

        /// <summary>
        /// Helper function to get a nodelist of all the nodes that match the xpath.
        /// </summary>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public XmlNodeList GetNodes(string xPath)
        {
            // These helpers pass the shared namespace manager, which is why callers can use the
            // "ag" prefix in their paths. Without it, prefixed paths would fail to resolve.
            XmlNodeList nodes = xmlDoc.SelectNodes(xPath, nsManager);
            return nodes;
        }

        /// <summary>
        /// Helper function to get a nodelist of all the sub nodes that match the xpath.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public XmlNodeList GetSubNodes(XmlNode node, string xPath)
        {
            // The path is evaluated relative to node, so it must not begin with "/". Otherwise the
            // query would start again from the document root.
            XmlNodeList nodes = node.SelectNodes(xPath, nsManager);
            return nodes;
        }

        /// <summary>
        /// Helper function to get a sub node that match the xpath.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public XmlNode GetSubNode(XmlNode node, string xPath)
        {
            XmlNode subNode = node.SelectSingleNode(xPath, nsManager);
            return subNode;
        }

        /// <summary>
        /// Helper function to return the first node that matches the xPath.
        /// </summary>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public XmlNode GetNode(string xPath)
        {
            // The first match in document order is returned, or null when nothing matches.
            XmlNode node = xmlDoc.SelectSingleNode(xPath, nsManager);
            return node;
        }
        #endregion Xml Helper Methods

        /// <summary>
        /// Loads the response stream into an XmlDoc and builds an XmlNsManager.
        /// </summary>
        /// <param name="response"></param>
        public FormsParser(HttpWebResponse response)
        {
            // Retrieve an XML document from the web response.
            xmlDoc = GetXmlDocument(response);
            // Build the XML Namespace Manager for querying the document.
            nsManager = CreateNsManager(xmlDoc);

            // Sanity check.
            if (!ContainsFormsProtocolResponse())
            {
                // This is thrown when the root is not AuthenticateResponse in the protocol
                // namespace. A response with no stream yields an empty document, so it also ends
                // here.
                throw new FormsParserException(Properties.Resources.NotFormsProtocolResponse);
            }
        }

        /// <summary>
        /// Checks to see if the response is a Forms Protocol Response.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static bool IsFormsProtocolResponse(HttpWebResponse response)
        {
            // The check needs both a 200 status and a content type that begins with the protocol
            // type. StartsWith allows parameters after the type, for example
            // "application/vnd.obrotro.authenticateresponse-1+xml; charset=utf-8". The comparison
            // is ordinal, so the case must match.
            if ((response.StatusCode == HttpStatusCode.OK) &&
                response.ContentType.StartsWith(FormsElements.FormsProtocolContentType, StringComparison.Ordinal))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the text of the result element.
        /// </summary>
        public string Result
        {
            get
            {
                // Only a Result that is a direct child of the root element counts. Null means the
                // element is absent, which differs from an empty string.
                XmlNode resultNode = GetNode(AuthResponseElement + ResultElement);
                if (resultNode != null)
                    return resultNode.InnerText;
                return null;
            }
        }

        /// <summary>
        /// Gets the text value of the status element.
        /// </summary>
        public string Status
        {
            get
            {
                XmlNode statusNode = GetNode(AuthResponseElement + StatusElement);
                if (statusNode != null)
                    return statusNode.InnerText;

                return null;
            }
        }

        /// <summary>
        /// Helper function to check the response status string.
        /// </summary>
        /// <param name="expected">This is the string to compare the response with.</param>
        /// <returns></returns>
        private bool CheckStatus(string expected)
        {
            // The call is made on expected so that a null Status returns false instead of
            // throwing.
            return  expected.Equals(Status, StringComparison.Ordinal);
        }

        /// <summary>
        /// Helper function to check the response result string.
        /// </summary>
        /// <param name="result">This is the string to compare the response with.</param>
        /// <returns></returns>
        private bool CheckResult(string result)
        {
            // A missing Result element gives null, which never equals a non-null constant.
            return result.Equals(Result, StringComparison.Ordinal);
        }

        /// <summary>
        /// Gets a list of messages from the ReST response.
        /// Based on the msgType passed in, builds and returns list of error, warning
        /// or information messages.
        /// </summary>
        /// <param name="msgType">The type of messages to return.  Valid values are error,
        /// warning and information.</param>        
        /// <returns></returns>
        private FormsMessage[] GetMessages(string msgType)
        {
            // find all the nodes that are labels and the label type is the msgType
            XmlNodeList labelNodes = GetNodes(AuthResponseElement + AuthRequirementsElement +
                                              RequirementsElement + RequirementElement + LabelElement +
                                              TypeElement + "[text()='" + msgType + "']" +
                                              "/ancestor::" + FormsParser.NsMgrPrefix + ":" + LabelTag);
            // Matches are collected into a list so the method can always return an array, possibly
            // empty.
            List<FormsMessage> messages = new List<FormsMessage>();
            
            if (labelNodes != null)
            {
                foreach (XmlNode node in labelNodes)
                {
                    // The constants start with "/"; removing it makes the path relative to the
                    // Label node. For example "ag:HighlightFields/ag:CredentialID" finds ids under
                    // this label only.
                    XmlNode textNode = GetSubNode(node, TextElement.Substring(1)); // skip the initial slash
                    XmlNodeList idNodes = GetSubNodes(node, HighlightFieldsElement.Substring(1) + CredentialIdElement); // skip the initial slash

                    // SelectNodes returns a list even when nothing matches, so a label with text
                    // but no highlighted fields still produces a message with an empty Ids array.
                    // Labels without Text are skipped.
                    if ((textNode != null) && (idNodes != null))
                    {
                        // add key (message text) and fields that should be highlighted, and the message type.
                        FormsMessage message = new FormsMessage { Key = textNode.InnerText, Ids = (from XmlNode idNode in idNodes select idNode.InnerText).ToArray(), Type = msgType }; ;
                        // The message type is taken from msgType rather than read from the node.
                        // This is correct because the query already filtered labels on that exact
                        // Type text.
                        messages.Add(message);
                    }
                }
            }

            return messages.ToArray();
        }

        /// <summary>
        /// Build the nsManager to allow us to query for nodes with the xmlns attribute.
        /// </summary>
        /// <param name="doc">The XML document to base the namespace manager over.</param>
        /// <returns></returns>
        private static XmlNamespaceManager CreateNsManager(XmlDocument doc)
        {
            // The manager must share the document's NameTable so the prefix lookups match the
            // names in the loaded document.
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
            nsMgr.AddNamespace(NsMgrPrefix, FormsElements.FormsProtocolXmlNamespaceV1);

            return nsMgr;
        }

        /// <summary>
        /// Read the response and check to see if there is a FormsProtocol response
        /// by searching for the AuthenticateResponse element.
        /// </summary>
        /// <returns></returns>
        private bool ContainsFormsProtocolResponse()
        {
            // This uses the same rooted path as every other query. Root elements with another name
            // or namespace are rejected.
            XmlNode authNode = xmlDoc.SelectSingleNode(AuthResponseElement, nsManager);
            return authNode != null;
        }

        /// <summary>
        /// Retrieve an XML doc object from the server's response.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private XmlDocument GetXmlDocument(HttpWebResponse response)
        {
            // Disposing the reader also closes the response stream.
            using (Stream receiveStream = response.GetResponseStream())
            {
                // In some failure cases, there might not be a response stream.
                if (receiveStream == null)
                {
                    // An empty document has no root, so the constructor's check then throws.
                    // Response stays null in this case.
                    return new XmlDocument();
                }
                using(StreamReader reader = new StreamReader(receiveStream))
                {
                    // The raw text is kept in Response before parsing, so it is still available
                    // even if LoadXml throws an XmlException on malformed input.
                    Response = reader.ReadToEnd();
                    XmlDocument doc = new XmlDocument();
                    // With a null resolver, external resources such as DTDs and entities
                    // referenced by the reply are not fetched.
                    doc.XmlResolver = null;
                    doc.LoadXml(Response);
                    
                    return doc;
                }
            }
        }
    }
}
