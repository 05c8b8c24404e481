/*
 * Keeps a local copy of the health-check script package in step with the copy on a download
 * server. AutoUpdate runs three steps in order. CheckVersion hashes the newest local package,
 * fetches the JSON DiagnoseInfo and compares hashes. GetDiagnosePackageFromSymbolServer then
 * downloads, unpacks, hash-checks and installs the package into a folder named for its version.
 * RemoveOldVersion last prunes older version folders. The diagnoseInfo field carries the server
 * data from the check to the download. Every server URL is first probed by VerifyUrlCertificate.
 * Failures are logged and swallowed, so a failed update leaves the installed version as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Logging = ScoutUtil.Utils.Common.Logging;
using System.Text.RegularExpressions;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
namespace ScoutUtil.Utils.HealthCheck
{
    public class AutoUpdateDiagnose
    {
        /// <summary>
        /// Stays null until a server fetch succeeds, and is then reused by
        /// GetDiagnosePackageFromSymbolServer so the JSON is not fetched twice.
        /// </summary>
        internal DiagnoseInfo diagnoseInfo;

        private const string expectCertSubjectCN = "obrotro.com";
        private const string expectCertSubjectCNConfiged = ".blob.core.windows.net";
        private const string expectUrlPrefix = "diagfilesbucket.storage.example";
        private const int lengthOfUrlHead = 8;

        public string ExpectCertSubjectCN { get; set; }

        /// <summary>
        /// Taken from HealthCheckContext.CDNURL when the object is built, so a later change to that
        /// value does not reach an existing instance.
        /// </summary>
        internal string supptoolsUrl = HealthCheckContext.CDNURL;
        public AutoUpdateDiagnose()
        {
            ExpectCertSubjectCN = expectCertSubjectCN;
        }

        /// <summary>
        /// The parameter is object so the method can be a ParameterizedThreadStart. TLS 1.1 and 1.2
        /// are added to the process-wide protocol flags before any request. RemoveOldVersion runs
        /// even when no update is needed.
        /// </summary>
        public void AutoUpdate(object diagnoseName)
        {
                System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                if (CheckVersion(diagnoseName as string))
                {
                    GetDiagnosePackageFromSymbolServer(diagnoseName as string);
                }
                RemoveOldVersion();
        }

        /// <summary>
        /// The folders have to exist before the thread starts, because the hashing and cleanup code
        /// lists the scripts folder. The thread is a background thread, so it does not keep the
        /// process alive at exit.
        /// </summary>
        public void AutoUpdateBackground(string diagnoseName)
        {
            SetDiagnoseDirectory();
            Thread autoUpdateDiagnoseThread = new Thread(AutoUpdate) { IsBackground = true };
            autoUpdateDiagnoseThread.Start(diagnoseName);
        }

        /// <summary>
        /// Returns true only when server info was fetched with a non-empty hash, and the local hash
        /// is empty or differs. The comparison is ordinal and case-sensitive, while local hashes
        /// are lowercase hex, so a server hash given in capital letters always reads as changed. If
        /// the certificate check fails and diagnoseInfo is still null, the result is false.
        /// </summary>
        public virtual bool CheckVersion(string diagnoseName)
        {
            bool res = false;
            string localHash = GetSHA256HashFromLocalFile(diagnoseName);

            if (VerifyUrlCertificate(supptoolsUrl))
            {
                GetDiagnoseInfoFromSymbolServer(supptoolsUrl);
            }

            if (null != diagnoseInfo)
            {
                string serverHash = diagnoseInfo.sha256;
                if (string.IsNullOrEmpty(serverHash))
                {
                    res = false;
                    Logging.Debug("Server sha256 is empty.");
                }
                else if (string.IsNullOrEmpty(localHash))
                {
                    res = true;
                    Logging.Debug("Local sha256 is empty, health check bundles need update.");
                }
                else if (serverHash.Equals(localHash))
                {
                    res = false;
                    Logging.Debug("Server sha256 is the same.");
                }
                else
                {
                    res = true;
                    Logging.Debug("Health check bundles need update.");
                }
            }
            else
            {
                res = false;
                Logging.Debug("JSON is empty.");
            }
            return res;
        }

        public void GetDiagnoseInfoFromSymbolServer(string url)
        {
            WebClient client = null;
            try
            {
                client = new WebClient();
                // The download goes through the virtual getWebStringFromUrl, so a subclass can
                // supply the JSON without a network call.
                string json = getWebStringFromUrl(url, client);
                // A fetch that fails leaves diagnoseInfo as it was. JSON with missing keys gives
                // null properties, and the callers check those.
                diagnoseInfo = JsonConvert.DeserializeObject<DiagnoseInfo>(json);
                Logging.Debug("Get diagnose info from symbol server.");
            }
            catch (WebException ex)
            {
                Logging.Error("GetDiagnoseInfoFromSymbolServer Web Exception: " + ex.Message);
            }
            catch (Exception ex)
            {
                Logging.Error("GetDiagnoseInfoFromSymbolServer Failed: " + ex.Message);
            }
            finally 
            {
                client.Dispose();
            }
        }

        public virtual string getWebStringFromUrl(string url, WebClient client) {
            return client.DownloadString(url);
        }

        /// <summary>
        /// Fetches the server info only if CheckVersion did not already do it. The package URL from
        /// the JSON goes through the same certificate check before anything is downloaded.
        /// </summary>
        public virtual void GetDiagnosePackageFromSymbolServer(string diagnoseName)
        {
            if (null == diagnoseInfo)
            {
                if (VerifyUrlCertificate(supptoolsUrl))
                {
                    GetDiagnoseInfoFromSymbolServer(supptoolsUrl);
                }
            }

            if (null != diagnoseInfo)
            {
                string url = diagnoseInfo.url;
                if (!string.IsNullOrEmpty(url))
                {
                    if (VerifyUrlCertificate(url))
                        GetDiagnosePackage(url, diagnoseName);
                }
            }
        }

        public void SetDiagnoseDirectory()
        {
            if (false == Directory.Exists(HealthCheckConstants.HealthCheckRootPath))
            {
                Directory.CreateDirectory(HealthCheckConstants.HealthCheckRootPath);
            }
            if (false == Directory.Exists(HealthCheckConstants.HealthCheckDataPath))
            {
                Directory.CreateDirectory(HealthCheckConstants.HealthCheckDataPath);
            }
            if (false == Directory.Exists(HealthCheckConstants.HealthCheckScriptPath))
            {
                Directory.CreateDirectory(HealthCheckConstants.HealthCheckScriptPath);
            }
        }

        /// <summary>
        /// Makes a full request to the URL, and then accepts the certificate that the service point
        /// recorded. A validation failure in the callback makes GetResponse throw, which is logged,
        /// and the method returns false.
        /// </summary>
        public virtual bool VerifyUrlCertificate(string url)
        {
            bool res = false;
            try
            {
                HttpWebRequest req = WebRequest.CreateHttp(url);
                req.ServerCertificateValidationCallback = req.ServerCertificateValidationCallback + ServerCertificateValidationCallback;
                using (HttpWebResponse wsponse = (HttpWebResponse)req.GetResponse())
                {
                    X509Certificate cert = req.ServicePoint.Certificate;
                    Logging.Debug(string.Format("Certificate Subject : {0}, Issuer={1} ", cert.Subject, cert.Issuer));
                    
                    if (cert.Subject.Contains(ExpectCertSubjectCN) || 
                        (!supptoolsUrl.Equals(AppConfig.defaultcdnURL) && 
                        url.ToLower().IndexOf(expectUrlPrefix) == lengthOfUrlHead && 
                        cert.Subject.ToLower().EndsWith(expectCertSubjectCNConfiged)))
                    {
                        res = true;
                    }
                }
            }
            catch(Exception ex)
            {
                Logging.Error("VerifyUrlCertificate Failed: " + ex.Message);
            }
            return res;
        }

#region private method
        /// <summary>
        /// Keep the last CheckScriptsVersionCount versions. Remove others.
        /// </summary>
        private void RemoveOldVersion()
        {
            List<string> PaletteVersions = new List<string>();
            // The regex is not anchored, but the length-10 test below makes it match the whole
            // name.
            string patternCheckVersion = @"20[0-9][0-9][0-1][0-9][0-3][0-9][0-2][0-9]";
            try
            {
                DirectoryInfo ScriptDir = new DirectoryInfo(HealthCheckConstants.HealthCheckScriptPath);
                // All the names that match are ten digits long, so sorting them as strings puts
                // them in numeric order, smallest first.
                foreach (DirectoryInfo d in ScriptDir.GetDirectories().OrderBy(d => d.Name).ToArray())
                {
                    //Pick up directories with names follow the pattern
                    if((d.Name.Length == 10) && (Regex.IsMatch(d.Name, patternCheckVersion)))
                    {
                        PaletteVersions.Add(d.FullName);
                    }
                }
                // Deletes all but the last CheckScriptsVersionCount names. With five matching
                // folders and a count of 3, indexes 0 and 1 are removed. A count of zero or less
                // deletes nothing.
                for (int i = 0; i < PaletteVersions.Count - HealthCheckConstants.CheckScriptsVersionCount; i++)
                {
                    Directory.Delete(PaletteVersions[i], true);
                    Logging.Debug("Delete " + PaletteVersions[i]);
                }
            }catch(Exception e)
            {
                // An error stops the loop, so folders later in the list are kept until the next
                // run.
                Logging.Error("Delete directory Failed: " + e);
            }
        }

        /// <summary>
        /// Download the diagnose package from symbol server, use client build in method. 
        /// </summary>
        /// <param name="url">the url of the package</param>
        private void GetDiagnosePackage(string url, string diagnoseName)
        {
            WebClient client = null;
            try
            {
                // The version becomes a folder name below, so empty values, names with
                // path-invalid characters, "." and ".." are rejected to keep the result inside the
                // scripts folder.
                string version = diagnoseInfo.version;
                if (string.IsNullOrEmpty(version) ||
                    version.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
                    version == "." || version == "..")
                {
                    Logging.Warning("GetDiagnosePackage Failed: invalid version " + version);
                    return;
                }

                // Create a tmp directory for extrcting from the zip
                string tmpPath = HealthCheckConstants.HealthCheckScriptPath + "\\tmp";
                // The tmp folder is cleared on each run, so leftovers from an earlier failed run
                // cannot mix with this download.
                if (Directory.Exists(tmpPath))
                {
                    Directory.Delete(tmpPath, true);
                    Logging.Debug("Delete existing folder tmp.");
                }
                Directory.CreateDirectory(tmpPath);
                Logging.Debug("Create new folder tmp:" + tmpPath);

                // Download the package zip into tmp folder
                string fileName = tmpPath + "\\" + diagnoseName.ToUpper() + ".zip";
                client = new WebClient();
                client.DownloadFile(url, fileName);
                Logging.Debug("Download diagnose package.");

                // Extract everything into temp folder
                System.IO.Compression.ZipFile.ExtractToDirectory(fileName, tmpPath);
                Logging.Debug("Extract diagnose package.");

                // Move CHECKS.zip into a folder with version name
                string tmpCheck = tmpPath + "\\CHECKS.zip"; 
                // The destination uses the version folder that the extracted package is expected
                // to contain.
                string destCheck = tmpPath + "\\" + diagnoseInfo.version + "\\CHECKS.zip";
                if (File.Exists(destCheck))
                {
                    Logging.Debug("Skipping move CHECKS.zip into folder " + diagnoseInfo.version + " since it exists.");
                } else {
                    File.Move(tmpCheck, destCheck);
                    Logging.Debug("Move CHECKS.zip into folder " + diagnoseInfo.version);
                }

                // Move the folder with version name into scripts directory
                string tmpVersionFolder = tmpPath + "\\" + diagnoseInfo.version;
                // The hash is taken over the installed package file, not the downloaded outer zip.
                // It is compared without regard to case, so capital-letter hex from the server
                // still matches.
                string packageHash = GetSHA256Hash(tmpVersionFolder + "\\" + diagnoseName + ".zip");
                if (string.IsNullOrEmpty(packageHash) ||
                    !packageHash.Equals(diagnoseInfo.sha256, StringComparison.OrdinalIgnoreCase))
                {
                    Logging.Warning("GetDiagnosePackage Failed: package sha256 does not match server sha256.");
                    // On a hash mismatch the package stays in tmp and is not installed; the next
                    // run clears tmp.
                    return;
                }
                string destVersionFolder = HealthCheckConstants.HealthCheckScriptPath + "\\" + diagnoseInfo.version;
                // An existing version folder is never overwritten, so a second install of the same
                // version is a no-op.
                if (Directory.Exists(destVersionFolder))
                {
                    Logging.Debug("Skipping move diagnose folder into Scripts since it exists.");
                } else {
                    Directory.Move(tmpVersionFolder, destVersionFolder);
                    Logging.Debug("Move diagnose folder into Scripts.");
                }
            }
            catch (WebException ex)
            {
                Logging.Warning("GetDiagnosePackage Web Exception: " + ex.Message);
            }
            catch (Exception ex)
            {
                Logging.Warning("GetDiagnosePackage Failed: " + ex.Message);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                }
            }
        }

        /// <summary>
        /// Calculate the sha256 hash of the specified file.
        /// </summary>
        /// <param name="fileName">the file</param>
        internal string GetSHA256Hash(string fileName)
        {
            string res = string.Empty;
            try
            {
                FileStream fileStream = new FileStream(fileName, FileMode.Open);
                SHA256 sha256 = new SHA256CryptoServiceProvider();
                byte[] retVal = sha256.ComputeHash(fileStream);
                fileStream.Close();
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                res = sb.ToString();
                Logging.Debug(string.Format("Get local file sha256: {0}", res));
            } catch (Exception ex) {
                Logging.Error("GetSHA256Hash Failed: " + ex.Message);
            }
            return res;
        }

        /// <summary>
        /// Get the local sha256 hash.
        /// </summary>
        public virtual string GetSHA256HashFromLocalFile(string diagnoseName)
        {
            string res = string.Empty;
            string filePath = string.Empty;

            try
            {
                // Hash the package in the latest version folder
                List<DirectoryInfo> ScriptDirs = new DirectoryInfo(HealthCheckConstants.HealthCheckScriptPath).GetDirectories().OrderByDescending(d => d.Name).ToList<DirectoryInfo>();
                foreach (DirectoryInfo d in ScriptDirs)
                {
                    filePath = d.FullName + "\\" + diagnoseName + ".zip";
                    if (!d.Name.Equals("tmp") && !d.Name.Equals("Common"))
                    {
                        res = GetSHA256Hash(filePath);
                        Logging.Debug(string.Format("Local path: {0}, sha256={1} ", filePath, res));
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Error("GetSHA256HashFromLocalFile failed: " + ex.Message);
            }

            return res;
        }

        /// <summary>
        /// Validate the server certificate
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="certificate">The certificate to validate</param>
        /// <param name="chain">The certificate chain</param>
        /// <param name="sslPolicyErrors">Certificate errors</param>
        /// <returns>true indicates the certificate is okay. false indicated failure.</returns>
        internal bool ServerCertificateValidationCallback(object sender,
                                X509Certificate certificate,
                                X509Chain chain,
                                SslPolicyErrors sslPolicyErrors)
        {
            try
            {
                // Check no error
                if (SslPolicyErrors.None == sslPolicyErrors)
                {
                    Logging.Debug("Certificate OK.");
                    return true;
                }
                // Otherwise, log an event
                Logging.Error("ServerCertificateValidationCallback failed: Certificate ERROR " + sslPolicyErrors);
                // Check domain mismatch
                if (0 != (sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch))
                {
                    Logging.Error("ServerCertificateValidationCallback failed: RemoteCertificateNameMismatch");
                }
                // Check chain errors
                if (0 != (sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors))
                {
                    StringBuilder errorString = new StringBuilder();
                    foreach (X509ChainStatus errorItem in chain.ChainStatus)
                    {
                        errorString.Append("Status code = ");
                        errorString.Append(errorItem.Status);
                        errorString.Append(" ");
                        errorString.Append("Status info = ");
                        errorString.Append(errorItem.StatusInformation);
                        errorString.Append(" ");
                    }
                    Logging.Error("ServerCertificateValidationCallback failed: RemoteCertificateChainErrors " + errorString.ToString());
                }
            }
            catch (Exception ex)
            {
                Logging.Error("ServerCertificateValidationCallback failed: " + ex.Message);
            }

            return false;
        }
#endregion
    }

    /// <summary>
    /// The shape of the server's JSON. Newtonsoft matches keys to these property names, and any key
    /// that is missing stays null.
    /// </summary>
    public class DiagnoseInfo
    {
        public string checkName { get; set; }
        public string sha256 { get; set; }
        public string updateTime { get; set; }
        public string url { get; set; }
        public string version { get; set; }
    }
}
