using System;
using System.Management.Automation;
using System.IO;
using System.Threading.Tasks;
using Telemetry;
using Telemetry.Communication;
using Telemetry.Resource;
using Configuration = Telemetry.Configuration;

namespace TelemetryModule
{
    /// <summary>
    /// Shared helpers for the cmdlets that need a user token, a token lifetime or path checks;
    /// cmdlets that need none derive from PSCmdlet directly.
    /// </summary>
    public class CmdletBase : PSCmdlet
    {
        /// <summary>
        /// Thin wrap of CisClient.RequestUserToken
        /// Request a CIS user token with specified credential
        /// </summary>
        /// <returns>return a validated user token</returns>
        public string RequestUserToken(PSCredential credential)
        {
            // workaround: current user name may be prefixed with "\", which is a legal char in powershell variable,
            // remove it since such a user name is not accepted by PowerShell 2.0
            var userName = credential.UserName.Trim();
            // Only hosts at major version 2 or lower get one leading slash or backslash stripped;
            // newer hosts pass the trimmed name through unchanged.
            if (CommandRuntime.Host.Version.Major <= 2 && (userName.StartsWith("/") || userName.StartsWith(@"\")))
            {
                userName = userName.Substring(1);
            }

            string token;
            Exception exception = CisClient.RequestUserToken(userName, credential.GetNetworkCredential().Password,
                out token);

            if (exception != null)
            {
                // ThrowTerminatingError throws, so the return below is never reached and a caller
                // only ever sees a non-null token or an exception.
                ThrowTerminatingError(new ErrorRecord(
                    exception,
                    ErrorIdentifier.UserAuthenticationNoResult.ToString(),
                    ErrorCategory.InvalidResult,
                    this)
                {
                    ErrorDetails = new ErrorDetails(string.Format("{0}\n{1}",
                                                                  Strings.CISInvalidCredentialsException,
                                                                  exception.Message))
                });
                return null;
            }
            return token;
        }

        /// <summary>
        /// Calculate the time span (in seconds) from now to the time specified by ValidUntil.
        /// </summary>
        /// <param name="validUntil">The given time specified by user</param>
        /// <returns>The time span from now to the time specified by ValidUntil in seconds</returns>
        protected static int CalculateExpiration(DateTime validUntil)
        {
            // An unset ValidUntil maps to 0, which callers pass on as the expiration instead of a
            // lifetime.
            if (validUntil == default(DateTime))
            {
                return 0;
            }
            // Local time is compared with validUntil as given, so a ValidUntil in UTC shifts by
            // the machine's offset.
            DateTime utcNow = DateTime.Now;
            if (validUntil <= utcNow)
            {
                throw new PSArgumentOutOfRangeException("ValidUntil");
            }
            TimeSpan span = validUntil - utcNow;
            // Seconds are rounded, not truncated: ValidUntil 90.6 s ahead gives 91. Spans beyond
            // Int32.MaxValue seconds, about 68 years, make Convert.ToInt32 throw
            // OverflowException.
            return Convert.ToInt32(span.TotalSeconds);
        }

        /// <summary>
        /// Validate if the user specified output path is valid
        /// If valid, create the output directory
        /// If invalid, write corresponding error
        /// </summary>
        /// <param name="path">The user specified path</param>
        /// <returns>true: valid, false: invalid</returns>
        protected bool ValidateOutputPath(string path)
        {
            // Null means no path was given and counts as valid; only the empty string is rejected.
            if (path == null) return true;
            if (string.IsNullOrEmpty(path))
            {
                WriteError(new ErrorRecord(new Exception(), null, ErrorCategory.InvalidArgument, null)
                {
                    ErrorDetails = new ErrorDetails("Invalid Path: " + path)
                });
                return false;
            }

            var directory = Path.GetDirectoryName(path);

            // A bare file name has an empty directory part, so nothing is created and the file
            // lands in the current directory.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return true;
        }

        /// <summary>
        /// Writes a non-terminating error and returns false when the path is null or no file exists
        /// there; a directory path also fails, since File.Exists is false for directories.
        /// </summary>
        protected bool ValidateSavedBundlePath(string path)
        {
            var ret = path != null && File.Exists(path);

            if (!ret)
            {
                WriteError(new ErrorRecord(new Exception(), null, ErrorCategory.InvalidArgument, null)
                {
                    ErrorDetails = new ErrorDetails("Could not find the file " + path)
                });
            }
            return ret;
        }

        /// <summary>
        /// Thin wrap of CisClient.GetUploadTokenAsync() and CisClient.GetUploadGrantTokenAsync
        /// </summary>
        /// <param name="credential">input parameter for CisClient.GetUploadGrantTokenAsync() if not null. Each call will request an new CIS user token with specified credential</param>
        /// <param name="uploadGrantToken">input parameter for CisClient.GetUploadTokenAsync() if credential is null</param>
        /// <returns>a valid upload token, or null for failure</returns>
        public async Task<string> GetUploadToken(PSCredential credential, string uploadGrantToken)
        {
            string uploadToken = null;
            // The grant token is minted here only when a credential is given and no grant token
            // was passed; only a token minted here is revoked below, so a caller's grant token
            // stays valid.
            var client = new CisClient(null);

            // NOTE: NEVER revoke token with specified credential which does not belong to CIS
            bool grantTokenCreated = uploadGrantToken == null && credential != null;

            if (credential != null)
            {
                // A rejected credential ends the cmdlet inside RequestUserToken, so no user token
                // leaks unrevoked from this path.
                string userToken = RequestUserToken(credential);

                // The user token is needed only to obtain the grant token and is revoked straight
                // after, whether or not a grant token came back.
                uploadGrantToken = await client.GetUploadGrantTokenAsync(userToken);

                // just revoke this CIS user token
                client.RevokeTokenAsync(userToken).Wait();
            }

            // With neither credential nor grant token this stays null and the method returns null.
            if (uploadGrantToken != null)
            {
                uploadToken = await client.GetUploadTokenAsync(uploadGrantToken);
            }

            // revoke this upload grant token if it's derived from CIS user token
            if (grantTokenCreated)
            {
                client.RevokeTokenAsync(uploadGrantToken).Wait();
            }

            return uploadToken;
        }
    }
}
