using Obrotro.SmartChecks.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.SmartChecks.CheckObjectModel;
using System.Collections;

namespace Obrotro.SmartChecks.StoreFrontCheck
{
    /// <summary>
    /// Collector output carried in CheckStatus.Data. For the Is* members, true means healthy; the
    /// certificate flags instead mean a problem was found. The detail fields are read only when the
    /// matching check fails.
    /// </summary>
    public class PayloadData
    {
        public bool IsDefaultDomainServiceRunning { get; set; }
        public bool IsCredentialWalletServiceRunning { get; set; }
        public bool IsObrotroConfigurationReplicationServiceRunning { get; set; }
        public bool IsObrotroConfigurationReplicationInLocalAdminGroup { get; set; } 
        public bool IsKerberosPortOpened { get; set; }
        public bool IsLDAPPortOpened { get; set; }
        public bool IsChangeExpiredPasswordPortOpened { get; set; }
        public bool IsBaseUrlFqdnInUse { get; set; }
        public bool IsBaseUrlResolvedToLocalIp { get; set; }
        public bool IsSFInstalled { get; set; }
        public Version SFVersion { get; set; }
        public string ConfigPathList { get; set; }
        public bool IsOnUsingHttpBeUsedForHttps { get; set; }
        public bool IsXMLPortMatch { get; set; }
        public bool IsAppPoolObrotroDeliveryServicesAuthenticationClrVersionCorrect { get; set; }
        public bool CertificateNotBound { get; set; }
        public bool SubjectExpiredInChain { get; set; }
        public bool SubjectExpiringInChain { get; set; }
        public bool MissingSubjectInChain { get; set; }
        public IEnumerable<string> ExpiredSubjects { get; set; }
        public IEnumerable<string> ExpiringSubjects { get; set; }
        public string MissingSubject { get; set; }
        public string LeafSubject { get; set; }
        public string DCName { get; set; }
        public string BaseUrl { get; set; }
        public Int32 SSLPort { get; set; }
        public int PortInFile { get; set; }
        public int XMLPort { get; set; }
    }

    /// <summary>
    /// Maps one target's PayloadData to a Result with one Passed/Failed alert per check. Alerts are
    /// added in a fixed order, with the install check always first.
    /// </summary>
    public class StoreFrontCheckOP : OutputProcessorBase
    {
        private const string Alert_Default_Domain_service = "8092c914-6f1a-4ef1-843e-d7a13344aec0";
        private const string Alert_Credential_Wallet_service = "ffb81632-19eb-48e5-90fa-6ba66663c141";
        private const string Alert_Kerberos_Port_Not_opened = "f23c2ad3-88d4-48f9-ad13-7ac99e5ff269";
        private const string Alert_LDAP_Port_Not_opened = "6247fe66-f80c-434f-9626-5c5df97df150";
        private const string Alert_Change_Expired_Password_Port_Not_opened = "0b3f318d-45bc-406e-9be1-c35575510a44";
        private const string Alert_BaseUrl_FQDN_Not_In_Use = "5c5b4ec4-70c7-4161-b132-1ab28abb00ca";
        private const string Alert_BaseUrl_LocalIP_Not_Resovled = "8a10fef9-ae69-4f53-a512-c60f66dec408";
        private const string Alert_StoreFront_Is_Not_Installed = "39431183-835f-4db2-9fc5-48521aabfce9";
        private const string Alert_AppPool_ClrVersion_Not_Matched = "251dbf90-5eca-43ea-8508-2cc586e67bcc";
        private const string Alert_Certificate_Not_Installed = "f682f06a-b705-4a31-8736-4e5088b8ec0d";
        private const string Alert_Certificate_Expired = "7261c205-1a9b-4aa4-a707-cc58b962d333";
        private const string Alert_Certificate_Expiring = "2204e4cd-d38a-4315-86ec-0fb5df5f43ee";
        private const string Alert_Certificate_Chain_Incomplete = "32248baa-fd2b-49e2-8925-40caa1695d37";
        private const string Alert_XML_Port_Match = "bcb51865-6cd0-46b0-897f-c03a5a2d2700";

        /// <summary>
        /// Performs a conversion from a StoreFrontCheck Core output to the health check result
        /// This conversion performs Alert generation
        /// </summary>
        /// <param name="checkStatusCollection">Resource status collection of the targets</param>
        public override IDictionary Convert(IEnumerable<CheckStatus> checkStatusCollection)
        {
            Logger.TraceInformation("Performing Convert Begin");
            // Only the first target's status is converted, and any further entries are ignored.
            // First() throws InvalidOperationException when the collection is empty.
            var checkStatus = checkStatusCollection.First();
            if (checkStatus == null)
            {
                Logger.TraceInformation("checkStatus is empty");
            }
            //Generate alerts from health checks
            var result = GenerateAlerts(checkStatus);
            Logger.TraceInformation("Performing Convert End");
            return result;
        }

