/*
 * Fetches a store service's settings with Get-DSStoreServiceSummary and maps the first returned
 * object into a StoreSiteSummary. SetResult hands that object to ToStoreSiteSummary, which reads
 * simple members directly and passes grouped data to helpers: farmsets, gateway keys, the three
 * generic application options and the secure access settings. Until SetResult finds a result,
 * StoreSummary stays null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Wing.PowerShell.Commands;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using static Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.PowerShellObjectUtils;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class GetStoreServiceSummary : PowerShellCommandBase, IPowerShellCommand
    {
        #region Constructors

        public GetStoreServiceSummary(IISSiteDetails siteDetails)
        {
            // Checked up front, so a null argument fails with the parameter named when the command
            // is built, rather than later when its Id is read.
            if (siteDetails == null)
            {
                throw new ArgumentNullException("siteDetails");
            }

            Parameters.Add("SiteId", siteDetails.Id);
            Parameters.Add("VirtualPath", siteDetails.VirtualPath);
        }
       
        #endregion

        #region IPowerShellCommand members

        #region Properties

        public string CommandText
        {
            get { return "Get-DSStoreServiceSummary"; }
        }

        #region PowerShell result properties

        public StoreSiteSummary StoreSummary
        {
            get;
            private set;
        }

        #endregion PowerShell result properties

        #endregion Properties

        #region Member methods

        public void SetResult(Collection<PSObject> results)
        {
            // No output leaves StoreSummary unchanged, and any objects after the first are
            // ignored.
            if (!results.HasResult())
            {
                return;
            }

            StoreSummary = ToStoreSiteSummary(results[0]);
        }

        private static StoreSiteSummary ToStoreSiteSummary(PSObject psObject)
        {
            // Certificates are read before the object is built, so each is wrapped in a
            // Certificate only when present; a missing one leaves its property null.
            var serviceTokenCertificate = psObject.GetCertificateMemberValue("ServiceTokenCertificate");
            var iisCertificate = psObject.GetCertificateMemberValue("IISCertificate");

            var result = new StoreSiteSummary
            {
                Url = psObject.GetStringMemberValue("Url"),
                IISSiteDetails = IISUtils.GetIISSiteDetails(psObject),
                IISCertificate = iisCertificate == null ? null : new Certificate(iisCertificate),
                ServiceId = psObject.GetStringMemberValue("ServiceId"),
                ServiceTokenCertificate = serviceTokenCertificate == null ? null : new Certificate(serviceTokenCertificate),
                ServiceTokenCertificateId = psObject.GetStringMemberValue("ServiceTokenCertificateId"),
                IsApplicationSyncEnabled = psObject.GetBoolMemberValue("IsApplicationSyncEnabled"),
                GenericApplicationsOptions = GetGenericApplicationsOptions(psObject),
                SecureAccessOptions = GetSecureAccessOptions(psObject),
                UseHttps = psObject.GetBoolMemberValue("UseHttps"),
                IsPnaSupportEnabled = psObject.GetBoolMemberValue("IsPNASupportEnabled"),
                IsKerberosDelegationEnabled = psObject.GetBoolMemberValue("IsKerberosDelegationEnabled"),
                IsLockedDown = psObject.GetBoolMemberValue("IsLockedDown"),
                IsAnonymous = psObject.GetBoolMemberValue("IsAnonymous"),
                AuthServiceSiteId = psObject.GetLongMemberValue("AuthServiceSiteId"),
                AuthServiceVirtualPath = psObject.GetStringMemberValue("AuthServiceVirtualPath")
            };

            // Farmsets and GatewayKeys are filled by adding to lists the new summary already
            // holds, rather than being assigned in the initializer.
            result.Farmsets.AddRange(WingPowerShellHelper.GetFarmSets(psObject));
            result.GatewayKeys.AddRange(GetGatewayKeys(psObject));

            return result;
        }

        /// <summary>
        /// Public and static, so gateway keys can be read from a PSObject without running this
        /// command.
        /// </summary>
        public static List<string> GetGatewayKeys(PSObject psObject)
        {
            return psObject.GetMemberValues<string>("GatewayKeys").ToList();
        }

        /// <summary>
        /// All three products follow one pattern: each pairs an IsXEnabled flag member with an
        /// XDeliveryOption member that shares its prefix.
        /// </summary>
        private static GenericApplicationsOptions GetGenericApplicationsOptions(PSObject psObject)
        {
            return new GenericApplicationsOptions
            {
                GoToMeeting = GetGenericApplicationOptions(psObject, "IsGoToMeetingEnabled", "GoToMeetingDeliveryOption"),
                GoToTraining = GetGenericApplicationOptions(psObject, "IsGoToTrainingEnabled", "GoToTrainingDeliveryOption"),
                GoToWebinar = GetGenericApplicationOptions(psObject, "IsGoToWebinarEnabled", "GoToWebinarDeliveryOption")
            };
        }

        private static GenericApplicationOptions GetGenericApplicationOptions(PSObject psObject, string enabledMemberName, string deliveryOptionMemberName)
        {
            return new GenericApplicationOptions
            {
                Enabled = psObject.GetBoolMemberValue(enabledMemberName),
                DeliveryOption = GetDeliveryOption(psObject, deliveryOptionMemberName)
            };
        }

        /// <summary>
        /// For all three products, the member value is turned into text and parsed as a
        /// GoToMeetingOption. Text that Enum.Parse cannot match throws an ArgumentException, and
        /// the whole summary then fails to build.
        /// </summary>
        private static GoToMeetingOption GetDeliveryOption(PSObject psObject, string name)
        {
            var deliveryOption = psObject.GetMemberValue(name);
            return (GoToMeetingOption)Enum.Parse(typeof(GoToMeetingOption), deliveryOption.ToString());
        }

        private static SecureAccessOptions GetSecureAccessOptions(PSObject psObject)
        {
            // Built step by step because STAUrls is a list the object already holds, which is
            // filled with AddRange rather than assigned.
            var result = new SecureAccessOptions();

            result.EnableSecureGateway = psObject.GetBoolMemberValue("IsSecureAccessEnabled");
            result.Address = psObject.GetStringMemberValue("SecureAccessAddress");
            result.Port = psObject.GetIntMemberValue("SecureAccessPort");
            result.STAUrls.AddRange(GetSTAUrls(psObject));

            return result;
        }

        private static IEnumerable<string> GetSTAUrls(PSObject psObject)
        {
            // The member must hold an object array, or the cast throws InvalidCastException. Each
            // entry is then cast to string.
            var staUrls = (object[])psObject.GetMemberValue("SecureAccessSTAUrls");
            // This iterator runs lazily, so the casts happen only when AddRange in
            // GetSecureAccessOptions enumerates it.
            foreach (var entry in staUrls)
            {
                yield return (string)entry;
            }
        }
        #endregion Member methods

        #endregion IPowerShellCommand members
    }
}
