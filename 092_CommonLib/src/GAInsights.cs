/*
 * Builds Google Analytics Measurement Protocol hits as form-style key=value strings and posts
 * them, either one at a time or queued and sent in batches. GetEventDictionary produces the event
 * parameters, and GetRawBodyData validates them and prefixes the version, tracking id, client id,
 * app name and app version. TrackEvent and SendDataPoint post a single hit to the collect endpoint
 * straight away. PushEvent instead appends hits to the shared batchBody queue and flushes it to
 * the batch endpoint once 20 are waiting, and SendPushedEvent drains whatever is left. Every
 * access to batchBody happens under lockObj.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace CommonLib
{
    public class GAInsights
    {
        private readonly string v;
        private readonly string tid;
        /// <summary>
        /// Client id sent with every hit: either the value given to the constructor or a SHA-256 of
        /// the user and host names from GetClientId.
        /// </summary>
        private readonly string cid;
        private readonly string appName;
        private readonly string appVersion;

        static readonly string gaAddress = "https://www.google-analytics.com/collect";
        static readonly string gaBatchAddress = "https://www.google-analytics.com/batch";

        /// <summary>
        /// Payload limits are checked with string Count(), so they are measured in characters, not
        /// encoded bytes: 8192 per hit and 16384 per batch body.
        /// </summary>
        static readonly int MAX_SIZE_OF_SINGLE_PAYLOAD = 8 * 1024;
        static readonly int MAX_SIZE_OF_ALL_PAYLOAD = 16 * 1024;
        /// <summary>
        /// Caps the hits per batch post and is also the queue length at which PushEvent starts a
        /// flush.
        /// </summary>
        static readonly int MAX_BATCH_COUNT = 20;

        /// <summary>
        /// Shared instance handed out by GetGAInsights.
        /// </summary>
        static GAInsights mGA;
        /// <summary>
        /// Track Id is important in Google Analytics.
        /// Returns the shared instance, created on the first call.
        /// </summary>
        /// <param name="trackId"></param>
        /// <param name="appName"></param>
        /// <param name="appVersion"></param>
        /// <param name="cid"></param>
        /// <returns></returns>
        public static GAInsights GetGAInsights(string trackId, string appName, string appVersion, string cid = null)
        {
            // Only the first call's arguments take effect; later calls return the existing
            // instance whatever arguments they pass.
            if (mGA == null)
            {
               mGA = new GAInsights(trackId, appName, appVersion, cid);
            }

            return mGA;
        }
        /// <summary>
        /// GetEventDictionary only uses Event, lowercased to "event" for the "t" parameter.
        /// </summary>
        public enum HitType
        {
            PageView,
            ScreenView,
            Event,
            Transaction,
            Item,
            Social,
            Exception,
            Timing
        }

        /// <summary>
        /// Queue of finished hit strings, oldest first; hits leave it only from the front, after a
        /// batch post returns OK, or all at once in SendPushedEvent.
        /// </summary>
        readonly List<string> batchBody = new List<string>();
        readonly object lockObj = new object();

        internal GAInsights(string trackId, string appName, string appVersion, string cid)
        {
            // Without a caller-supplied id, the instance derives one from the current Windows
            // account and machine.
            if (cid == null)
            {
                this.cid = GetClientId();
            }
            else
            {
                this.cid = cid;
            }
            // Trimmed because the tracking id is pasted into the body as-is; a null trackId throws
            // here.
            this.tid = trackId.Trim();
            this.appName = appName;
            this.appVersion = appVersion;
            this.v = "1"; // Version number. Should always be 1 (one).
        }


        /// <summary>
        /// Google Analytics Event dict
        /// </summary>
        /// <param name="eventCategory">Event Types (Message/InstallationSuccess/InstallationComplete, etc.</param>
        /// <param name="eventAction">[1] InstallationLog / [2] InstallationHealthCheck or "KeyCount,Error,TotalTimeInMilliseconds,Version"</param> 
        /// <param name="eventLabel">[3] JSON string of InstallationLog / [4] JSON string of InstallationHealthCheck</param>
        /// <param name="eventValue">constant integer value of any countable unit (usually event labels have string value and this value cannot be blank).</param>
        /// <returns></returns>
        public IDictionary<string, string> GetEventDictionary(
            string eventCategory,
            string eventAction,
            string eventLabel = null,
            string eventValue = null)
        {
            // Category and action are required by GetRawBodyData, so a missing or blank one yields
            // null instead of a dictionary.
            if (eventCategory == null || eventCategory.Trim().Length <= 0 || eventAction == null || eventAction.Trim().Length <= 0)
            {
                return null;
            }

            IDictionary<string, string> kv = new Dictionary<string, string>();
            kv["t"] = HitType.Event.ToString().ToLower();
            kv["ec"] = eventCategory.Trim();
            kv["ea"] = eventAction.Trim();

            // Label and value are optional and are added only when non-blank, so no empty "el=" or
            // "ev=" pairs reach the body.
            if (eventLabel != null && eventLabel.Trim().Length > 0)
            {
                kv["el"] = eventLabel.Trim();
            }
            if (eventValue != null && eventValue.Trim().Length > 0)
            {
                kv["ev"] = eventValue.Trim();
            }

            // retrieve user culture    
            // CultureInfo Documentatin:
            // https://msdn.microsoft.com/en-us/library/system.globalization.cultureinfo(v=vs.110).aspx#Anchor_3
            // For example, en-US (CurrentCulture) versus en (CurrentUICulture)
            string country = CultureInfo.CurrentUICulture.Name;

            // Region Name -- Two Letter ISO Region Name: https://msdn.microsoft.com/en-us/library/system.globalization.regioninfo.twoletterisoregionname(v=vs.110).aspx
            string Country_Code = RegionInfo.CurrentRegion.TwoLetterISORegionName;

            // "ul" takes the UI culture name (for example "en-US") and "geoid" the two-letter
            // region (for example "US").
            kv["ul"] = country;
            kv["geoid"] = Country_Code;
            return kv;
        }

        /// <summary>
        /// Google Analytics PushEvent
        /// </summary>
        /// <param name="datapoints"></param>
        public void PushEvent(IDictionary<string, string> datapoints)
        {

            // Validation runs before the lock, so a malformed dictionary throws without touching
            // the queue.
            string rawbody = GetRawBodyData(datapoints);
            string batchbody = string.Empty;

            // An oversized hit is rejected up front; because every queued hit is at most 8192
            // characters, it always fits in a 16384-character batch.
            if (rawbody.Count() > MAX_SIZE_OF_SINGLE_PAYLOAD)
            {
                throw new ArgumentException("No single hit payload can be greater than 8K bytes.");
            }

            lock (lockObj)
            {
                batchBody.Add(rawbody);

                // Packs hits from the front, each followed by a newline, while the total stays
                // within 16384 characters and 20 hits. Example: 20 hits of 1000 characters take
                // 1001 each; 16 fit (16016), the 17th would make 17017, so 16 are sent and 4 stay
                // queued.
                if (batchBody.Count >= MAX_BATCH_COUNT)
                {
                    int count = 0;
                    string multibody = string.Empty;
                    HttpStatusCode statusCode = HttpStatusCode.OK;
                    foreach (var body in batchBody)
                    {
                        multibody = batchbody + body + "\n";
                        if (multibody.Count() > MAX_SIZE_OF_ALL_PAYLOAD)
                        {
                            break;
                        }
                        count++;
                        batchbody = multibody;
                        if (count >= MAX_BATCH_COUNT)
                        {
                            break;
                        }
                    }
                    try
                    {
                        // The post runs while holding the lock, so concurrent pushes wait for it.
                        // On OK only the hits actually packed are removed. On any other status or
                        // exception the queue is left intact and the error is swallowed, so the
                        // next PushEvent tries again.
                        statusCode = HttpPost(gaBatchAddress, batchbody);
                        if (statusCode == HttpStatusCode.OK)
                        {
                            batchBody.RemoveRange(0, count);
                        }

                    }
                    catch
                    {

                    }

                }
            }
        }
        /// <summary>
        /// Makes up to retry attempts to drain the queue and returns an empty string on success,
        /// otherwise the last error message. A ProtocolError (the server answered with an error
        /// status) or any non-web exception stops retrying at once. With retry of zero or less
        /// nothing is sent and the result is empty.
        /// </summary>
        public string SendPushedEvent(int retry = 3)
        {
            string result = string.Empty;
            for (int i = 0; i < retry; i ++)
            {
                try
                {
                    if (SendBatchBody() == HttpStatusCode.OK)
                    {
                        return string.Empty;
                    }
                }
                catch (WebException ex)
                {
                    result = ex.Message;
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    result = ex.Message;
                    break;
                }
            }
            // After failed or used-up attempts the remaining queued hits are discarded, so one
            // failed flush does not make later calls resend them.
            lock (lockObj)
            {
                batchBody.Clear();
            }
            return result;
        }

        /// <summary>
        /// Send batch GA body, return status
        /// </summary>
        /// <returns></returns>
        private HttpStatusCode SendBatchBody()
        {
            // An empty queue returns OK without posting. Each round packs hits with the same
            // 16384-character and 20-hit limits, and every round fits at least one hit because
            // each is at most 8192 characters. A non-OK status stops the loop and is returned,
            // while exceptions go to the caller. Chunks already accepted have by then been
            // removed.
            HttpStatusCode statusCode = HttpStatusCode.OK;
            lock (lockObj)
            {
                while (batchBody.Count > 0)
                {
                    int count = 0;
                    string multibody = string.Empty;
                    string localbody = string.Empty;
                    foreach (var body in batchBody)
                    {
                        multibody = localbody + body + "\n";
                        if (multibody.Count() > MAX_SIZE_OF_ALL_PAYLOAD)
                        {
                            break;
                        }
                        count++;
                        localbody = multibody;
                        if (count >= MAX_BATCH_COUNT)
                        {
                            break;
                        }
                    }
                    statusCode = HttpPost(gaBatchAddress, localbody);
                    if (statusCode != HttpStatusCode.OK)
                    {
                        break;
                    }
                    batchBody.RemoveRange(0, count);


                }
            }
            return statusCode;
        }
        /// <summary>
        /// Sends one hit immediately to the single-hit endpoint, bypassing the queue; validation
        /// and network exceptions reach the caller.
        /// </summary>
        public HttpStatusCode TrackEvent(IDictionary<string, string> datapoints, int timeout = 10 * 1000)
        {
            string rawbody = GetRawBodyData(datapoints);
            return HttpPost(gaAddress, rawbody, timeout);
        }

        /// <summary>
        /// Get Raw data in string format
        /// </summary>
        /// <param name="datapoints"></param>
        /// <returns></returns>
        private string GetRawBodyData(IDictionary<string, string> datapoints)
        {
            // A null dictionary or one lacking "t", "ec" or "ea" is rejected; this is also what
            // happens to the null returned by GetEventDictionary for bad input.
            if (datapoints == null || !datapoints.ContainsKey("t") || !datapoints.ContainsKey("ec") || !datapoints.ContainsKey("ea"))
            {
                throw new ArgumentException("Doesn't contains all of the required parameters");
            }

            // Values are appended without URL encoding, so the fixed prefix reads like
            // "v=1&tid=...&cid=...&an=...&av=...".
            StringBuilder str = new StringBuilder("v=" + v + "&tid=" + tid + "&cid=" + cid + "&an=" + appName + "&av=" + appVersion);

            foreach (var kv in datapoints)
            {
                // Checks the joined key and value: an "&" or "=" in either would split or merge
                // the key=value pairs, so such input is refused rather than sent.
                if ((kv.Key + kv.Value).Contains("&") || (kv.Key + kv.Value).Contains("="))
                {
                    throw new ArgumentException("Datapoint name and datapoint value can't contain & and =");
                }
                str.AppendFormat("&{0}={1}", kv.Key, kv.Value);
            }

            return str.ToString();
        }

        /// <summary>
        /// Post http request to GA
        /// </summary>
        /// <param name="address"></param>
        /// <param name="data"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        internal virtual HttpStatusCode HttpPost(string address, string data, int timeout = 10 * 1000)
        {
            // Posts the data as a UTF-8 body. A timeout of zero or less keeps the request's
            // default timeout. HttpWebRequest throws a WebException for error statuses, and the
            // retry loops read its ProtocolError status to stop. The method is virtual, so a
            // subclass can replace the network call.
            var request = WebRequest.Create(new Uri(address)) as HttpWebRequest;
            request.Method = "POST";
            if (timeout > 0)
            {
                request.Timeout = timeout;
            }

            //Send POST on the same request path
            using (var stream = request.GetRequestStream())
            {
                //We set up some variables and post it to the request stream
                var bytes = new UTF8Encoding().GetBytes(data);
                stream.Write(bytes, 0, bytes.Length);
            }



            //Now we do make the request 
            var response = request.GetResponse() as HttpWebResponse;
            HttpStatusCode result = response.StatusCode;
            response.Close();
            return result;
        }

        public string GetClientId()
        {
            string clientid = string.Empty;
            // Joins the current Windows account name and the resolved local host name and then
            // hashes them, giving an id that stays the same for each user and machine without
            // sending the raw names.
            clientid =  WindowsIdentity.GetCurrent().Name + Dns.GetHostEntry("LocalHost").HostName;
            clientid = sha256_hash(clientid);
            return clientid;
        }

        /// <summary>
        /// Call this method of GetHash algorithm.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string sha256_hash(string value)
        {
            StringBuilder Sb = new StringBuilder();
            using (SHA256 hash = SHA256.Create())
            {

                // Each of the 32 hash bytes becomes two lowercase hex digits, so the result is
                // always 64 characters.
                foreach (Byte b in hash.ComputeHash(Encoding.UTF8.GetBytes(value)))
                    Sb.Append(b.ToString("x2"));
            }
            return Sb.ToString();
        }

        /// <summary>
        /// Send data point and retry if failed 
        /// </summary>
        /// <param name="kv"></param>
        /// <param name="retry"></param>
        public string SendDataPoint(IDictionary<string, string> kv, int retry = 3)
        {
            // Applies the same retry policy as SendPushedEvent to one immediate hit. An
            // ArgumentException from bad datapoints ends the loop after the first attempt and
            // returns its message.
            string result = string.Empty;
            for (int i = 0; i < retry; i++)
            {
                try
                {
                    if (TrackEvent(kv) == HttpStatusCode.OK)
                        return string.Empty;
                }
                catch (WebException ex)
                {
                    result = ex.Message;
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        break;
                    }

                }
                catch (Exception ex)
                {
                    result = ex.Message;
                    break;
                }
            }
            return result;

        }
    }
}
