using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Handlers;
using System.Runtime.Serialization.Json;
using System.Dynamic;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Text;
using System.Management.Automation;
using System.Threading;
using Telemetry.HeaderGeneration;
using Telemetry.Resource;
using System;

namespace Telemetry.Communication {
    /// <summary>
    /// The Client provides functions to call the IceBreeze rest api for uploading files.
    /// The Client does the http header generation and error handling.
    ///
    /// Command line client to upload data to Icebreeze.
    /// Waits for message from the user - sent with user/password  - to request an upload grant token and upload token.
    /// These tokens are sent back to the user.The user then adds these tokens and additional header data into the body and header of a http message and sends the data.
    /// </summary>
    public class CisClient {
        private readonly ICmdletCallback _callback;
        private readonly bool useProxy;
        private readonly string PK;

        private static void RedirectNewsoftToNewVersion() {
            var version = new System.Version(Configuration.Current.NewtonsoftJsonVersion);
            var name = Configuration.Current.NewtonsoftJsonName;
            var token = Configuration.Current.NewtonsoftJsonToken;
            Utils.RedirectAssembly(name, version, token);
        }

        static CisClient() {
            // Set once per process before any request, so every connection negotiates TLS 1.1 or
            // 1.2.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            RedirectNewsoftToNewVersion();
        }

        public CisClient(ICmdletCallback callback = null, string pk = null, bool enableProxy = false) {
            // Repeated per instance as well as in the static constructor, forcing the configured
            // Newtonsoft.Json version before any call.
            RedirectNewsoftToNewVersion();//force using a specified Newtonsoft.Json version
            this.useProxy = enableProxy;
            this._callback = callback;
            //ProductKey is used to differentiate multiple products.
            if (string.IsNullOrEmpty(pk)) {
                this.PK = Configuration.Current.CisProductKey;
            }
            else {
                this.PK = pk;
            }

        }

        //***********create grant token***********************

        /// <summary>
        ///     Get upload grant token.
        ///     In the beginning the user application converts the user name and password - by base64 encoding - and calls this function.
        ///     The function returns the tokens needed for the upload of the data.
        /// </summary>
        /// <param name="authenticationToken"></param>
        /// <param name="expiration">optional parameter</param>
        /// <returns></returns>
        public Task<string> GetUploadGrantTokenAsync(string authenticationToken, int expiration = 0) {
            return GetUploadGrantTokenAsync(authenticationToken, expiration, CancellationToken.None);
        }

        public async Task<string> GetUploadGrantTokenAsync(string authenticationToken, int expiration, CancellationToken ct) {
            var data = new Dictionary<string, object>();
            data["identity_token"] = authenticationToken;
            // Zero means the expiration is not sent, so the server picks it.
            if (expiration != 0) {
                data["expiration"] = expiration;
            }

            var client = getHttpClient(useProxy);
            client.BaseAddress = new System.Uri(Configuration.Current.CisApiUrl);

            HttpResponseMessage result = await HttpClientPostAsJsonAsync(client, "feeds/api/create_grant/", data, ct);

            EnsureSuccessStatusCode(result);

            IDictionary<string, object> ids = await result.ConvertJsonToDictionary();

            return (string)ids["token"];
        }

        public virtual async Task<HttpResponseMessage> HttpClientPostAsJsonAsync(HttpClient client, string url, Dictionary<string, object> parameters, CancellationToken ct) {
            return await client.PostAsJsonAsync(url.ToString(), parameters, ct);
        }

        //**************create token***********************

        public Task<string> GetUploadTokenAsync(string uploadGrantToken) {
            return GetUploadTokenAsync(uploadGrantToken, 0, CancellationToken.None);
        }

        public Task<string> GetUploadTokenAsync(string uploadGrantToken, int expiration) {
            return GetUploadTokenAsync(uploadGrantToken, expiration, CancellationToken.None);
        }

