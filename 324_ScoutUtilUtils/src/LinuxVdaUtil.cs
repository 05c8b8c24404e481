/*
 * Checks whether the telemetry service on a Linux VDA machine answers, wakes it when needed, and
 * pulls its collected log bundle into a local temp file. It tests whether the service answers by
 * requesting the service's WSDL over HTTP. When that fails, it makes a bare TCP connect to a
 * separate wakeup port and then polls the WSDL until it answers or a retry limit runs out. The
 * row-based checks fill status and fix text for the caller on failure. lvdaCollect runs the whole
 * sequence, then calls the remote collect method and downloads the result through a WCF client.
 */
using ScoutUtil.lvdaService;
using ScoutUtil.Models;
using ScoutUtil.Utils;
using ScoutUtil.Utils.Common;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;

namespace ScoutUtil.Utils
{
    public static class LinuxVdaUtil
    {
        /// <summary>
        /// Number of polling rounds. VerifyStatus sleeps 2 s per round and stops after 16 sleeps,
        /// about 32 s. lvdaCollect sleeps 3 s per round for 15 rounds, about 45 s.
        /// </summary>
        private static readonly int LVDA_TELEMETRY_DETECT_TIMEOUT = 15;

        /// <summary>
        /// The name is the fixed prefix, then the UTC time as yyyy-MM-dd-HHmmss, then a hyphen and
        /// the site name only when the site name is not blank; the file goes in the user's temp
        /// folder. Each read builds a new name from the current time, so read it once and keep it,
        /// as lvdaCollect does.
        /// </summary>
        public static string DefaultBundleName
        {
            get
            {
                string siteName = TelemetryService.EnvironmentDetector.GetSiteName();
                string name = string.Format("Scout3-LVDA-{0}{1}.tar.bz2", DateTime.UtcNow.ToString("yyyy-MM-dd-HHmmss"), string.IsNullOrWhiteSpace(siteName) ? "" : "-" + siteName);
                return Path.Combine(Path.GetTempPath(), name);
            }
        }

        /// <summary>
        /// Treats the service as running only when a GET of the WSDL URL returns 200. WebRequest
        /// throws WebException for connection failures and error status codes, so those land in the
        /// first catch and are logged at info level as the ordinary not-running case. Any other
        /// exception is logged as an error. Both paths return false.
        /// </summary>
        public static bool isServiceStarted(string fqdn, int servicePort)
        {
            Logging.Info("isServiceStarted() - Start");
            try
            {
                using (WebResponse response = WebRequest.Create(string.Format("http://{0}:{1}/telemetryService?wsdl", fqdn, servicePort)).GetResponse())
                {
                    HttpWebResponse httpWebResponse = (HttpWebResponse)response;
                    bool flag;
                    if (httpWebResponse == null)
                    {
                        flag = false;
                    }
                    else
                    {
                        HttpStatusCode statusCode = httpWebResponse.StatusCode;
                        HttpStatusCode httpStatusCode = HttpStatusCode.OK;
                        flag = (statusCode == httpStatusCode);
                    }
                    bool flag2 = flag;
                    if (flag2)
                    {
                        Logging.Info("isServiceStarted() - End[True]");
                        return true;
                    }
                }
            }
            catch (WebException ex)
            {
                Logging.Info("Getting linux vda telemetry service status: " + ex.Message);
            }
            catch (Exception ex2)
            {
                Logging.Error("Exception caught in getting linux vda telemetry service status: " + ex2.Message, ex2, "isServiceStarted", "c:\\jenkins\\workspace\\XD_telemetry_release-ymir\\src\\ScoutUtil\\Utils\\LinuxVdaUtil.cs", 61);
            }
            Logging.Info("isServiceStarted() - End[False]");
            return false;
        }

