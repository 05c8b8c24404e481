using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.AGAuthService
{
    /// <summary>
    /// SOAP client of the gateway's authentication web service (AuthService.asmx), beside the delegates
    /// of AuthenticationService.cs; only the calls AGClient makes.
    /// </summary>
    [WebServiceBinding(Name = "AuthenticationServiceSoap", Namespace = Ns)]
    [XmlInclude(typeof(Result))]
    public class AuthenticationServiceSoap : SoapHttpClientProtocol
    {
        internal const string Ns = "http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0";

        [SoapDocumentMethod(Ns + "/GetAccessInformation", RequestNamespace = Ns, ResponseNamespace = Ns, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public GetAccessInformationResult GetAccessInformation(string sessionId, string username, string domain)
        {
            return (GetAccessInformationResult)Invoke("GetAccessInformation", new object[] { sessionId, username, domain })[0];
        }

        [SoapDocumentMethod(Ns + "/Logout", RequestNamespace = Ns, ResponseNamespace = Ns, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public LogoutResult Logout(string sessionId, string username, string domain)
        {
            return (LogoutResult)Invoke("Logout", new object[] { sessionId, username, domain })[0];
        }
    }

    [Serializable]
    [XmlInclude(typeof(LogoutResult))]
    [XmlInclude(typeof(GetAccessInformationResult))]
    [XmlType(Namespace = AuthenticationServiceSoap.Ns)]
    public abstract class Result
    {
    }

    [Serializable]
    [XmlType(Namespace = AuthenticationServiceSoap.Ns)]
    public class GetAccessInformationResult : Result
    {
        public int StatusCode { get; set; }
        public string StatusString { get; set; }
        public string ClientAddress { get; set; }
        public string FarmName { get; set; }
        public string FarmId { get; set; }
        public string MpsAccessMode { get; set; }
        public string MpsClientName { get; set; }
        public string[] SmartAccessConditions { get; set; }
        public string SSLProxyHost { get; set; }
        public string LogonEvidence { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = AuthenticationServiceSoap.Ns)]
    public class LogoutResult : Result
    {
        public int StatusCode { get; set; }
        public string StatusString { get; set; }
    }

    public class GetAccessInformationCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal GetAccessInformationCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public GetAccessInformationResult Result
        {
            get { RaiseExceptionIfNecessary(); return (GetAccessInformationResult)results[0]; }
        }
    }

    public class LogoutCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal LogoutCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public LogoutResult Result
        {
            get { RaiseExceptionIfNecessary(); return (LogoutResult)results[0]; }
        }
    }
}