        /// <summary>
        ///     Creates an upload token.
        /// </summary>
        /// <param name="uploadGrantToken">Get it from the grant function</param>
        /// <param name="expiration">duration of token, in seconds; 0 for server-imposed maximum (60*60*24)</param>
        /// <returns></returns>
        public async Task<string> GetUploadTokenAsync(string uploadGrantToken, int expiration, CancellationToken ct) {
            var data = new Dictionary<string, object>();
            data["grant_token"] = uploadGrantToken;
            data["product_key"] = PK;
            if (expiration != 0) {
                data["expiration"] = expiration;
            }

            var client = getHttpClient(useProxy);
            client.BaseAddress = new System.Uri(Configuration.Current.CisApiUrl);

            HttpResponseMessage result = await HttpClientPostAsJsonAsync(client, "feeds/api/create_upload/", data, ct);
            EnsureSuccessStatusCode(result);

            IDictionary<string, object> ids = await result.ConvertJsonToDictionary();

            return (string)ids["token"];
        }

        //***************get id**************************

        /// <summary>
        ///     Get upload ID with header info included inside.
        ///     One per upload.
        /// </summary>
        /// <param name="uploadToken"></param>
        /// <param name="size">- file Size.</param>
        /// <param name="context">- header information</param>
        /// <returns></returns>
        public virtual Task<string> GetUploadIdAsync(string uploadToken, long size, PackageContext context) {
            return GetUploadIdAsync(uploadToken, size, context, CancellationToken.None);
        }

        public virtual Task<string> GetUploadIdAsync(string uploadToken, long size, PackageContext context, CancellationToken ct) {
            return GetUploadIdAsync(uploadToken, size, context, ct, false);
        }

        /// <summary>
        ///     The end result is to get uploadID,
        /// We have separate function because we could do a view import without sending data and we need a way to get uploadId without simulating a fake package.
        /// </summary>
        /// <param name="uploadToken"></param>
        /// <param name="size"></param>
        /// <param name="context"></param>
        /// <param name="ct"></param>
        /// <param name="enableProxy"></param>
        /// <returns></returns>
        public static async Task<string> GetUploadIdAsync(string uploadToken, long size, PackageContext context, CancellationToken ct, bool enableProxy) {
            var client = getHttpClient(enableProxy);
            client.BaseAddress = new System.Uri(Configuration.Current.CisApiUrl);
            // CEIP uploads authenticate with the configured product key and ignore the upload
            // token; other kinds use the bearer upload token.
            if (context.CollectType == CollectTypeEnum.Ceip) {
                client.DefaultRequestHeaders.Add("Authorization", "PK " + Configuration.Current.CEIPProductKey);
            }
            else {
                client.DefaultRequestHeaders.Add("Authorization", "BT " + uploadToken);
            }


            //add params to url.
            string url = "feeds/api/bundle/";
            // Each key and value is escaped before being joined into the query string.
            string paramsStr = GetParamsFromDict(context.GetParamDictFromContext(size));

            url = url + "?" + paramsStr;

            HttpResponseMessage result = await client.PostAsJsonAsync(url, context.Header, ct);
            EnsureSuccessStatusCode(result);

            IDictionary<string, object> ids = await result.ConvertJsonToDictionary();
            return (string)ids["id"];
        }

        /// <summary>
        /// Splits failures into authorization errors (401, 403) and availability errors (all other
        /// non-success codes), both raised as HttpRequestException.
        /// </summary>
        private static void EnsureSuccessStatusCode(HttpResponseMessage result) {
            if (!result.IsSuccessStatusCode) {
                int statusCode = (int)result.StatusCode;
                string errorMessage = "";
                //Provide a pertinent error message to the user depending on the status code.
                if (statusCode == (int)HttpStatusCode.Unauthorized || statusCode == (int)HttpStatusCode.Forbidden) {
                    errorMessage = (string.Format("{0}: {1} ({2}) \n{3}",
                                                    Strings.CISUnAuthorizedException,
                                                    statusCode, result.StatusCode, result.Content));
                }
                else {
                    errorMessage = (string.Format("{0}: {1} ({2}) \n{3}",
                                                    Strings.CISUnavailableException,
                                                    statusCode, result.StatusCode, result.Content));
                }
                throw new HttpRequestException(errorMessage);
            }
        }