        /// <summary>
        /// Delegates to VerifyStatus, which may block while it wakes the service and waits for it.
        /// statusText and fix are written only on failure, so on success the caller's values stay
        /// as they were. The fix text receives the wakeup port for both of its placeholders.
        /// </summary>
        public static bool IsSystemdPortListen(RowCDFData row, ref string statusText, ref string fix)
        {
            Logging.Info("IsSystemdPortListen() - Start");
            bool flag = VerifyStatus(row);
            bool result;
            if (flag)
            {
                Logging.Info("IsSystemdPortListen() - Systemd Port is listening.");
                result = true;
            }
            else
            {
                statusText = Properties.Resources.RowStatusSystemdPort;
                fix = string.Format(Properties.Resources.RowFixSystemdPort, AppConfig.LinuxVDATelemetryWakeupPort, AppConfig.LinuxVDATelemetryWakeupPort);
                Logging.Info("IsSystemdPortListen() - End(false).");
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns true at once if the WSDL already answers. Otherwise it resolves row.name and
        /// tries a TCP connect to the wakeup port on each address in turn. The first address that
        /// connects starts the wait loop. A DNS failure, or an exception on any address, returns
        /// false immediately without trying the remaining addresses. If no address connects, the
        /// result is false.
        /// </summary>
        public static bool VerifyStatus(RowCDFData row)
        {
            Logging.Info("VerifyStatus() - Start");
            bool flag = LinuxVdaUtil.isServiceStarted(row.name, AppConfig.LinuxVDATelemetryServicePort);
            bool result;
            if (flag)
            {
                Logging.Info("VerifyStatus() - Telemetry Service already started, no need to check Systemd port.");
                result = true;
            }
            else
            {
                IPAddress[] addresses;
                try
                {
                    addresses = Dns.GetHostAddresses(row.name);
                }
                catch (Exception ex)
                {
                    Logging.Error("VerifyStatus() - Exception caught in getting machine ip address: " + ex.Message, null, "VerifyStatus", "c:\\jenkins\\workspace\\XD_telemetry_release-ymir\\src\\ScoutUtil\\Utils\\LinuxVdaUtil.cs", 97);
                    result = false;
                    return result;
                }
                foreach (IPAddress item in addresses)
                {
                    try
                    {
                        // No data is sent on this socket; only the connect, shutdown and close
                        // happen.
                        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        socket.Connect(item, AppConfig.LinuxVDATelemetryWakeupPort);
                        bool connected = socket.Connected;
                        if (connected)
                        {
                            socket.Shutdown(SocketShutdown.Both);
                            socket.Close();
                            Logging.Info("VerifyStatus() - The Linux VDA telemetry socket is accessible");
                            int num = 0;
                            bool flag2;
                            // Polls the WSDL every 2 s; num counts sleeps and the loop breaks once
                            // it exceeds 15. The method still returns true after such a timeout,
                            // because success here means the wakeup port accepted the connection.
                            // IsTelemetryServiceStart rechecks the WSDL to tell the two outcomes
                            // apart.
                            while (!(flag2 = LinuxVdaUtil.isServiceStarted(row.name, AppConfig.LinuxVDATelemetryServicePort)))
                            {
                                Logging.Info("VerifyStatus() - Sleep 2 seconds.");
                                Thread.Sleep(2000);
                                num++;
                                bool flag3 = num > LinuxVdaUtil.LVDA_TELEMETRY_DETECT_TIMEOUT;
                                if (flag3)
                                {
                                    Logging.Info("VerifyStatus() - start service timed out.");
                                    break;
                                }
                            }
                            Logging.Info("VerifyStatus() - End(true).");
                            result = true;
                            return result;
                        }
                    }
                    catch (Exception ex2)
                    {
                        Logging.Error("VerifyStatus() - Exception caught in starting linux vda telemetry service: " + ex2.Message, null, "VerifyStatus", "c:\\jenkins\\workspace\\XD_telemetry_release-ymir\\src\\ScoutUtil\\Utils\\LinuxVdaUtil.cs", 129);
                        result = false;
                        return result;
                    }
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Succeeds only when VerifyStatus passes and a second WSDL check also succeeds. So a
        /// wakeup that connected, but whose service never answered within the wait, yields false.
        /// Like IsSystemdPortListen, it writes statusText and fix only on failure, here putting the
        /// service port in the fix text.
        /// </summary>
        public static bool IsTelemetryServiceStart(RowCDFData row, ref string statusText, ref string fix)
        {
            Logging.Info("IsTelemetryServiceStart() - Begin to check IsTelemetryServiceStart");
            bool flag = LinuxVdaUtil.VerifyStatus(row) && LinuxVdaUtil.isServiceStarted(row.name, AppConfig.LinuxVDATelemetryServicePort);
            bool result;
            if (flag)
            {
                Logging.Info("IsTelemetryServiceStart() - End(true)");
                result = true;
            }
            else
            {
                Logging.Info("IsTelemetryServiceStart() - Linux VDA telemetry service has failed to start.");
                statusText = Properties.Resources.RowStatusLinuxTelemetryService;
                fix = string.Format(Properties.Resources.RowFixLinuxTelemetryService, AppConfig.LinuxVDATelemetryServicePort);
                Logging.Info("IsTelemetryServiceStart() - End(false)");
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Tries each resolved address in order and stops after the first one whose TCP connect to
        /// systemdPort succeeds. Connection errors are logged at debug level and the next address
        /// is tried. A DNS failure logs an error and returns without trying any address. Nothing
        /// reports success back, so the caller must poll the service itself.
        /// </summary>
        private static void activateService(string fqdn, int systemdPort)
        {
            Logging.Info("activateService() - Start");
            IPAddress[] addresses;
            try
            {
                addresses = Dns.GetHostAddresses(fqdn);
            }
            catch (Exception ex)
            {
                Logging.Error("Exception caught in getting machine ip address: " + ex.Message, null, "activateService", "c:\\jenkins\\workspace\\XD_telemetry_release-ymir\\src\\ScoutUtil\\Utils\\LinuxVdaUtil.cs", 165);
                return;
            }
            foreach (IPAddress item in addresses)
            {
                try
                {
                    Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    Logging.Debug("Starting telemetry service on " + item + ":" + systemdPort);
                    socket.Connect(item, systemdPort);
                    bool connected = socket.Connected;
                    if (connected)
                    {
                        socket.Shutdown(SocketShutdown.Both);
                        socket.Close();
                        Logging.Info("Started Linux VDA telemetry service");
                        break;
                    }
                }
                catch (Exception ex2)
                {
                    Logging.Debug("Exception caught in starting linux vda telemetry service: " + ex2.Message);
                }
            }
            Logging.Info("activateService() - End");
        }

        /// <summary>
        /// Returns true only after the log bytes have been written to a new bundle file; every
        /// failure returns false and is logged. The steps run in this order: check the WSDL, wake
        /// and poll if needed, call the remote collect method with this machine's FQDN, then fetch
        /// the result bytes.
        /// </summary>
        public static bool lvdaCollect(string fqdn, int systemdPort, int servicePort)
        {
            Logging.Info("lvdaCollect() - Start");
            try
            {
                bool flag = isServiceStarted(fqdn, servicePort);
                bool flag2 = !flag;
                if (flag2)
                {
                    Logging.Info("Service needs to be started.");
                    activateService(fqdn, systemdPort);
                    // Countdown trace: num starts at 15. Each round reads num, decrements it, and
                    // breaks when the value read was 0. That gives 15 sleeps of 3 s and 15
                    // rechecks before giving up.
                    int num = LVDA_TELEMETRY_DETECT_TIMEOUT;
                    while (!flag)
                    {
                        int num2 = num;
                        num = num2 - 1;
                        bool flag3 = num2 <= 0;
                        if (flag3)
                        {
                            break;
                        }
                        Logging.Info("Waiting for 3 seconds.");
                        Thread.Sleep(3000);
                        flag = isServiceStarted(fqdn, servicePort);
                    }
                }
                bool flag4 = !flag;
                if (flag4)
                {
                    Logging.Info("Failed to start service.");
                    return false;
                }
                string address = string.Format("http://{0}:{1}/telemetryService", fqdn, servicePort);
                string arg = string.Format("{0}:{1}", fqdn, servicePort);
                // The WCF client takes its binding from the endpoint configuration named
                // TelemetryServiceImplPort and overrides only the address.
                EndpointAddress remoteAddress = new EndpointAddress(new Uri(address), new System.ServiceModel.Channels.AddressHeader[0]);
                Logging.Info("Start Linux VDA log collection from " + arg);
                TelemetryServiceClient telemetryServiceClient = new TelemetryServiceClient("TelemetryServiceImplPort", remoteAddress);
                Logging.Info("Run Linux VDA log collection...");
                string localMachineFQDN = CommonUtil.getLocalMachineFQDN();
                // Passes the local machine's FQDN to the remote side. A null reply means the
                // collect script did not run, and the download is skipped.
                string text = telemetryServiceClient.invokeXDCollectScript(localMachineFQDN);
                bool flag5 = text == null;
                if (flag5)
                {
                    Logging.Error("Failed to invoke xdcollect script for " + arg, null, "lvdaCollect", "c:\\jenkins\\workspace\\XD_telemetry_release-ymir\\src\\ScoutUtil\\Utils\\LinuxVdaUtil.cs", 230);
                    return false;
                }
                Logging.Info("Collect " + arg + " result: " + text);
                // The fetched bytes are the whole bundle, held in memory. A null result counts as
                // failure even though the collect call itself returned text.
                byte[] xdcollectResult = telemetryServiceClient.getXDCollectResult();
                bool flag6 = xdcollectResult == null;
                if (flag6)
                {
                    Logging.Info("Received no collection logs from Linux VDA  " + fqdn);
                    return false;
                }
                Logging.Info(string.Concat(new object[]
                {
                    "Received collection logs from Linux VDA ",
                    fqdn,
                    " with bytes: ",
                    xdcollectResult.Length
                }));
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(memoryStream, System.IO.Compression.CompressionMode.Compress, true))
                    {
                        gzipStream.Write(xdcollectResult, 0, xdcollectResult.Length);
                    }
                }
                string bundleName = LinuxVdaUtil.DefaultBundleName;
                // FileMode.Create overwrites an existing file of the same name. That can only
                // happen for two runs in the same second with the same site name.
                using (FileStream fileStream = new FileStream(bundleName, FileMode.Create, FileAccess.Write))
                {
                    fileStream.Write(xdcollectResult, 0, xdcollectResult.Length);
                }
                Logging.Info("Log has been stored under " + bundleName);
            }
            catch (Exception ex)
            {
                // Two known WCF failures are recognised by substrings of the English exception
                // message. Each gets an error that points to the copy left on the Linux machine.
                // Any other exception logs its message and stack trace, plus the inner exception
                // when there is one.
                bool flag7 = ex.Message.Contains("The maximum message size quota for incoming messages");
                if (flag7)
                {
                    Logging.Error("The log is too big to upload, manual uploading is recommended, the log is saved under /tmp/xdlcollect/ in Linux VDA machine.", null, "lvdaCollect", "c:\\jenkins\\workspace\\XD_telemetry_release-ymir\\src\\ScoutUtil\\Utils\\LinuxVdaUtil.cs", 261);
                    return false;
                }
                bool flag8 = ex.Message.Contains("The request channel timed out while waiting for a reply");
                if (flag8)
                {
                    Logging.Error("The log transfer timed out, please try again or manual upload the log under /tmp/xdlcollect/ in Linux VDA machine.", null, "lvdaCollect", "c:\\jenkins\\workspace\\XD_telemetry_release-ymir\\src\\ScoutUtil\\Utils\\LinuxVdaUtil.cs", 266);
                    return false;
                }
                Logging.Error("Exception caught: " + ex.Message + " with trace: " + ex.StackTrace, null, "lvdaCollect", "c:\\jenkins\\workspace\\XD_telemetry_release-ymir\\src\\ScoutUtil\\Utils\\LinuxVdaUtil.cs", 269);
                bool flag9 = ex.InnerException != null;
                if (flag9)
                {
                    Logging.Error("Exception caught: " + ex.InnerException.Message + " with trace:" + ex.InnerException.StackTrace, null, "lvdaCollect", "c:\\jenkins\\workspace\\XD_telemetry_release-ymir\\src\\ScoutUtil\\Utils\\LinuxVdaUtil.cs", 272);
                }
                return false;
            }
            Logging.Info("lvdaCollect() - End");
            return true;
        }

        /// <summary>
        /// Runs lvdaCollect against row.name with the configured wakeup and service ports. Any
        /// exception that escapes is turned into a logged error and a false result.
        /// </summary>
        public static bool callLvdaTelemetry(RowData row, CancellationToken token)
        {
            bool result = false;
            try
            {
                Logging.Info("Start lvda collection" + row.name);
                result = LinuxVdaUtil.lvdaCollect(row.name, AppConfig.LinuxVDATelemetryWakeupPort, AppConfig.LinuxVDATelemetryServicePort);
            }
            catch (Exception ex)
            {
                Logging.Error("Exception caught with exception : " + ex.Message + " and trace: " + ex.StackTrace, null, "callLvdaTelemetry", "c:\\jenkins\\workspace\\XD_telemetry_release-ymir\\src\\ScoutUtil\\Utils\\LinuxVdaUtil.cs", 290);
            }
            return result;
        }
    }
}
