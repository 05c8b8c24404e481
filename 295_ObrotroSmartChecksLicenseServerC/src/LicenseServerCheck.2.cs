/*
 * Runs a chain of license server health checks, most of them by running PowerShell scripts that
 * sit beside the assembly and reading a result dictionary from the first object each script
 * returns. DoWork calls DoProcess, which first loads the site configuration into mSiteInfo. Every
 * later check reads the server name, ports or URI from mSiteInfo, so that step must come first.
 * Each check writes a status into the shared PayloadData and adds messages to the shared error
 * list. A check returns true when it reached a verdict, even a failing one, and false when it
 * could not finish. Which checks run depends on whether both TCP ports accept connections.
 */
using System;
using System.Collections.Generic;
using Obrotro.SmartChecks.Core;
using System.Management.Automation.Runspaces;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.IO;
using System.Reflection;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Obrotro.SmartChecks.LicenseServerCheck
{
    public class LicenseServerCheck : CheckBase
    {
        /// <summary>
        /// How long the single ping waits, in milliseconds, as passed to Ping.Send.
        /// </summary>
        private const Int32 ICMP_ECHO_TIMEOUT = 3000;
        /// <summary>
        /// Inclusive upper bound for the TimeDelta reported by the time script: a delta of 300
        /// passes and 301 fails.
        /// </summary>
        private const Int32 MAX_TIME_DIFFERENCE = 300;
        /// <summary>
        /// Feed that CheckLSVersion downloads and searches for the newest published release number.
        /// </summary>
        internal const string LS_VERSION_RSS_INFO = "https://downloads.example/content/en_us/downloads/licensing.rss";

        /// <summary>
        /// Error list shared by every check. DoProcess passes it by ref to each check, runPS also
        /// adds exception messages to it directly, and DoWork publishes it as Errors.
        /// </summary>
        private List<String> mErrors;

        /// <summary>
        /// Results of every check, published as Data after DoProcess finishes.
        /// </summary>
        private PayloadData mData;

        /// <summary>
        /// Site settings returned by GetConfigSite.ps1, null until GetConfigSiteInfo runs. The
        /// other checks index its server name, port, URI and product keys, so calling any of them
        /// before that step throws.
        /// </summary>
        internal Dictionary<string, string> mSiteInfo;

        protected override Guid CheckId { get; }

        protected override String CheckName { get; }

        protected override Version CheckVersion { get; }

        /// <summary>
        /// Folder of the loaded assembly with a trailing backslash. runPS prepends it to every
        /// script name, so the scripts must be deployed next to the DLL.
        /// </summary>
        internal string dllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";

        /// <summary>
        /// Sets the fixed identity reported for this check and starts with an empty payload, an
        /// empty error list and no site info.
        /// </summary>
        public LicenseServerCheck() : base()
        {
            CheckId = new Guid("95265818-5be6-433f-8c17-ef315a11f276");
            CheckVersion = new Version(0, 2, 0, 0);
            CheckName = "License Server Check";

            mSiteInfo = null;
            mData = new PayloadData();
            mErrors = new List<string>();
        }

        /// <summary>
        /// Runs the whole check, then exposes the payload and errors through the inherited Data and
        /// Errors properties and closes the logger. The value returned here is never null.
        /// </summary>
        protected override bool? DoWork()
        {
            Logger.TraceInformation("Performing License Server Check Begin");
            var result = DoProcess();

            // Publishing happens after DoProcess, so Data holds whatever statuses were reached
            // even when processing stopped early.
            Data = mData;
            Errors = mErrors;

            Logger.TraceInformation("Performing License Server Check End");

            Logger.Close();

            return result;
        }

        /// <summary>
        /// Returns false as soon as a step that later steps depend on cannot complete; otherwise it
        /// returns the combined result of the remaining checks.
        /// </summary>
        internal bool DoProcess()
        {
            // Nothing below can run without the site info, so a failure here stops everything and
            // leaves the other statuses at their defaults.
            if (!GetConfigSiteInfo(ref mData, ref mErrors)) { return false; }

            var rs = true;
            // The grace period result becomes the starting value of rs, and its status is recorded
            // whichever port path follows.
            rs = CheckGracePeriodStatus(ref mData, ref mErrors);

            // if  port can't connect, check web service status, check firewall status
            if (!CheckTcpPortOpened(ref mData, ref mErrors)) {
                // If port not open, check service status of ls with ws LS port
                PingLicenseServer(ref mData, ref mErrors);
                // A service status script that cannot run aborts before the firewall check, while
                // a FAILED service status still returns true and the firewall check runs.
                if (!CheckServiceStatusWithPort(ref mData, ref mErrors)) { return false; }

                // On this path the ping outcome lands only in PingLSStatus and does not affect rs.
                // The vendor daemon check and the later checks are skipped.
                rs &= CheckFireWall(ref mData, ref mErrors);

                return rs;
            }

            // If port is open, check vdstatus
            if (!CheckVendorDaemonStatus(ref mData, ref mErrors)) { return false; }

            // The &= operator does not short-circuit, so all five checks run even after an earlier
            // one returned false, and rs stays true only if every one succeeded.
            rs &= CheckTimeDifference(ref mData, ref mErrors);
            rs &= CheckServiceRunAsLocalService(ref mData, ref mErrors);
            rs &= CheckOptFile(ref mData, ref mErrors);
            rs &= CheckLSVersion(ref mData, ref mErrors);
            rs &= CheckSADate(ref mData, ref mErrors);

            return rs;
        }

        /// <summary>
        /// Downloads the body of fileUrl in 1024-byte chunks and decodes each chunk as ASCII, so
        /// any non-ASCII byte becomes '?'. Any exception is turned into a returned string that
        /// starts with ACCESS_URL_FAILED followed by the message and URL, and callers detect it
        /// with Contains.
        /// </summary>
        internal static string GetRemoteFile(string fileUrl)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(fileUrl);
                Stream st = ((HttpWebResponse)request.GetResponse()).GetResponseStream();
                int i = 0;
                StringBuilder sb = new StringBuilder();
                byte[] buf = new byte[1024];
                do
                {
                    i = st.Read(buf, 0, buf.Length);
                    // Read returns 0 only at the end of the stream, which ends the loop.
                    if (i == 0) break;

                    sb.Append(Encoding.ASCII.GetString(buf, 0, i));
                }
                while (i > 0);
                return sb.ToString();
            }
            catch (Exception e)
            {
                return "ACCESS_URL_FAILED " + e.Message + ": " + fileUrl;
            }
        }

        /// <summary>
        /// Compares the installed version reported by GetInstalledLSVersion.ps1 with the newest
        /// version named in the download feed. FAILED means a newer release exists. PASSED means
        /// the installed version is equal or newer, or the feed could not be fetched.
        /// </summary>
        internal bool CheckLSVersion(ref PayloadData data, ref List<string> errors)
        {
            data.CheckLSVersionStatus = LSCheckStatus.INTERRUPTED;
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("licenseServerFQDN", mSiteInfo["LicenseServerName"]);
            var psObjects = runPS("GetInstalledLSVersion.ps1", paras);
            // A null result means runPS caught an exception and has already added its message to
            // mErrors; the status stays INTERRUPTED.
            if (psObjects == null)
            {
                errors.Add("Get Installed License Server version failed");
                return false;
            }

            // Expects the first returned object to wrap a Dictionary<string, string>, and another
            // type throws InvalidCastException. The same holds for the other script-based checks
            // except CheckSADate.
            Dictionary<string, string> PSResult = (Dictionary<string, string>)psObjects[0].BaseObject;
            if(PSResult["Result"] == "Success")
            {
                string lsLocal = PSResult["VersionInfo"];
                string lsVersionInfo = GetRemoteFile(LS_VERSION_RSS_INFO);
                // Group 1 captures the full dotted version and groups 2 to 5 its four numeric
                // parts, so Groups.Count is 6 and the loop below visits indices 2 through 5.
                Regex xmlLogex = new Regex(@"License Server for Windows - Version ((\d+)\.(\d+)\.(\d+)\.(\d+)) Build");
                Regex locallogex = new Regex(@"Version: ((\d+)\.(\d+)\.(\d+)\.(\d+)) build");
                Match xmlm = xmlLogex.Match(lsVersionInfo);
                Match locallm = locallogex.Match(lsLocal);
                if (xmlm.Success && locallm.Success)
                {
                    data.LatestLSVersion = xmlm.Groups[1].Value;
                    data.InstalledVersion = locallm.Groups[1].Value;

                    for (int i = 2; i < xmlm.Groups.Count; i++)
                    {
                        int into = 0;
                        int inst = 0;
                        // Both groups matched \d+, so parsing can fail only on a number too large
                        // for Int32.
                        if (!Int32.TryParse(xmlm.Groups[i].Value, out into) || !Int32.TryParse(locallm.Groups[i].Value, out inst))
                        {
                            errors.Add("Parse License Server version failed!");
                            return false;
                        }

                        if (into > inst)
                        {
                            data.CheckLSVersionStatus = LSCheckStatus.FAILED;
                            Logger.TraceInformation(@"New License Server available");
                            return true;
                        }
                        else if (into < inst)
                        {
                            data.CheckLSVersionStatus = LSCheckStatus.PASSED;
                            Logger.TraceInformation(@"Installed version is greater than latest version");
                            return true;
                        }
                    }
                    data.CheckLSVersionStatus = LSCheckStatus.PASSED;
                    Logger.TraceInformation(@"You have installed latest license server.");
                    return true;
                }
                else
                {
                    // A feed that could not be downloaded is logged as a warning and counted as a
                    // pass, with LatestLSVersion left unset. Any other failure to match is
                    // reported as an error.
                    if (lsVersionInfo.Contains("ACCESS_URL_FAILED"))
                    {
                        data.CheckLSVersionStatus = LSCheckStatus.PASSED;
                        Logger.TraceWarning(lsVersionInfo);
                        return true;
                    }
                    errors.Add("Failed while parsing license server version info");
                }
            }
            else
            {
                errors.Add("Failed while execute GetInstalledLSVersion:" + PSResult["Message"]);
            }
            return false;
        }

        /// <summary>
        /// Runs CheckLicInventory.ps1 against the license server URI with the configured product
        /// code, edition and licensing model. It sets two statuses: whether the server certificate
        /// is installed and whether any license's subscription date has expired.
        /// </summary>
        internal bool CheckSADate(ref PayloadData data, ref List<string> errors)
        {
            data.CheckCertInstalledStatus = LSCheckStatus.INTERRUPTED;
            data.CheckSADateExpiredStatus = LSCheckStatus.INTERRUPTED;
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("adminAddress", mSiteInfo["LicenseServerUri"]);
            paras.Add("productCode", mSiteInfo["ProductCode"]);
            paras.Add("productEdition", mSiteInfo["ProductEdition"]);
            paras.Add("licenseMode", mSiteInfo["LicensingModel"]);
            var psObjects = runPS("CheckLicInventory.ps1", paras);
            if (psObjects == null)
            {
                errors.Add("CheckLicInventory Failed: failure while executing Invoke function");
                return false;
            }

            // This script's result is read as Dictionary<string, object> because ExpiredLicense
            // holds a list of per-license dictionaries rather than a string.
            Dictionary<string, object> PSResult = (Dictionary<string, object>)psObjects[0].BaseObject;

            if (PSResult["Result"].ToString() == "Success")
            {
                data.CheckCertInstalledStatus = LSCheckStatus.PASSED;
                Logger.TraceInformation(@"Licenser server Cert installed");
                List<Dictionary<string, string>> expiredInfo = (List<Dictionary<string, string>>)PSResult["ExpiredLicense"];
                // An empty list means no license has expired.
                if (expiredInfo.Count > 0)
                {
                    data.CheckSADateExpiredStatus = LSCheckStatus.FAILED;
                    Logger.TraceInformation(@"Licenser SADate expired!");

                    // Builds one block per expired license, with one field per line and a blank
                    // line between licenses, and stores it in ExpiredLicenseInfo.
                    StringBuilder sb = new StringBuilder();
                    foreach (Dictionary<string, string> liceInfo in expiredInfo)
                    {
                        sb.Append(@"LicenseProductName: " + liceInfo["LicenseProductName"] + "\n");
                        sb.Append(@"LicenseEdition: " + liceInfo["LicenseEdition"] + "\n");
                        sb.Append(@"LicensesInUse: " + liceInfo["LicensesInUse"] + "\n");
                        sb.Append(@"LicensesAvailable: " + liceInfo["LicensesAvailable"] + "\n");
                        sb.Append(@"LicenseSubscriptionAdvantageDate: "
                            + liceInfo["LicenseSubscriptionAdvantageDate"] + "\n");
                        sb.Append(@"LocalizedLicenseModel: " + liceInfo["LocalizedLicenseModel"] + "\n\n");
                    }
                    data.ExpiredLicenseInfo = sb.ToString();
                }
                else
                {
                    Logger.TraceInformation(@"Licenser SADate isn't expired.");
                    data.CheckSADateExpiredStatus = LSCheckStatus.PASSED;
                }
                return true;
            }
            else if (PSResult["Message"].ToString().Contains("CertificateVerificationFailed"))
            {
                // A certificate verification failure counts as an answer, not a script error. The
                // certificate status becomes FAILED, the SA date status stays INTERRUPTED, and the
                // method returns true.
                Logger.TraceInformation(@"License server Cert doesn't installed");
                data.CheckCertInstalledStatus = LSCheckStatus.FAILED;
                return true;
            }

            errors.Add("Failed while execute CheckCertInstalled:" + PSResult["Message"]);
            return false;
        }

        /// <summary>
        /// Passes when the script reports the options file present on the server and fails when it
        /// is absent. Boolean.Parse throws on anything other than true or false text.
        /// </summary>
        internal bool CheckOptFile(ref PayloadData data, ref List<String> errors)
        {
            data.CheckOptFileStatus = LSCheckStatus.INTERRUPTED;
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("licenseServerFQDN", mSiteInfo["LicenseServerName"]);
            var psObjects = runPS("CheckOptFile.ps1", paras);
            if (psObjects == null)
            {
                errors.Add("Check Opt file Failed: failure while executing Invoke function");
                return false;
            }

            Dictionary<string, string> PSResult = (Dictionary<string, string>)psObjects[0].BaseObject;

            // Any Result other than Success leaves the status INTERRUPTED and adds the script's
            // Message to the errors.
            if (PSResult["Result"] == "Success")
            {
                if (Boolean.Parse(PSResult["OptFilePresent"]))
                {
                    Logger.TraceInformation(@"OBROTRO.opt file exists");
                    data.CheckOptFileStatus = LSCheckStatus.PASSED;
                }
                else
                {
                    Logger.TraceInformation(@"OBROTRO.opt file doesn't exist");
                    data.CheckOptFileStatus = LSCheckStatus.FAILED;
                }

                return true;
            }
            errors.Add("Failed while execute CheckOptFile:" + PSResult["Message"]);
            return false;
        }

        /// <summary>
        /// Reads the account under which the service named in data.ServiceName runs.
        /// GetConfigSiteInfo sets that name. The check passes when the account ends with
        /// LOCALSERVICE, which is a case-sensitive suffix match.
        /// </summary>
        internal bool CheckServiceRunAsLocalService(ref PayloadData data, ref List<String> errors)
        {
            data.CheckServiceRunAsLocalServiceStatus = LSCheckStatus.INTERRUPTED;
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("licenseServerFQDN", mSiteInfo["LicenseServerName"]);
            paras.Add("serviceName", data.ServiceName);
            var psObjects = runPS("CheckServiceRunAsLocalService.ps1", paras);
            if (psObjects == null)
            {
                errors.Add("Check Service run as local service Failed: failure while executing Invoke function");
                return false;
            }

            Dictionary<string, string> PSResult = (Dictionary<string, string>)psObjects[0].BaseObject;

            if (PSResult["Result"] == "Success")
            {
                data.StartName = PSResult["StartName"];
                if (data.StartName.EndsWith("LOCALSERVICE"))
                {
                    data.CheckServiceRunAsLocalServiceStatus = LSCheckStatus.PASSED;
                    Logger.TraceInformation(@"Service run as local service");
                }
                else
                {
                    data.CheckServiceRunAsLocalServiceStatus = LSCheckStatus.FAILED;
                    Logger.TraceInformation(@"Service isn't run as local service");
                }

                return true;
            }
            errors.Add("Failed while execute CheckServiceRunAsLocalService:" + PSResult["Message"]);
            return false;
        }

        /// <summary>
        /// Asks the script for the clock difference with the license server. TimeDelta must parse
        /// as an integer, or Int32.Parse throws, and only values up to MAX_TIME_DIFFERENCE pass.
        /// </summary>
        internal bool CheckTimeDifference(ref PayloadData data, ref List<String> errors)
        {
            data.CheckTimeDiffStatus = LSCheckStatus.INTERRUPTED;
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("licenseServerFQDN", mSiteInfo["LicenseServerName"]);
            var psObjects = runPS("CheckTimeDiff.ps1", paras);

            if (psObjects == null)
            {
                errors.Add("Check Time Diff Failed: failure while executing Invoke function");
                return false;
            }

            Dictionary<string, string> PSResult = (Dictionary<string, string>)psObjects[0].BaseObject;

            if (PSResult["Result"] == "Success")
            {
                data.TimeDelta = Int32.Parse(PSResult["TimeDelta"]);
                if(data.TimeDelta <= MAX_TIME_DIFFERENCE)
                {
                    data.CheckTimeDiffStatus = LSCheckStatus.PASSED;
                    Logger.TraceInformation(@"Time diff is acceptable");
                }
                else
                {
                    data.CheckTimeDiffStatus = LSCheckStatus.FAILED;
                    Logger.TraceInformation(@"Time diff isn't acceptable");
                }

                return true;
            }
            errors.Add("Failed while execute CheckTimeDiff:" + PSResult["Message"]);
            return false;
        }

        /// <summary>
        /// Queries the vendor daemon on the configured server and port. A Result of Success gives
        /// PASSED and Error gives FAILED, and both return true. Any other Result is treated as a
        /// script failure that returns false with the status INTERRUPTED.
        /// </summary>
        internal bool CheckVendorDaemonStatus(ref PayloadData data, ref List<String> errors)
        {
            data.CheckVendorDaemonStatus = LSCheckStatus.INTERRUPTED;
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("licenseServerFQDN", mSiteInfo["LicenseServerName"]);
            paras.Add("licenseServerPort", mSiteInfo["LicenseServerPort"]);

            var psObjects = runPS("CheckVendorDaemonStatus.ps1", paras);
            if (psObjects == null)
            {
                errors.Add("Check Vendor Daemon Status Failed: Failed while execute script");
                return false;
            }

            
            Dictionary<string, string> PSResult = (Dictionary<string, string>)psObjects[0].BaseObject;

            if (PSResult["Result"] == "Success")
            {
                Logger.TraceInformation(@"Vendor Daemon is live");
                data.CheckVendorDaemonStatus = LSCheckStatus.PASSED;
                return true;
            }
            else if (PSResult["Result"] == "Error")
            {
                Logger.TraceInformation(@"Vendor Daemon isn't live");
                data.CheckVendorDaemonStatus = LSCheckStatus.FAILED;
                return true;
            }
            else
            {
                errors.Add("Failed to execute command, exception message:" + PSResult["Message"]);
                return false;
            }
        }

        /// <summary>
        /// Checks the firewall rules for the web service port, taken from LicenseServerUri, and for
        /// the license server port. Runs only when a port test failed.
        /// </summary>
        internal bool CheckFireWall(ref PayloadData data, ref List<String> errors)
        {
            data.CheckFireWallStatus = LSCheckStatus.INTERRUPTED;
            // Uri.Port gives the scheme default, such as 443 for https, when the URI names no
            // port.
            Uri wsUri = new Uri(mSiteInfo["LicenseServerUri"]);
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("licenseServerFQDN", mSiteInfo["LicenseServerName"]);
            paras.Add("webServicePort", wsUri.Port.ToString());
            paras.Add("licenseServerPort", mSiteInfo["LicenseServerPort"]);
            var psObjects = runPS("CheckFireWall.ps1", paras);
            if (psObjects == null)
            {
                errors.Add("Check FireWall Failed: failure while executing Invoke function");
                return false;
            }

            Dictionary<string, string> PSResult = (Dictionary<string, string>)psObjects[0].BaseObject;

            if (PSResult["Result"] == "Success")
            {
                Logger.TraceInformation(@"License FireWall rule for port[" + wsUri.Port.ToString() +
                    @"] and [" + mSiteInfo["LicenseServerPort"] + @"] is normal");
                data.CheckFireWallStatus = LSCheckStatus.PASSED;
            }
            else if (PSResult["Result"] == "Error")
            {
                // On Error, the script's list of abnormal ports is kept in the payload for the
                // report.
                data.AbnormalPortListInFireWall = PSResult["AbnormalPortListInFireWall"];
                Logger.TraceInformation(@"Check FireWall Failed: " + PSResult["Message"]);
                data.CheckFireWallStatus = LSCheckStatus.FAILED;
            }
            else
            {
                errors.Add("Failed to execute command, exception message:" + PSResult["Message"]);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends one ICMP echo with a 3000 ms timeout. The status starts as FAILED, so a timeout, a
        /// non-success reply or a PingException all leave it FAILED. The outcome is only recorded,
        /// never returned.
        /// </summary>
        internal void PingLicenseServer(ref PayloadData data, ref List<String> errors)
        {
            data.PingLSStatus = LSCheckStatus.FAILED;
            using (Ping pingSender = new Ping())
            {
                PingReply reply = null;
                try
                {
                    reply = pingSender.Send(mSiteInfo["LicenseServerName"], ICMP_ECHO_TIMEOUT);

                    if (reply.Status == IPStatus.Success)
                    {
                        data.PingLSStatus = LSCheckStatus.PASSED;
                        Logger.TraceInformation(@"Ping License Server Success.");
                    }
                    else
                    {
                        Logger.TraceInformation(@"Ping License Server Failed:" + reply.Status.ToString());
                    }
                }
                catch (PingException ex)
                {
                    Logger.TraceInformation(@"Ping License Server Failed, Exception" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Tries a blocking TCP connect and maps success to PASSED and a SocketException to FAILED.
        /// The client is closed in every case, and the outcome is logged.
        /// </summary>
        private LSCheckStatus ConnectTcpPort(string host, int port, ref List<String> errors)
        {
            LSCheckStatus status = LSCheckStatus.FAILED;
            var tcpClient = new TcpClient();
            try
            {
                tcpClient.Connect(host, port);
                status = LSCheckStatus.PASSED;
            }
            catch (SocketException e)
            {
                Logger.TraceInformation(@"Connect " + host + @":" + port + " failed:" + e.Message);
            }
            finally
            {
                tcpClient.Close();
            }
            Logger.TraceInformation(@"Check connection to " + host + @":" + port + (status== LSCheckStatus.PASSED? " success" : " failed"));

            return status;
        }

        /// <summary>
        /// Loads the site settings from GetConfigSite.ps1 into mSiteInfo and copies the server
        /// name, license port and web service port into the payload. The service name is set first
        /// and unconditionally because CheckServiceRunAsLocalService reads it. If the script cannot
        /// run, the status is INTERRUPTED; a non-Success result or an empty name or port gives
        /// FAILED. Both cases clear LSName and return false.
        /// </summary>
        internal bool GetConfigSiteInfo(ref PayloadData data, ref List<String> errors)
        {
            data.ServiceName = @"Obrotro Licensing";
            Dictionary<string, string> paras = new Dictionary<string, string>();
            var psObjects = runPS("GetConfigSite.ps1", paras);
            if (psObjects == null)
            {
                errors.Add("Get Config Site Failed: failure while executing Invoke function.");
                data.GetSiteInfoStatus = LSCheckStatus.INTERRUPTED;
                data.LSName = string.Empty;
                return false;
            }

            // The dictionary must also contain Result, Message and LicenseServerUri; a missing key
            // throws KeyNotFoundException.
            mSiteInfo = (Dictionary<string, string>)psObjects[0].BaseObject;
            if (mSiteInfo == null || (mSiteInfo["Result"] != "Success") ||
                mSiteInfo["LicenseServerName"].Length <= 0 || mSiteInfo["LicenseServerPort"].Length <= 0)
            {
                string errorReason = "Get Config Site Failed:";
                if (mSiteInfo != null)
                {
                    errorReason += mSiteInfo["Message"];
                }

                errors.Add(errorReason);
                data.GetSiteInfoStatus = LSCheckStatus.FAILED;
                data.LSName = string.Empty;
                return false;
            }
            data.LSName = mSiteInfo["LicenseServerName"];
            // Int32.Parse throws on a non-numeric port. The web service port comes from the URI: a
            // URI with port 8083 gives 8083, and one without a port gives the scheme default.
            data.LSPort = Int32.Parse(mSiteInfo["LicenseServerPort"]);
            data.WSLSPort = (new Uri(mSiteInfo["LicenseServerUri"])).Port;
            data.GetSiteInfoStatus = LSCheckStatus.PASSED;
            Logger.TraceInformation(@"Get Config Site Success.");

            return true;
        }

        /// <summary>
        /// Both ports are always tried, so both statuses are set even when the first connect fails.
        /// The result is true only when both connect.
        /// </summary>
        internal bool CheckTcpPortOpened(ref PayloadData data, ref List<String> errors)
        {
            data.LSPortStatus = ConnectTcpPort(mSiteInfo["LicenseServerName"], data.LSPort, ref errors);
            data.WSLPortStatus = ConnectTcpPort(mSiteInfo["LicenseServerName"], data.WSLSPort, ref errors);
            return data.LSPortStatus == LSCheckStatus.PASSED && data.WSLPortStatus == LSCheckStatus.PASSED;
        }

        /// <summary>
        /// Reads the grace period state from GetGracePeriod.ps1. An active grace period is FAILED
        /// and an inactive one PASSED. An empty LicensingGraceHoursLeft is stored as 0; any other
        /// text must parse as an integer.
        /// </summary>
        internal bool CheckGracePeriodStatus(ref PayloadData data, ref List<String> errors)
        {
            data.CheckGracePeriodStatus = LSCheckStatus.INTERRUPTED;
            Dictionary<string, string> paras = new Dictionary<string, string>();

            var psObjects = runPS("GetGracePeriod.ps1", paras);
            if (psObjects == null )
            {
                errors.Add("Check Grace Period Failed while execute script.");
                return false;
            }

            Dictionary<string, string> PSResult = (Dictionary<string, string>)psObjects[0].BaseObject;

            if (PSResult["Result"] == "Success")
            {
                Logger.TraceInformation(@"LicensingGracePeriodActive:" + PSResult["LicensingGracePeriodActive"] +
                    @" LicensingGraceHoursLeft:" + PSResult["LicensingGraceHoursLeft"]);
                if (Boolean.Parse(PSResult["LicensingGracePeriodActive"]))
                {
                    data.CheckGracePeriodStatus = LSCheckStatus.FAILED;
                }
                else
                {
                    data.CheckGracePeriodStatus = LSCheckStatus.PASSED;
                }
                string remainTime = PSResult["LicensingGraceHoursLeft"];
                data.GraceHoursLeft = Int32.Parse(remainTime.Length > 0 ? remainTime : "0");
                return true;
            }

            errors.Add("Check Grace Period Failed: " + PSResult["Message"]);
            return false;
        }

        /// <summary>
        /// Used only when a port is closed, to ask the server about the services on the web service
        /// and license ports. Success gives PASSED, Error gives FAILED and saves the abnormal port
        /// list, and any other result returns false.
        /// </summary>
        internal bool CheckServiceStatusWithPort(ref PayloadData data, ref List<String> errors)
        {
            data.CheckServiceStatus = LSCheckStatus.INTERRUPTED;
            Uri wsUri = new Uri(mSiteInfo["LicenseServerUri"]);
            Dictionary<string, string> paras = new Dictionary<string, string>();
            paras.Add("licenseServerFQDN", mSiteInfo["LicenseServerName"]);
            paras.Add("webServicePort", wsUri.Port.ToString());
            paras.Add("licenseServerPort", mSiteInfo["LicenseServerPort"]);
            var psObjects = runPS("CheckServiceStatusWithPort.ps1", paras);
            if(psObjects == null)
            {
                errors.Add("Check Service Status Failed: Failed while execute script");
                return false;
            }

            Dictionary<string, string> PSResult = (Dictionary<string, string>)psObjects[0].BaseObject;

            if (PSResult["Result"] == "Success")
            {
                Logger.TraceInformation(@"Service Status for port[{0}, {1}] is normal", wsUri.Port.ToString(), mSiteInfo["LicenseServerPort"]);
                data.CheckServiceStatus = LSCheckStatus.PASSED;
                return true;
            }
            else if(PSResult["Result"] == "Error")
            {
                data.AbnormalServicePortList = PSResult["AbnormalServicePortList"];
                Logger.TraceInformation(@"Check Service Status Failed: " + PSResult["Message"]);
                data.CheckServiceStatus = LSCheckStatus.FAILED;
                return true;
            }
            else
            {
                errors.Add("Failed to execute command, exception message:" + PSResult["Message"]);
                return false;
            }
        }


        /// <summary>
        /// Runs the script at dllPath plus psscript in a fresh runspace, passes each dictionary
        /// entry as a named parameter and returns the pipeline output. On any exception it logs the
        /// exception, adds the message to mErrors and returns null, which every caller treats as
        /// failure. The method is virtual, so a subclass can replace how scripts are executed.
        /// </summary>
        public virtual Collection<PSObject> runPS(string psscript, Dictionary<string, string> dictParams = null)
        {
            Logger.TraceInformation("Run PS:" + dllPath + psscript);
            // The default runspace and a PowerShell pipeline on it: RunspaceConfiguration and
            // Pipeline are in neither PowerShell Standard nor PowerShell 7.
            Runspace runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();
            PowerShell pipeline = PowerShell.Create();
            pipeline.Runspace = runspace;
            Command command = new Command(dllPath + psscript);

            // A null or empty dictionary runs the script with no parameters.
            if (dictParams != null)
            {
                foreach (var item in dictParams)
                {
                    command.Parameters.Add(item.Key, item.Value);
                }
            }

            pipeline.Commands.AddCommand(command);
            Collection<PSObject> Results = null;
            try
            {
                Results = pipeline.Invoke();
            }
            catch (Exception e)
            {
                Logger.TraceInformation(@"Exception found: " + e.ToString());
                mErrors.Add(e.Message);
            }
            finally
            {
                // The runspace is closed and disposed whether or not Invoke threw, so each call
                // starts with a new one.
                runspace.Close();
                runspace.Dispose();
            }
            return Results;
        }
    }
}