        public Task<string> DoUploadAsync(string savedPackagePath, string uploadToken, PackageContext context) {
            return DoUploadAsync(savedPackagePath, uploadToken, context, CancellationToken.None);
        }

        /// <summary>
        ///     Header information that is added to package in one piece
        ///     You use getUploadIdAsync(uploadToken, size, context)" to get uploadId
        ///     You use upload_raw_chunk to upload the file bit by bit which will produce the uploadId.
        /// </summary>
        /// <param name="savedPackagePath"></param>
        /// <param name="uploadToken"></param>
        /// <param name="context"></param>
        /// <returns>string uploadID </returns>
        public async Task<string> DoUploadAsync(string savedPackagePath, string uploadToken, PackageContext context, CancellationToken ct) {
            using (var fileStream = new FileStream(savedPackagePath, FileMode.Open, FileAccess.Read)) {
                // Buffered fully in memory because the registration needs the exact byte count
                // before sending.
                var bundleStream = new MemoryStream(); //since we cannot know the size of the bundle back (we should know the size of  buffer(bundle) to send in api message, so we use MemoryStream as buffer
                await fileStream.CopyToAsync(bundleStream);

                string result = await DoUploadAsync(bundleStream, uploadToken, context, ct);
                return result;
            }

        }


        public Task<string> DoUploadAsync(Packager packager, string uploadToken, PackageContext context) {
            return DoUploadAsync(packager, uploadToken, context, CancellationToken.None);
        }

        public Task<string> DoUploadAsync(Packager packager, string uploadToken, PackageContext context, CancellationToken ct) {
            var bundleStream = new MemoryStream(); //since we cannot know the size of the bundle back (we should know the size of  buffer(bundle) to send in api message, so we use MemoryStream as buffer
            // The packager output size is only known once it has been written into the buffer.
            packager.Upload(bundleStream);
            return DoChunkedUploadAsync(bundleStream, uploadToken, context, ct);
        }

        public async Task<string> DoUploadAsync(MemoryStream bundleStream, string uploadToken, PackageContext context, CancellationToken ct) {
            // The registration uses the whole buffer length, and the body is then posted in one
            // piece at offset 0.
            var uploadId = await GetUploadIdAsync(uploadToken, bundleStream.Length, context);


            var progressHandler = new ProgressMessageHandler(new HttpClientHandler());
            progressHandler.HttpSendProgress += (sender, e) => {
                int progressPercentage = e.ProgressPercentage;
                // Maps the 0-100 send progress into the 40-100 band, leaving the first 40 percent
                // to earlier stages; for example 50 percent sent reports 50*60/100+40 = 70.
                progressPercentage = progressPercentage * 60 / 100 + 40; // last 60% progress
                if (this._callback != null) {
                    this._callback.UpdateProgress(progressPercentage);
                }

            };
            var client = new HttpClient(progressHandler);
            client.BaseAddress = new System.Uri(Configuration.Current.CisApiUrl);
            if (context.CollectType == CollectTypeEnum.Ceip) {
                client.DefaultRequestHeaders.Add("Authorization", "PK " + Configuration.Current.CEIPProductKey);
            }
            else {
                client.DefaultRequestHeaders.Add("Authorization", "BT " + uploadToken);
            }

            string url = new StringBuilder().Append(@"feeds/api/upload_raw_chunk/?id=").Append(uploadId).Append(@"&offset=0").ToString(); // chunked upload mode
            var content = new ByteArrayContent(bundleStream.ToArray());
            content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");

            EnsureSuccessStatusCode(await HttpClientPostAsync(client, url, content, ct));



            return uploadId;
        }

        public virtual async Task<HttpResponseMessage> HttpClientPostAsync(HttpClient client, string url, ByteArrayContent content, CancellationToken ct) {
            return await client.PostAsync(url.ToString(), content, ct);
        }

