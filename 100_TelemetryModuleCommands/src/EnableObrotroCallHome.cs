/*
 * Enables scheduled upload once the user confirms or passes AcceptUploadWarning. It takes a source
 * token from one of three parameter sets, validates the optional Collect JSON and stores it in the
 * registry. It then asks the telemetry service over its named pipe to persist a token of type
 * Upload, or UploadGrant when MasterImage is set. Collect validation deserializes the text into
 * CollectorParameters. When sfb is enabled, it also checks each listed account against the
 * accounts that own local user profiles, found through a WMI query.
 */
using System;
using System.Security.Principal;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using Microsoft.Win32;
using Microsoft.CSharp;
using Telemetry;
using Telemetry.Communication;
using Telemetry.Resource;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Telemetry.NamedPipeWrapper;

namespace TelemetryModule.Commands
{
    /// <summary>
    /// With ConfirmImpact High, ShouldProcess prompts under the default $ConfirmPreference. The
    /// prompt appears unless AcceptUploadWarning is given or -Confirm:$false is passed.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Enable, "ObrotroCallHome",
        SupportsShouldProcess = true,
        ConfirmImpact = ConfirmImpact.High)]
    public class EnableObrotroCallHome : CmdletBase
    {
        private readonly string ShouldProcessVerboseDescription = "Configure Call Home to enable scheduled upload to Obrotro";
        private readonly string ShouldProcessVerboseWarning = 
            Strings.EnableScheduleUploadDetails + Strings.TelemetryUploadPurposeAndConfirm;
        private readonly string ShouldProcessCaption = Strings.ScheduleUploadCaption;
        /// <summary>
        /// Collect is written here only after ValidateCollectParameter has accepted it.
        /// </summary>
        private const string DefaultCollect = @"HKLM:Software\Obrotro\Telemetry[DefaultCollect]";

        [Parameter(Mandatory = true, Position = 1, ParameterSetName = "Credential")]
        public PSCredential Credential { get; set; }

        [Parameter(Mandatory = true, Position = 1, ParameterSetName = "UploadToken")]
        public string UploadToken { get; set; }

        [Parameter(Mandatory = true, Position = 1, ParameterSetName = "UploadGrantToken")]
        public string UploadGrantToken { get; set; }

        [Parameter(Mandatory = false)]
        public string Collect { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter MasterImage { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter AcceptUploadWarning { get; set; }

        /// <summary>
        /// Pairs the caller's token with the type it was issued as, so the service can convert it
        /// into the destination type chosen in ProcessRecord.
        /// </summary>
        private class AuthToken
        {
            public string userToken { get; set; }
            public TokenTypeEnum sourceTokenType { get; set; }
        }

        /// <summary>
        /// Checks Credential first, then UploadToken, then UploadGrantToken, and the first one set
        /// wins. A credential is exchanged through RequestUserToken, which ends the cmdlet with a
        /// terminating error if authentication fails. If none is set, userToken stays null and
        /// ProcessRecord sends no pipe request.
        /// </summary>
        private AuthToken getAuthToken()
        {
            AuthToken authToken = new AuthToken();
            if (Credential != null)
            {
                authToken.userToken = RequestUserToken(Credential);
                authToken.sourceTokenType = TokenTypeEnum.Identity;
            }
            else if (!String.IsNullOrEmpty(UploadToken))
            {
                authToken.userToken = UploadToken;
                authToken.sourceTokenType = TokenTypeEnum.Upload;
            }
            else if (!String.IsNullOrEmpty(UploadGrantToken))
            {
                authToken.userToken = UploadGrantToken;
                authToken.sourceTokenType = TokenTypeEnum.UploadGrant;
            }

            return authToken;
        }

        protected override void ProcessRecord()
        {
            // AcceptUploadWarning short-circuits the condition, so the confirmation prompt is
            // never shown when the switch is present.
            if (AcceptUploadWarning ||
                ShouldProcess(ShouldProcessVerboseDescription, ShouldProcessVerboseWarning, ShouldProcessCaption))
            
            {
                // With -MasterImage the service is asked to persist an UploadGrant token;
                // otherwise it persists an Upload token.
                TokenTypeEnum dstTokenType = MasterImage ? TokenTypeEnum.UploadGrant : TokenTypeEnum.Upload;

                // The token is obtained before Collect is validated. A bad credential therefore
                // stops the cmdlet even when Collect is also invalid.
                AuthToken authToken = getAuthToken();

                // Returning here leaves both the registry and the persisted token unchanged; the
                // error has already been written.
                if (!ValidateCollectParameter())
                {
                    return;
                }

                // The test is for null only, so an empty Collect string passes validation and is
                // still written. Only an omitted parameter leaves the stored value untouched.
                if (null != Collect)
                {
                    RegistryHelpers.Set<string>(DefaultCollect, Collect);
                }

                // Reached only when one of the three token parameters produced a value.
                if (null != authToken.userToken)
                {
                    try
                    {
                        // The signed wrapper stays alive until the reply has been handled.
                        using (var tokenSig = new TokenSignature(authToken.userToken))
                        {
                            using (var pipeClient = new PipeClient<TelemetryServiceMessageTypes>(Configuration.Current.TelemetryServiceNamedPipeName))
                            {
                                pipeClient.Connect(5000);
                                // Carries the source type from getAuthToken and the destination
                                // type chosen from MasterImage.
                                var msgPayload = new UpdatePersistedUploadTokenReq(tokenSig.Token, authToken.sourceTokenType, dstTokenType);
                                var rsp = pipeClient.SendRequest<UpdatePersistedUploadTokenReq>(TelemetryServiceMessageTypes.MsgTypeUpdatePersistedUploadTokenReq, msgPayload);

                                HandleUpdateResponse(rsp.MsgType, rsp.Payload);
                            }



                        }
                    }
                    catch (System.Security.SecurityException)
                    {
                        // A SecurityException raised by the token or pipe work becomes a
                        // non-terminating AccessDenied error; other exceptions propagate.
                        WriteError(new ErrorRecord(
                        new Exception("You have no permission to run this cmdlet"),
                        "AccessDenied", // FQID
                        ErrorCategory.PermissionDenied,
                        this));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when Collect is missing or empty. Otherwise it writes a BadCollect error
        /// and returns false if the JSON does not deserialize, if sfb sets both account and
        /// accounts, or if any listed account has no local profile.
        /// </summary>
        private bool ValidateCollectParameter()
        {
            if (String.IsNullOrEmpty(Collect))
            {
                return true;
            }

            JavaScriptSerializer serializer = new JavaScriptSerializer();

            CollectorParameters cp;
            try
            {
                cp = serializer.Deserialize<CollectorParameters>(Collect);
            }
            catch (Exception)
            {
                WriteError(new ErrorRecord(
                    new ArgumentException("The Collect parameter is not in a valid format"),
                    "BadCollect", // FQID
                    ErrorCategory.InvalidArgument,
                    Collect));
                return false;
            }

            // The list stays empty unless sfb is present and enabled, and an empty list makes the
            // profile check pass.
            var userAccounts = new List<string>();

            SfbParameter sfb = cp.sfb;
            if (null != sfb && sfb.enabled)
            {
                // account and accounts are mutually exclusive, so having both is rejected.
                if (null != sfb.account && null != sfb.accounts)
                {
                    WriteError(new ErrorRecord(
                        new ArgumentException("In sfb parameters, account and accounts can't coexist!"),
                        "BadCollect", // FQID
                        ErrorCategory.InvalidArgument,
                        Collect));
                    return false;
                }

                if (null != sfb.account)
                {
                    userAccounts.Add(sfb.account);
                }

                if (null != sfb.accounts)
                {
                    // accounts replaces the list rather than extending it; the check above
                    // guarantees account was not also added.
                    userAccounts = sfb.accounts;
                }
            }

            // Each user profile's SID is translated into an NTAccount name, giving the accounts
            // that have a profile on this machine.
            PowerShell ps = PowerShell.Create();
            ps.AddScript("Get-WmiObject -Class win32_userprofile | select sid, localpath");

            var cachedProfileFolderList = new List<string>();

            foreach (var s in ps.Invoke())
            {
                SecurityIdentifier proFileSid = new SecurityIdentifier((string)s.Members["sid"].Value);
                try
                {
                    // A SID that no longer maps to an account makes Translate throw, and that
                    // profile is skipped by the empty catch.
                    string userAccount = proFileSid.Translate(typeof(NTAccount)).Value;
                    cachedProfileFolderList.Add(userAccount);
                }
                catch (IdentityNotMappedException)
                {
                }
            }

            // All unmatched accounts are reported together in one error, joined with commas.
            var invalidAccounts = GetInValidAccounts(userAccounts, cachedProfileFolderList);
            if (0 == invalidAccounts.Count)
            {
                return true;
            }

            string invalidAccountsStr = "Invalid account(s): " + String.Join(", ", invalidAccounts.ToArray());

            WriteError(new ErrorRecord(
                new ArgumentException(invalidAccountsStr),
                "BadCollect", // FQID
                ErrorCategory.InvalidArgument,
                Collect));
            return false;
        }

        /// <summary>
        /// Returns each entry of accounts, unchanged, that matches no entry of validUsers; an empty
        /// accounts list yields an empty result.
        /// </summary>
        private List<string> GetInValidAccounts(List<string> accounts, List<string> validUsers)
        {
            var invalidAccounts = new List<string>();

            foreach (var fullUserName in accounts)
            {
                // A leading '.' stands for the local host: on host SRV1, '.\alice' is compared as
                // 'SRV1\alice', but '.\alice' is what gets reported if it is unmatched.
                string userName = fullUserName.StartsWith(".")
                    ? Dns.GetHostName() + fullUserName.Substring(1)
                    : fullUserName;

                // OrdinalIgnoreCase lets 'srv1\Alice' match the profile name 'SRV1\alice'.
                if (!validUsers.Any(x => x.Equals(userName, StringComparison.OrdinalIgnoreCase)))
                {
                    invalidAccounts.Add(fullUserName);
                }
            }

            return invalidAccounts;
        }


        private void HandleUpdateResponse(TelemetryServiceMessageTypes msgType, byte[] payload)
        {
        }
    }
}
