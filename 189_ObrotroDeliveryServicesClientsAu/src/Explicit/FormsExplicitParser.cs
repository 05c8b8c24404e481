/*
 * Adds form-kind detection to FormsParser by looking for credentials with particular IDs in the
 * authentication requirements. ExplicitAuthenticator uses these checks to pick between the login,
 * failure-message and generic form states.
 */
using System.Net;
using System.Xml;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public class FormsExplicitParser : FormsParser
    {
        public FormsExplicitParser(HttpWebResponse response)
            : base(response)
        {
        }

        public bool IsLoginForm
        {
            get
            {
                // All three credentials must be present; a form lacking any one of them is not a
                // login form.
                return
                    GetCredentialElement(AuthenticationPostParameters.LOGIN_BUTTON) != null &&
                    GetCredentialElement(AuthenticationPostParameters.USER_NAME) != null &&
                    GetCredentialElement(AuthenticationPostParameters.PASSWORD) != null;
            }
        }

        public bool IsChangePasswordConfirmForm
        {
            get
            {
                return GetCredentialElement("changePasswordConfirmBtn") != null;
            }
        }

        public bool IsFailureMessageForm
        {
            get { return GetCredentialElement("confirmBtn") != null; }
        }

        private XmlNode GetCredentialElement(string id)
        {
            // Selects the Credential element whose ID text equals id, e.g. for "loginBtn" the path
            // ends in ag:ID[text()='loginBtn']/ancestor::ag:Credential. The text comparison is
            // exact and case-sensitive.
            return GetNode(AuthResponseElement + AuthRequirementsElement + "/ag:Requirements/ag:Requirement/ag:Credential/ag:ID[text()='" + id + "']/ancestor::ag:Credential");
        }
    }
}
