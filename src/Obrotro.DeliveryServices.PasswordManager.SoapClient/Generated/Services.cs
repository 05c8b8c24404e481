// SOAP proxies of the password manager web services; Url is set by the caller to the service's .asmx.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace Obrotro.DeliveryServices.PasswordManager.SoapClient.Generated
{
    internal static class Soap
    {
        public const string Ns = WSAuth.Namespace;
        public const string Action = Ns + "/";
    }

    [WebServiceBinding(Name = "AuthSvcSoap", Namespace = Soap.Ns)]
    public class AuthSvcSoap : SoapHttpClientProtocol
    {
        [SoapDocumentMethod(Soap.Action + "StartAuthenticateQBA2", RequestNamespace = Soap.Ns, ResponseNamespace = Soap.Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string StartAuthenticateQBA2(ref string authToken, string clientVersion, string identityData, string requestedServices)
        {
            var results = this.Invoke("StartAuthenticateQBA2", new object[] { authToken, clientVersion, identityData, requestedServices });
            authToken = (string)results[1];
            return (string)results[0];
        }

        [SoapDocumentMethod(Soap.Action + "AuthenticateQBA2", RequestNamespace = Soap.Ns, ResponseNamespace = Soap.Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string AuthenticateQBA2(ref string authToken, string clientVersion, string answer)
        {
            var results = this.Invoke("AuthenticateQBA2", new object[] { authToken, clientVersion, answer });
            authToken = (string)results[1];
            return (string)results[0];
        }
    }

    [WebServiceBinding(Name = "PwdResetSvcSoap", Namespace = Soap.Ns)]
    public class PwdResetSvcSoap : SoapHttpClientProtocol
    {
        [SoapDocumentMethod(Soap.Action + "UnlockAccount", RequestNamespace = Soap.Ns, ResponseNamespace = Soap.Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void UnlockAccount(string authToken)
        {
            this.Invoke("UnlockAccount", new object[] { authToken });
        }

        [SoapDocumentMethod(Soap.Action + "ResetDomainPassword", RequestNamespace = Soap.Ns, ResponseNamespace = Soap.Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void ResetDomainPassword(string authToken, string newPassword)
        {
            this.Invoke("ResetDomainPassword", new object[] { authToken, newPassword });
        }
    }

    [WebServiceBinding(Name = "KeyRecoverySvcSoap", Namespace = Soap.Ns)]
    public class KeyRecoverySvcSoap : SoapHttpClientProtocol
    {
        [SoapDocumentMethod(Soap.Action + "StoreUKR", RequestNamespace = Soap.Ns, ResponseNamespace = Soap.Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void StoreUKR(string authToken, string clientVersion, string ukrName, string ukrData, byte[] data)
        {
            this.Invoke("StoreUKR", new object[] { authToken, clientVersion, ukrName, ukrData, data });
        }
    }

    [WebServiceBinding(Name = "NTLMAuthSvcSoap", Namespace = Soap.Ns)]
    public class NTLMAuthSvc : SoapHttpClientProtocol
    {
        [SoapDocumentMethod(Soap.Action + "AuthenticateNTLM", RequestNamespace = Soap.Ns, ResponseNamespace = Soap.Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void AuthenticateNTLM(string identityData, string requestedServices, ref string authToken)
        {
            var results = this.Invoke("AuthenticateNTLM", new object[] { identityData, requestedServices, authToken });
            authToken = (string)results[0];
        }
    }

    [WebServiceBinding(Name = "EnrollmentSvcSoap", Namespace = Soap.Ns)]
    public class EnrollmentSvc : SoapHttpClientProtocol
    {
        [SoapDocumentMethod(Soap.Action + "GetQuestionnaire", RequestNamespace = Soap.Ns, ResponseNamespace = Soap.Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetQuestionnaire(string authToken, string clientVersion, string questionData)
        {
            return (string)this.Invoke("GetQuestionnaire", new object[] { authToken, clientVersion, questionData })[0];
        }

        [SoapDocumentMethod(Soap.Action + "AnswerEnrollmentQuestionnaire", RequestNamespace = Soap.Ns, ResponseNamespace = Soap.Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void AnswerEnrollmentQuestionnaire(string authToken, string clientVersion, string answers)
        {
            this.Invoke("AnswerEnrollmentQuestionnaire", new object[] { authToken, clientVersion, answers });
        }
    }

    [WebServiceBinding(Name = "QueryUserStatusSvcSoap", Namespace = Soap.Ns)]
    public class QueryUserStatusSvc : SoapHttpClientProtocol
    {
        [SoapDocumentMethod(Soap.Action + "Query", RequestNamespace = Soap.Ns, ResponseNamespace = Soap.Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int Query(string identityData)
        {
            return (int)this.Invoke("Query", new object[] { identityData })[0];
        }
    }
}