        public async Task<string> DoChunkedUploadAsync(MemoryStream bundleStream, string uploadToken, PackageContext context, CancellationToken ct) {
            double leftTask = 30.0;// percent;
            double speed = 1.0;// 1 percent/1m=48 percent/h for size under 10mb
            double progressOld = 0.0;
            double progressNew = 0.0;

            // Registers with size 0 because this body is sent with chunked transfer encoding and
            // without an offset.
            var uploadId = await GetUploadIdAsync(uploadToken, 0, context);



            var client = new HttpClient();
            client.DefaultRequestHeaders.TransferEncodingChunked = true;
            client.BaseAddress = new System.Uri(Configuration.Current.CisApiUrl);
            if (context.CollectType == CollectTypeEnum.Ceip) {
                client.DefaultRequestHeaders.Add("Authorization", "PK " + Configuration.Current.CEIPProductKey);
            }
            else {
                client.DefaultRequestHeaders.Add("Authorization", "BT " + uploadToken);
            }



            if (CeipConfiguration.IsDebugMode) {
                // OpenOrCreate does not truncate, so an existing longer file keeps trailing bytes
                // past the new data.
                using (var fs = new FileStream(string.Format(@"C:\Temp\Ceip-{0}.zip", uploadId), FileMode.OpenOrCreate)) {
                    bundleStream.Seek(0, SeekOrigin.Begin);
                    bundleStream.CopyTo(fs);
                    fs.Flush();
                }
            }

            // new way by PushStreamContent
            var pushContent = new PushStreamContent((stream, httpContent, transportContext) => {

                int bufferSize = 1024 * 1024;//1024*1024; 1M
                var buffer = new byte[bufferSize];
                // The stream was just written by the packager or the debug copy, so it is rewound
                // before every send; otherwise the read would start at the end and send nothing.
                bundleStream.Seek(0, SeekOrigin.Begin);
                while (true) {
                    int size = bundleStream.Read(buffer, 0, bufferSize);
                    if (size == 0) {
                        break;
                    }
                    stream.Write(buffer, 0, size);
                    stream.Flush();

                    //write progress:
                    progressNew += speed;
                    var diffprogress = progressNew - progressOld;
                    // Reports only the increment since the last report, not a running total, and
                    // only once it exceeds one percent. The callback must therefore add these
                    // values up itself.
                    if (diffprogress > 1 && _callback != null) {
                        progressOld = progressNew;
                        this._callback.UpdateProgress((int)diffprogress);
                    }

                    // Once half of the remaining budget is used, the budget shrinks by what was
                    // spent and the step halves. So progress creeps toward the 30 percent total
                    // without reaching it, whatever the stream length. For example, with a step of
                    // 1 the first reset comes after 16 chunks, leaving 14 with a step of 0.5.
                    if (progressNew > leftTask / 2) {
                        leftTask = leftTask - progressNew;
                        progressNew = 0;
                        progressOld = 0;
                        speed = speed / 2.0;
                    }

                }

                // Closing the stream signals the end of the pushed body; without it the request
                // never finishes.
                stream.Close();
            }, "application/octet-stream");

            StringBuilder sb = new StringBuilder();
            sb.Append(@"feeds/api/upload_raw_chunk/?id=");
            sb.Append(uploadId);
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, sb.ToString());
            requestMessage.Content = pushContent;

            EnsureSuccessStatusCode(await HttpClientSendAsync(client, requestMessage));
            return uploadId;
        }