        /// <summary>
        /// Generate the alerts for one target resource result
        /// </summary>
        /// <param name="checkStatus">Resource status collection of one target</param>
        private Result GenerateAlerts(CheckStatus checkStatus)
        {
            Logger.TraceInformation("GenerateAlerts Begin");

            // All alerts are built before the install check, so on the early return the unused
            // ones are discarded. new Guid throws FormatException if a constant is malformed.
            var AlertStoreFrontIsInstalled = new Alert(new Guid(Alert_StoreFront_Is_Not_Installed));
            var AlertDefaultDomainService = new Alert(new Guid(Alert_Default_Domain_service));
            var AlertCredentialWalletService = new Alert(new Guid(Alert_Credential_Wallet_service));
            var AlertKerberosPortNotOpen = new Alert(new Guid(Alert_Kerberos_Port_Not_opened));
            var AlertLdapPortNotOpen = new Alert(new Guid(Alert_LDAP_Port_Not_opened));
            var AlertChangeExpiredPasswordPortNotOpen = new Alert(new Guid(Alert_Change_Expired_Password_Port_Not_opened));
            var AlertBaseUrlFqdnNotInUse = new Alert(new Guid(Alert_BaseUrl_FQDN_Not_In_Use));
            var AlertBaseUrlLocalIpNotResolved = new Alert(new Guid(Alert_BaseUrl_LocalIP_Not_Resovled));
            var AlertAppPoolClrVersionNotMatched = new Alert(new Guid(Alert_AppPool_ClrVersion_Not_Matched));
            var AlertCertificateNotInstalled = new Alert(new Guid(Alert_Certificate_Not_Installed));
            var AlertCertificateExpired = new Alert(new Guid(Alert_Certificate_Expired));
            var AlertCertificateExpiring = new Alert(new Guid(Alert_Certificate_Expiring));
            var AlertChainIncomplete = new Alert(new Guid(Alert_Certificate_Chain_Incomplete));
            var AlertXMLPortNotConsistency = new Alert(new Guid(Alert_XML_Port_Match));

            // Data must be a PayloadData instance, or this cast throws InvalidCastException.
            PayloadData payload = (PayloadData)checkStatus.Data;
            var result = new Result();

            // When the product is not installed, the result holds only this failed alert. None of
            // the other checks are evaluated or added.
            if (!payload.IsSFInstalled)
            {
                AlertStoreFrontIsInstalled.Result = "Failed";
                result.HealthCheckAlerts.Add(AlertStoreFrontIsInstalled);
                Logger.TraceInformation("GenerateAlerts End");
                // The logger is closed on both exit paths of this method.
                Logger.Close();
                return result;
            }

            //StoreFront architecture: DD, CW, ACS, DC, CRMS, OD, SS, SS1, Flyout
            //Alert if Default Domain Service is not running 
            //Exepcted Monitoring result: Running
            AlertStoreFrontIsInstalled.Result = "Passed";
            // A passed install alert is still reported, so a healthy server lists every check, not
            // just the failures.
            result.HealthCheckAlerts.Add(AlertStoreFrontIsInstalled);

            // The service and DNS checks below attach no Data, even on failure.
            if (!payload.IsDefaultDomainServiceRunning)
            {
                AlertDefaultDomainService.Result = "Failed";
            }
            else
            {
                AlertDefaultDomainService.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertDefaultDomainService);

            //Alert if Credential Wallet(CDF-Wallet) is not running
            //Expected Monitoring Result: Running
            if (!payload.IsCredentialWalletServiceRunning)
            {
                AlertCredentialWalletService.Result = "Failed";
            }
            else
            {
                AlertCredentialWalletService.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertCredentialWalletService);

            //Alert if Required Kerberos port opened at domain controller within network to talk to KDC
            //Kerberos: 88
            //Expected Monitoring Result: Port Opened
            if (!payload.IsKerberosPortOpened)
            {
                AlertKerberosPortNotOpen.Result = "Failed";
                // DCName is attached only on failure; passed alerts carry no Data. The LDAP and
                // password-change port alerts follow the same rule.
                AlertKerberosPortNotOpen.Data = new { DCName = payload.DCName };
            }
            else
            {
                AlertKerberosPortNotOpen.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertKerberosPortNotOpen);

            //Alert if Required LDAP port opened at domain controller within network to use LDAP
            //LDAP: 389
            if (!payload.IsLDAPPortOpened)
            {
                AlertLdapPortNotOpen.Result = "Failed";
                AlertLdapPortNotOpen.Data = new { DCName = payload.DCName };
            }
            else
            {
                AlertLdapPortNotOpen.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertLdapPortNotOpen);

            //Alert if Required Change Expired Password port opened at domain controller within network
            //This port is used when user password is expired but is about to renew, so to change password dynamically, user will be left to visit this change password link
            //Expected Monitoring result: Port Opened
            if (!payload.IsChangeExpiredPasswordPortOpened)
            {
                AlertChangeExpiredPasswordPortNotOpen.Result = "Failed";
                AlertChangeExpiredPasswordPortNotOpen.Data = new { DCName = payload.DCName };
            }
            else
            {
                AlertChangeExpiredPasswordPortNotOpen.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertChangeExpiredPasswordPortNotOpen);

            //Alert if DNS record for StoreFront is not created
            //Exepcted Monitoring Result: Passed
            if (!payload.IsBaseUrlFqdnInUse)
            {
                AlertBaseUrlFqdnNotInUse.Result = "Failed";
            }
            else
            {
                AlertBaseUrlFqdnNotInUse.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertBaseUrlFqdnNotInUse);

            //Alert if Local IP resovled to base url is not detected
            //Exepcted Monitoring Result: Passed
            if (!payload.IsBaseUrlResolvedToLocalIp)
            {
                AlertBaseUrlLocalIpNotResolved.Result = "Failed";
            }
            else
            {
                AlertBaseUrlLocalIpNotResolved.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertBaseUrlLocalIpNotResolved);

            //Alert if ClrVersion of APPPOOL/ObrotroDeliveryServicesAuthentication is not correct
            //Exepcted Monitoring Result: Passed
            if (!payload.IsAppPoolObrotroDeliveryServicesAuthenticationClrVersionCorrect)
            {
                AlertAppPoolClrVersionNotMatched.Result = "Failed";
            }
            else
            {
                AlertAppPoolClrVersionNotMatched.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertAppPoolClrVersionNotMatched);

            //Alert if  the certificate of base url (https) is not bound to the SSL port
            //Exepcted Monitoring Result: Passed
            if (payload.CertificateNotBound)
            {
                AlertCertificateNotInstalled.Result = "Failed";
                // The SSL port is reported so the failing binding can be identified.
                AlertCertificateNotInstalled.Data = new { SSLPort = payload.SSLPort };
            }
            else
            {
                AlertCertificateNotInstalled.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertCertificateNotInstalled);

            // Alert if the certificate chain of base url (https) expired within chain
            //Exepcted Monitoring Result: Passed
            if (payload.SubjectExpiredInChain)
            {
                AlertCertificateExpired.Result = "Failed";
                // ExpiredSubjects must be non-null whenever SubjectExpiredInChain is true, since
                // Select throws on null. For example, {"CN=a", "CN=b"} becomes "[CN=a],[CN=b]",
                // and an empty list gives an empty string.
                AlertCertificateExpired.Data = new { ExpiredSubjects = string.Join(",", payload.ExpiredSubjects.Select(subject => "[" + subject + "]")) };
            }
            else
            {
                AlertCertificateExpired.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertCertificateExpired);

            //Alert if certificate chain of base url (https) is about to expire
            //Expected Monitoring Result: Passed
            if (payload.SubjectExpiringInChain)
            {
                AlertCertificateExpiring.Result = "Failed";
                // ExpiringSubjects must be non-null whenever SubjectExpiringInChain is true. It is
                // formatted the same way as the expired list, for example "[CN=a],[CN=b]".
                AlertCertificateExpiring.Data = new { ExpiringSubjects = String.Join(",", payload.ExpiringSubjects.Select(subject => "[" + subject + "]")) };
            }
            else
            {
                AlertCertificateExpiring.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertCertificateExpiring);

            //Alert if a subject is missing when searching chain of base url (https) certificate
            //Exepcted Monitoring Result: Passed
            if (payload.MissingSubjectInChain)
            {
                AlertChainIncomplete.Result = "Failed";
                // The brackets show the subject's exact extent. A null LeafSubject concatenates as
                // empty and yields "[]".
                AlertChainIncomplete.Data = new { LeafSubject = "[" + payload.LeafSubject + "]" };
            }
            else
            {
                AlertChainIncomplete.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertChainIncomplete);

            //Alert if the port defined in the file does not match the XML port
            //Exepcted Monitoring Result: Passed
            if (!payload.IsXMLPortMatch)
            {
                AlertXMLPortNotConsistency.Result = "Failed";
                // Both values are reported so the mismatch is visible. This code does not compare
                // them; it relies on IsXMLPortMatch.
                AlertXMLPortNotConsistency.Data = new { PortInFile = payload.PortInFile, XMLPort = payload.XMLPort };
            }
            else
            {
                AlertXMLPortNotConsistency.Result = "Passed";
            }
            result.HealthCheckAlerts.Add(AlertXMLPortNotConsistency);

            Logger.TraceInformation("GenerateAlerts End");
            Logger.Close();
            return result;
       }
    }
}
