/*
 * Calls cloud REST endpoints to turn a session cookie into a bearer token, find the customer's
 * sites, and build a list of machine DNS names that lie in the same forest as the local machine's
 * domain; it also deletes the token on logoff. All HTTP goes through RequestCloudAPI, which
 * returns the body or an empty string and records any failure in the shared apiError field. Each
 * higher-level method clears apiError first and checks it afterwards instead of testing the return
 * value. Most calls read the bearer token and customer id from GlobalContext, so
 * GetSessionIdFromCookieString, which sets the customer id, and a stored bearer token must come
 * before GetSiteId and the machine methods. FillVdaListFromLocalDomainForest drives the machine
 * path: site ids, then for each site the machines, the subscribed domains, the local forest, and a
 * substring match of machine names against that forest's domains.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ScoutUtil.Utils.CloudService;
using ScoutUtil.Utils.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;

namespace ScoutUtil.Utils.HealthCheck
{
    public class CloudServiceUtils
    {
        #region variables
        /// <summary>
        /// Last failure message from RequestCloudAPI. It is only set on failure and never cleared
        /// there, so every caller empties it before a request and tests it afterwards to tell
        /// success from failure.
        /// </summary>
        internal string apiError;

        /// <summary>
        /// Base URL for the site and machine endpoints. It is chosen on every read from the dev
        /// toggle in AppConfig, falling back to that toggle's default, so a changed setting takes
        /// effect on the next call.
        /// </summary>
        private string obrotroCloudBaseUrl
        {
            get
            {
                if (AppConfig.getBoolValue(AppConfig.obrotroCloudDevCustomerToggle, AppConfig.defaultObrotroCloudDevCustomerToggle))
                {
                    return "https://api-us.dev.cloud.com/cvadapis/";
                }
                else
                {
                    return "https://api-us.cloud.com/cvadapis/";
                }
            }
        }
        #endregion
        #region generate cloud api URL and call them
        /// <summary>
        /// Sends one GET, or a DELETE when method is exactly "delete" (any other value, including
        /// "Delete", sends a GET), and blocks until the body is read. Returns the body on success.
        /// On any failure it returns an empty string and leaves the message in apiError, so an
        /// empty body and a failure can be told apart only through apiError. Virtual, so a subclass
        /// instance passed to GetBearerToken can replace the network call.
        /// </summary>
        public virtual string RequestCloudAPI(string apiUrl, List<KeyValuePair<string, string>> headers, string method = "get")
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // ORs TLS 1.1 and 1.2 into the process-wide ServicePointManager setting, so
                    // this affects every later connection in the process, not just this client.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    // Two-minute timeout; when it expires, the blocked .Result throws, and the
                    // exception lands in one of the catch blocks below.
                    client.Timeout = new TimeSpan(0, 2, 00);
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");

                    HttpResponseMessage result;
                    string content;

                    if (headers != null && headers.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> pair in headers)
                        {
                            // Headers go on this client's defaults; an invalid header name or
                            // value throws here and ends up in a catch block, so the request is
                            // never sent.
                            client.DefaultRequestHeaders.Add(pair.Key, pair.Value);
                        }
                    }

                    // Waiting on .Result wraps transport errors in AggregateException, so those
                    // reach the general catch, where GetExceptionMessages includes the inner
                    // messages.
                    if (method == "delete")
                        result = client.DeleteAsync(apiUrl).Result;
                    else
                        result = client.GetAsync(apiUrl).Result;
                    // Non-success statuses become an HttpRequestException here, which the first
                    // catch below records with its message unchanged.
                    EnsureSuccessStatusCode(result);
                    content = result.Content.ReadAsStringAsync().Result;
                    Logging.Debug(string.Format("API {0} response length:  {1}.", apiUrl, content.Length));
                    return content;
                }

            }
            catch (HttpRequestException e)
            {
                apiError = e.Message;
            }
            catch (WebException e)
            {
                apiError = e.Message;
            }
            catch (Exception ex)
            {
                apiError = GetExceptionMessages(ex);
            }
            //if the call failed return empty string
            return string.Empty;
        }

        /// <summary>
        /// Joins the message of e with those of its inner exceptions, each on a new line with an
        /// "InnerException: " prefix. For example, "A" wrapping "B" wrapping "C" gives
        /// "A\r\nInnerException: B\r\nInnerException: C". Null gives an empty string.
        /// </summary>
        private string GetExceptionMessages(Exception e, string msgs = "")
        {
            if (e == null) return string.Empty;
            if (msgs == "") msgs = e.Message;
            if (e.InnerException != null)
            {
                msgs = msgs + "\r\nInnerException: " + GetExceptionMessages(e.InnerException);
            }
            return msgs;
        }

        /// <summary>
        /// Check whether the call was successful, if call failed(exception message content instead)
        /// </summary>
        /// <param name="result">the result from HttpClient call</param>
        private static void EnsureSuccessStatusCode(HttpResponseMessage result)
        {
            if (result.IsSuccessStatusCode == false)
            {
                var statusCode = (int)result.StatusCode;
                string msg = string.Empty;
                // 400, 401, 403, 404, 406, 429 and 503 share the authentication message; every
                // other non-success code gets the service-unavailable message. Both messages
                // include the numeric code and the enum name, e.g. 401 (Unauthorized).
                switch (statusCode)
                {
                    case (int)HttpStatusCode.BadRequest://400
                    case (int)HttpStatusCode.Unauthorized://401
                    case (int)HttpStatusCode.Forbidden://403
                    case (int)HttpStatusCode.NotFound://404
                    case (int)HttpStatusCode.NotAcceptable://406
                    case 429://Too Many Requests
                    case (int)HttpStatusCode.ServiceUnavailable://503
                        msg = string.Format("{0}: {1} ({2}) \n{3}", "Missing or invalid authentication details", statusCode, result.StatusCode, result.Content);
                        break;
                    default:
                        msg = string.Format("{0}: {1} ({2}) \n{3}", "Obrotro Cloud Services is not responding or may be unavailable at this time. Please try again later.", statusCode, result.StatusCode, result.Content);
                        break;

                }
                Logging.Debug(string.Format("Exception message:  {0}.", msg));
                // Thrown so that RequestCloudAPI's HttpRequestException catch stores msg in
                // apiError.
                throw new HttpRequestException(msg);
            }
        }

        /// <summary>
        /// Exchanges a session id for a bearer token with a GET on the sessions endpoint, using an
        /// Authorization header of "CWSAuth session=" followed by the id, and reads the
        /// "bearerToken" property of the JSON reply. Returns an empty string when the request
        /// fails; the reason is left in the instance's apiError. A reply that is not a JSON object
        /// makes JObject.Parse throw, and that exception is not caught here. The token is returned
        /// only, not stored in GlobalContext.
        /// </summary>
        public static string GetBearerToken(string sessionId, CloudServiceUtils cloudServiceUtils = null)
        {
            var bearerToken = string.Empty;
            var cwsAuth = "CWSAuth session=" + sessionId;
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Authorization", cwsAuth),
            };
            // A caller-supplied instance, such as one overriding RequestCloudAPI, is used as is;
            // otherwise a new one is created.
            if (cloudServiceUtils == null)
                cloudServiceUtils = new CloudServiceUtils();

            //Clear error message first
            cloudServiceUtils.apiError = string.Empty;
            var getBearerTokenUrl = "https://cws.citrixworkspacesapi.net/root/sessions";
            var result = cloudServiceUtils.RequestCloudAPI(getBearerTokenUrl, headers, "get");

            if (string.IsNullOrEmpty(result))
                return bearerToken;

            JObject o = JObject.Parse(result);
            if (string.IsNullOrEmpty(cloudServiceUtils.apiError) && o != null && o.Count != 0)
            {
                bearerToken = o.Value<string>("bearerToken");
            }

            return bearerToken;
        }

        /// <summary>
        /// Get session id from cookie string "customer=REGION;sessionId=SessionId_example;"
        /// </summary>
        /// <param name="cookie">"customer=REGION;sessionId=SessionId_example;"</param>
        /// <returns>"SessionId_example"</returns>
        public static string GetSessionIdFromCookieString(string cookie)
        {
            // Splits a cookie such as "customer=REGION;sessionId=abc;" into "customer=REGION",
            // "sessionId=abc" and "". It returns "abc" and, as a side effect, sets
            // GlobalContext.CustomerId to "REGION".
            var sessionId = string.Empty;
            try
            {
                char[] separator = { ';' };
                var arrSessions = cookie.Split(separator);
                if (arrSessions.Length < 1)
                    return sessionId;

                foreach (var keyValuePair in arrSessions)
                {
                    // Case-sensitive substring tests, with "sessionId" tried first; a later
                    // matching part overwrites an earlier one.
                    if (keyValuePair.Contains("sessionId"))
                    {
                        sessionId = getStringFromKeypairString(keyValuePair);
                    }
                    else if (keyValuePair.Contains("customer"))
                    {
                        // Later API calls depend on this side effect: SetApiCallHeaders,
                        // GetSiteDomains and GetSiteId all read this customer id.
                        GlobalContext.CustomerId = getStringFromKeypairString(keyValuePair);
                    }
                }
            }
            catch (Exception e)
            {
                // A null cookie throws on Split and ends up here, so the method returns an empty
                // session id instead of throwing.
                Logging.Error(string.Format("Get sessionId failed: {0}", e.Message));
            }
            Logging.Debug(string.IsNullOrEmpty(sessionId) ? "No Session ID found." : "Got Session ID.");
            return sessionId;
        }
        /// <summary>
        /// Get value from key-value pair, "SessionId_example" from "sessionId=SessionId_example"
        /// </summary>
        /// <param name="keypair">key value pair in the format of key=value</param>
        /// <returns>value for specific key</returns>
        private static string getStringFromKeypairString(string keypair)
        {
            // Returns only the text between the first and second '=': "sessionId=abc" gives "abc",
            // "a=b=c" gives "b", and a part with no '=' gives an empty string.
            char[] separator = { '=' };
            var arrSession = keypair.Split(separator);
            if (arrSession.Length < 2)
                return string.Empty;

            return arrSession[1];

        }
        #endregion
        #region get site id from cloud url and fill siteId-list varible
        /// <summary>
        /// Fills siteIdList with the site ids of the customer whose Id equals
        /// GlobalContext.CustomerId, read from the "Customers" array of the "me" endpoint. Returns
        /// apiError when the request fails and an empty string otherwise. No match also returns an
        /// empty string, so the list can stay empty without any error.
        /// </summary>
        public string GetSiteId(List<string> siteIdList)
        {
            var headers = SetApiCallHeaders();

            //Clear error message first
            apiError = string.Empty;

            var getSiteIdUrl = obrotroCloudBaseUrl + "me";

            var result = RequestCloudAPI(getSiteIdUrl, headers, "get");
            if (!string.IsNullOrEmpty(apiError))
            {
                Logging.Error(string.Format("Get site id failed, reason: {0}", apiError));
                return apiError;
            }
            JObject jsonMe = JObject.Parse(result);

            if (jsonMe == null || jsonMe.Count == 0)
            {
                // Only reached after a successful request, so apiError is empty here and an empty
                // reply counts as success.
                return apiError;
            }

            JArray customers = JsonConvert.DeserializeObject<JArray>(jsonMe["Customers"].ToString());
            Logging.Debug(
                string.Format("Customers:  {0}.", string.Join(",", customers)));
            if (customers.Any())
            {
                foreach (var customer  in customers)
                {
                    // Exact, case-sensitive comparison with the id taken from the cookie. The loop
                    // stops at the first matching customer that has sites; a matching customer
                    // with no sites is skipped.
                    if (customer.Value<string>("Id").Equals(GlobalContext.CustomerId))
                    {
                        var sites = customer.Value<JArray>("Sites");
                        if (sites.Any())
                        {
                            siteIdList.AddRange(getListFromJArray(sites, "Id"));
                            Logging.Debug(string.Format("Site ID List:  {0}.", string.Join(",", siteIdList)));
                            return string.Empty;
                        }
                    }
                };
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds Authorization as "CWSAuth Bearer=" plus the token, along with the customer-id
        /// header. Both values are read from GlobalContext at call time, so they must be set
        /// beforehand.
        /// </summary>
        private List<KeyValuePair<string, string>> SetApiCallHeaders()
        {
            var cwsAuth = "CWSAuth " + "Bearer=" + GlobalContext.BearerToken;
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Authorization", cwsAuth),
                new KeyValuePair<string, string>("Obrotro-CustomerId", GlobalContext.CustomerId)
            };
            return headers;
        }

        /// <summary>
        /// Collects the string value of jsonKey from each element, skipping elements where it is
        /// missing or empty; for example, elements {Id:"1"}, {Id:""} and {} give just "1".
        /// </summary>
        private List<string> getListFromJArray(JArray arraies, string jsonKey)
        {
            var list = new List<string>();
            foreach (JToken item in arraies)
            {
                var result = item.Value<string>(jsonKey);
                if (!string.IsNullOrEmpty(result))
                {
                    list.Add(result);
                }
            }
            Logging.Debug(string.Format("JsonValueList: {0}.", string.Join(",", list)));
            return list;
        }
        #endregion

        #region fill vda-list from specific site id
        /// <summary>
        /// Get all machines in current site
        /// </summary>
        /// <param name="siteId">all machines will be fetched only from this site id</param>
        /// <param name="allMachines">all machines list to be filled</param>
        /// <returns></returns>
        internal string GetAllMachines(string siteId, List<string> allMachines)
        {
            // Appends to allMachines the "DnsName" of every item in the site's Machines reply; the
            // site id goes directly after the base URL. Returns apiError on failure and an empty
            // string otherwise; an empty reply leaves the list unchanged.
            var headers = SetApiCallHeaders();

            //Clear error message first
            apiError = string.Empty;
            var getAllMachineUrl = obrotroCloudBaseUrl + siteId + "/Machines";

            var result = RequestCloudAPI(getAllMachineUrl, headers, "get");
            if (!string.IsNullOrEmpty(apiError))
            {
                Logging.Error(string.Format("Get all machines for current site failed, reason: {0}", apiError));
                return apiError;
            }
            JObject jsonMachineFqdns = JObject.Parse(result);

            if (jsonMachineFqdns == null || jsonMachineFqdns.Count == 0)
            {
                return string.Empty;
            }

            // Items without a DnsName are dropped by getListFromJArray.
            JArray arrMachineFqdns = JsonConvert.DeserializeObject<JArray>(jsonMachineFqdns["Items"].ToString());
            if (arrMachineFqdns.Any())
            {
                allMachines.AddRange(getListFromJArray(arrMachineFqdns, "DnsName"));
            }

            Logging.Debug(
                string.Format("This site contains {0} machines.", string.Join(",", allMachines)));
            return string.Empty;
        }

        /// <summary>
        /// Get all site cloud-domains by /subscribeddomains cloud-API
        /// </summary>
        /// <param name="siteDomains">list of all site domains</param>
        /// <returns>error msg if failed</returns>
        internal string GetSiteDomains(List<SiteDomain> siteDomains)
        {
            // Uses the same token as SetApiCallHeaders, but this endpoint takes an "isCloud"
            // header instead of the customer-id header and carries the customer id in the URL
            // path.
            var cwsAuth = "CWSAuth " + "Bearer=" + GlobalContext.BearerToken;

            //Clear error message first
            apiError = string.Empty;
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Authorization", cwsAuth),
                new KeyValuePair<string, string>("isCloud", "true")
            };
            var getSiteDomainsUrl = "https://cws.citrixworkspacesapi.net/" +
                    GlobalContext.CustomerId +
                    "/domainconfigurations/subscribeddomains";
            var result = RequestCloudAPI(getSiteDomainsUrl, headers, "get");
            if (!string.IsNullOrEmpty(apiError))
            {
                Logging.Error(string.Format("Get Site Domains failed, reason: {0}", apiError));
                return apiError;
            }
            JObject jsonSubscribedomains = JObject.Parse(result);

            if (jsonSubscribedomains == null || jsonSubscribedomains.Count == 0)
            {
                return string.Empty;
            }

            // The keys here are lowercase ("items", "forestName", "domainName"), unlike the
            // capitalised keys of the site and machine replies. One SiteDomain is appended per
            // item, and missing fields become null.
            var arrDomainconfigurations = JsonConvert.DeserializeObject<JArray>(jsonSubscribedomains["items"].ToString());
            if (arrDomainconfigurations.Any())
            {
                foreach (var dom in arrDomainconfigurations)
                {
                    var domain = new SiteDomain();
                    domain.ForestName = dom.Value<string>("forestName");
                    domain.DomainName = dom.Value<string>("domainName");
                    siteDomains.Add(domain);
                    Logging.Debug(
                        string.Format("Domain forest: {0}, domain name: {1}.", domain.ForestName, domain.DomainName));
                }

                
            }
            return string.Empty;
        }
        /// <summary>
        /// Virtual, so a subclass can supply the domain; by default it reads the local machine's
        /// DNS domain name, and FillVdaListFromSiteId treats an empty result as failure.
        /// </summary>
        internal virtual string GetLocalDomain()
        {
            return IPGlobalProperties.GetIPGlobalProperties().DomainName;
        }

        /// <summary>
        /// get local forest value
        /// </summary>
        /// <param name="siteDomains">site domains from cloud api</param>
        /// <param name="localDomain">local domain in machine</param>
        /// <returns></returns>
        internal string GetlocalForest(List<SiteDomain> siteDomains, string localDomain)
        {
            // Returns the ForestName of the first entry whose DomainName equals localDomain
            // exactly (case-sensitive), or an empty string when none matches.
            var localForest = string.Empty;
            foreach (var v in siteDomains)
            {
                Logging.Debug(string.Format("checking siteDomain: {0}, localDomain: {1}", v, localDomain));
                if (v.DomainName == localDomain)
                {
                    localForest = v.ForestName;
                    break;
                }
            }
            Logging.Debug(string.Format("Local forest is: {0}.", localForest));
            return localForest;
        }

        /// <summary>
        /// Filter a list of domains which in specific forest
        /// </summary>
        /// <param name="specificForest">specific forest value, fetch all domains info in this forest</param>
        /// <param name="siteDomains">all site domains</param>
        /// <returns>list of domains in specific forest</returns>
        internal List<string> GetDomainsFromSpecificForest(string specificForest, List<SiteDomain> siteDomains)
        {
            // Keeps every DomainName whose ForestName equals specificForest, in list order and
            // including duplicates; for example, forest "F1" over F1:a.local, F1:b.local,
            // F2:c.local gives a.local and b.local.
            var domains = new List<string>();
            foreach (var v in siteDomains)
            {
                if (specificForest == v.ForestName)
                {
                    domains.Add(v.DomainName);
                }
            }
            Logging.Debug(
                string.Format("Specific Forest {0} has {1} domains.", specificForest, string.Join(",", domains)));
            return domains;
        }

        /// <summary>
        /// get the domains in "current" forest(local machine's forest, not according to Global Context site information) 
        /// </summary>
        /// <param name="siteDomains">all domain infos got from site</param>
        /// <param name="localDomain">local domain get from local machine</param>
        /// <returns>all domains in current resource location</returns>
        internal List<string> GetCurrentForestDomains(List<SiteDomain> siteDomains, string localDomain)
        {
            // Chains the two lookups: with localDomain "a.local" and the entries above, it finds
            // forest F1 and returns a.local and b.local. An unknown local domain yields an empty
            // list and an error log.
            var localForest = GetlocalForest(siteDomains, localDomain);
            if (string.IsNullOrEmpty(localForest))
            {
                Logging.Error("Get Current Forest domains failed, no domains found in current forest.");
                return new List<string>();
            }
            var domains = GetDomainsFromSpecificForest(localForest, siteDomains);

            Logging.Debug(string.Format("Current forest has {0} domains.", string.Join(",", domains)));
            return domains;
        }

        /// <summary>
        /// Appends to vdaList each machine name that contains one of the domains as a substring.
        /// The outer loop runs over domains, so results are grouped by domain, and a name
        /// containing two of the domains is added once for each.
        /// </summary>
        internal void GetMachinesFromSpecificForestDomains(List<string> domains, List<string> allMachines,
                    List<string> vdaList)
        {
            foreach (var dom in domains)
            {
                foreach (var mac in allMachines)
                {
                    if (mac.Contains(dom))
                    {
                        vdaList.Add(mac);
                    }
                }
            }

            Logging.Debug(
                string.Format("Current resource location has {0} machines.", string.Join(",", vdaList)));
        }
        /// <summary>
        /// Fill the machines of the local forest from a site
        /// </summary>
        /// <param name="siteId"> site id in customer</param>
        /// <param name="vdaList">machines to be filled in list</param>
        /// <returns>errorMsg if failed(404/other error code), fetched machine list in the vdaList if successfully</returns>
        internal string FillVdaListFromSiteId(string siteId, List<string> vdaList)
        {
            // Steps run in a fixed order and stop at the first failure, returning that step's
            // ErrorIdentifier name, e.g. "NoMachinesFoundInCurrentSite" when the Machines reply is
            // empty. vdaList is only appended to, so across several sites it accumulates the
            // machines of every site that succeeds.
            var localDomain = GetLocalDomain();
            Logging.Debug(string.Format("local domain is: {0}", localDomain));

            if (string.IsNullOrEmpty(localDomain))
                return ErrorIdentifier.GetLocalDomainFailed.ToString();

            List<string> allMachines = new List<string>();
            if (!string.IsNullOrEmpty(GetAllMachines(siteId, allMachines)))
                return ErrorIdentifier.GetAllMachinesFailed.ToString();
            if (allMachines.Count < 1)
                return ErrorIdentifier.NoMachinesFoundInCurrentSite.ToString();

            var siteDomains = new List<SiteDomain>();
            if (!string.IsNullOrEmpty(GetSiteDomains(siteDomains)))
                return ErrorIdentifier.GetSiteDomainsFailed.ToString();
            if (siteDomains.Count < 1)
                return ErrorIdentifier.NoDomainFoundInCurrentSite.ToString();

            // Looked up here only to report GetFroestByLocalDomainFailed; GetCurrentForestDomains
            // repeats the same lookup.
            var localForest = GetlocalForest(siteDomains, localDomain);
            if (string.IsNullOrEmpty(localForest))
                return ErrorIdentifier.GetFroestByLocalDomainFailed.ToString();

            var domains = GetCurrentForestDomains(siteDomains, localDomain);
            if (domains.Count < 1)
                return ErrorIdentifier.GetCurrentForestDomainsFailed.ToString();
            GetMachinesFromSpecificForestDomains(domains, allMachines, vdaList);

            return string.Empty;
        }
        /// <summary>
        /// Failure codes are returned as their names via ToString, not as numbers, so renaming a
        /// member changes the text callers receive.
        /// </summary>
        public enum ErrorIdentifier
        {
            GetSiteIdFailed,
            GetLocalDomainFailed,
            GetAllMachinesFailed,
            NoMachinesFoundInCurrentSite,
            GetSiteDomainsFailed,
            NoDomainFoundInCurrentSite,
            GetFroestByLocalDomainFailed,
            GetCurrentForestDomainsFailed,
            NoMachinesFoundInCurrentResourceLocaion
        }
        /// <summary>
        /// fecth fqdn list from site id, site domains, and local forest site info.
        /// </summary>
        /// <param name="vdaList">fetched machine fqdn list</param>
        /// <returns>empty string if success, otherwise error msg</returns>
        public string FillVdaListFromLocalDomainForest(List<string> vdaList)
        {
            // A site-id failure aborts at once, while per-site failures are collected and joined
            // with commas. For example, with two sites where only the second has no machines, the
            // result is "NoMachinesFoundInCurrentSite" and vdaList holds the first site's
            // machines. An empty result means every site succeeded or no site id was found.
            List<string> siteIdList = new List<string>();
            if (!string.IsNullOrEmpty(GetSiteId(siteIdList)))
                return ErrorIdentifier.GetSiteIdFailed.ToString();

            List<string> errors = new List<string>();
            foreach (var id in siteIdList)
            {
                var error = FillVdaListFromSiteId(id, vdaList);
                if (!string.IsNullOrEmpty(error))
                    errors.Add(error);
            }
            return string.Join(",", errors);

        }
        #endregion
        #region remove debug related cloud token
        /// <summary>
        /// remove cc token by customerID/tokens api
        /// </summary>
        /// <param name="bearerToken"></param>
        /// <param name="customerId"></param>
        /// <returns></returns>
        public string RemoveCCToken(string bearerToken, string customerId)
        {
            // Deletes the tokens of customerId with a DELETE request. The response body is
            // ignored; success is judged only by apiError, whose message is returned on failure.
            var cwsAuth = "CwsAuth " + "bearer=" + bearerToken;

            //Clear error message first
            apiError = string.Empty;
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Authorization", cwsAuth),
            };
            var deleteCCTokenUrl = "https://trust-australiaeast-release-a.citrixworkspacesapi.net/" +
                    customerId + "/tokens";
            RequestCloudAPI(deleteCCTokenUrl, headers, "delete");
            if (!string.IsNullOrEmpty(apiError))
            {
                Logging.Error(string.Format("RemoveCCToken CC Token failed, reason: {0}", apiError));
                return apiError;
            }
            Logging.Debug("Removing CC token success");
            return string.Empty;
        }

        public static void LogoffObrotroCloud()
        {
            // Does nothing without a stored token. Otherwise it asks the cloud to delete the token
            // and clears GlobalContext.BearerToken even if the delete fails, since RemoveCCToken's
            // result is ignored.
            if (!string.IsNullOrEmpty(GlobalContext.BearerToken))
            {
                var cloudService = new CloudServiceUtils();
                cloudService.RemoveCCToken(GlobalContext.BearerToken, GlobalContext.CustomerId);
                GlobalContext.BearerToken = string.Empty;
            }
        }
        #endregion
    }
}