        // To support unit testing with Moking Frameword @ Moq
        public virtual async Task<HttpResponseMessage> HttpClientSendAsync(HttpClient client, HttpRequestMessage requestMessage) {
            return await client.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead);
        }

        public async Task<string> DoUploadStreamAsync(string uploadToken, Packager packager, PackageContext context, CancellationToken ct) {
            var uploadId = await GetUploadIdAsync(uploadToken, 0, context, ct);

            var client = new HttpClient();
            client.DefaultRequestHeaders.TransferEncodingChunked = true;
            client.BaseAddress = new System.Uri(Configuration.Current.CisApiUrl);
            if (context.CollectType == CollectTypeEnum.Ceip) {
                client.DefaultRequestHeaders.Add("Authorization", "PK " + Configuration.Current.CEIPProductKey);
            }
            else {
                client.DefaultRequestHeaders.Add("Authorization", "BT " + uploadToken);
            }

            // Keep the default timeout before it is overwritten; it is reused as the
            // post-collection deadline.
            TimeSpan defaultTimeOut = client.Timeout;
            // An infinite timeout is needed because the body is produced while data is still being
            // collected, so the total send time is unknown.
            client.Timeout = TimeSpan.FromMilliseconds(-1);

            using (var customCancellation = CancellationTokenSource.CreateLinkedTokenSource(ct)) {
                var pushContent = new PushStreamContent((stream, httpContent, transportContext) => {
                    using (var streamWrapper = new StreamWrapper(stream)) {
                        try {
                            packager.CollectData(context, streamWrapper);
                            // The client timeout is infinite so a long collection is not cut off.
                            // Once collection has finished, the normal timeout is restored for the
                            // wait on the server response through the linked token.
                            customCancellation.CancelAfter(defaultTimeOut);
                        }
                        catch (Exception e) {
                            // Records the failure in the package journal before rethrowing, so the
                            // error is kept even though the request fails.
                            context.Journal.AddMessage("Upload Error:", e.ToString());
                            throw;
                        }
                    }
                }, "application/octet-stream");
                StringBuilder sb = new StringBuilder();
                sb.Append(@"feeds/api/upload_raw_chunk/?id=");
                sb.Append(uploadId);
                var requestMessage = new HttpRequestMessage(HttpMethod.Post, sb.ToString()) { Content = pushContent };

                EnsureSuccessStatusCode(await HttpClientSendAsync(client, requestMessage, customCancellation.Token));
            }
            if (context.CollectType == CollectTypeEnum.Ceip) {
                EventLogger.RaiseCeipPackageUploadedToCis(uploadId);
            }
            else {
                EventLogger.RaisePackageUploadedToCis(uploadId);
            }

            return uploadId;
        }

        public virtual async Task<HttpResponseMessage> HttpClientSendAsync(HttpClient client, HttpRequestMessage requestMessage, CancellationToken ct) {
            return await client.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead, ct);
        }

        public Task<string> RevokeTokenAsync(string token) {
            return RevokeTokenAsync(token, CancellationToken.None);
        }

        public async Task<string> RevokeTokenAsync(string token, CancellationToken ct) {
            var client = new HttpClient {
                BaseAddress = new System.Uri(Configuration.Current.CisApiUrl)
            };

            var result = await HttpClientPostAsJsonAsync(client, "bts/api/revoke/", token, ct);
            EnsureSuccessStatusCode(result);

            IDictionary<string, object> ids = await result.ConvertJsonToDictionary();

            return (string)ids["status"];
        }

        public virtual async Task<HttpResponseMessage> HttpClientPostAsJsonAsync(HttpClient client, string url, string token, CancellationToken ct) {
            return await client.PostAsJsonAsync(url.ToString(), token, ct);
        }

        /// <summary>
        ///     Helper function to put parameters in the url.
        /// </summary>
        /// <param name="paramsDict"></param>
        /// <returns></returns>
        public static string GetParamsFromDict(Dictionary<string, string> paramsDict) {
            return string.Join("&", paramsDict.Select(item => Uri.EscapeDataString(item.Key) + "=" + Uri.EscapeDataString(item.Value)));
        }

        /// <summary>
        ///     Gets a user token from IceBreeze, for use with uploading files to IceBreeze.
        /// </summary>
        /// <param name="username">User's username</param>
        /// <param name="password">User's password</param>
        /// <param name="userToken">User token returned from IceBreeze, for use uploading files</param>
        /// <returns>
        ///     Exception from HttpWebRequest if there's one, null if HttpWebResponse data was successfully
        ///     deserialized
        /// </returns>
        public static Exception RequestUserToken(string username, string password, out string userToken) {
            // Null on every failure path; the returned exception, not a throw, signals failure.
            userToken = null;

            var request = (HttpWebRequest)WebRequest.Create(new Uri(Configuration.Current.CisAuthUrl));
            request.Method = "POST";
            request.ContentType = "application/json";
            request.ServicePoint.Expect100Continue = false;

            //prepare data
            var data = new Dictionary<string, object> {
                { "username", username },
                { "password", password }
            };

            var serializer = new JavaScriptSerializer();
            byte[] byteArray = Encoding.UTF8.GetBytes(serializer.Serialize(data));
            request.ContentLength = byteArray.Length;

            HttpWebResponse response;

            // Send request and get response
            try {
                using (Stream dataStream = request.GetRequestStream()) {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }
                response = request.GetResponse() as HttpWebResponse;
            }
            catch (WebException exception) {
                // Transport failures such as DNS or timeout are returned as they are. Only HTTP
                // error responses are turned into status messages.
                if (exception.Status != WebExceptionStatus.ProtocolError) {
                    return exception;
                }
                response = exception.Response as HttpWebResponse;
                if (response != null) {
                    if (response.StatusCode == HttpStatusCode.Forbidden) {
                        return new WebException("HTTPWebRequest returned status code FORBIDDEN");
                    }
                    return new WebException("HTTPWebRequest returned status: " + response.StatusDescription);
                }
            }
            // Reached when a protocol error carries no response, or when GetResponse gives a
            // non-HTTP response.
            if (response == null) {
                return new InvalidOperationException("HttpWebResponse is null");
            }
            var responseStream = response.GetResponseStream();
            if (responseStream == null) {
                return new InvalidOperationException("HttpWebResponse stream is null");
            }

            using (var streamReader = new StreamReader(responseStream)) {
                var jsonResult = (Dictionary<string, object>)serializer.DeserializeObject(streamReader.ReadToEnd());
                // A response without a token falls through to the invalid-data result and leaves
                // userToken null.
                if (jsonResult.ContainsKey("token")) {
                    userToken = (string)jsonResult["token"];
                    return null;
                }
            }

            return new InvalidOperationException("Invalid data in HttpResponse");
        }


        public async Task<string> DoUploadSegmentedAsync(string filePath, long fileSize, string uploadToken, PackageContext context, CancellationToken ct, IProgress<int> progress) {
            var uploadId = await GetUploadIdAsync(uploadToken, fileSize, context, ct);

            var client = getHttpClient(useProxy);
            client.BaseAddress = new Uri(Configuration.Current.CisApiUrl);
            // Unlike the other uploads, this always uses the bearer token, even for CEIP packages.
            client.DefaultRequestHeaders.Add("Authorization", "BT " + uploadToken);

            long offset = 0;
            const long chunkSize = 1024 * 1024; //1 MB chunk

            using (var reader = new BinaryReader(File.Open(filePath, FileMode.Open))) {
                // A fileSize of zero sends no chunks and returns only the registered id.
                while (offset < fileSize) {
                    var sb = new StringBuilder();
                    sb.Append("feeds/api/upload_raw_chunk/?id=");
                    sb.Append(uploadId);
                    sb.Append("&offset=" + Convert.ToString(offset));

                    //Read bytes from file and send them to the server
                    long thisChunkSize = ((offset + chunkSize) > fileSize ? (fileSize - offset) : chunkSize);
                    // The cast to int is valid because a chunk is at most 1 MB.
                    var content = new ByteArrayContent(reader.ReadBytes(Convert.ToInt32(thisChunkSize)));
                    content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
                    EnsureSuccessStatusCode(await client.PostAsync(sb.ToString(), content, ct));

                    // Update for next time
                    offset = offset + thisChunkSize;
                    // Progress is the share of the file sent so far; reaching offset equal to
                    // fileSize reports 100.
                    double progressUpdate = Convert.ToDouble(offset) / Convert.ToDouble(fileSize);
                    progress.Report(Convert.ToInt32(progressUpdate * 100));
                }
            }
            return uploadId;
        }

        private static HttpClient getHttpClient(bool applyProxy = false) {
            if (applyProxy) {
                // Uses the system default proxy, picking up the user's configured network proxy.
                return new HttpClient(new HttpClientHandler() { Proxy = WebRequest.DefaultWebProxy }); //Proxy setting for get WWAN/WLAN proxy setting in IE
            }
            return new HttpClient();
        }
    }
}
