/*
 * Buffers trace events in memory and uploads them in batches as JSON by HTTP POST. The constructor
 * starts a repeating timer whose Elapsed handler calls FlushBufferAsSegments, which drains the
 * queue into lists of up to tracesPerRequest entries. Each list goes to HandleSplunkUpload, which
 * builds the body with GetUploadString and posts it with the configured token. A failed upload is
 * logged to the Windows event log and that batch is not re-queued. The finalizer runs one more
 * flush for whatever is still queued.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Timers;

namespace Obrotro.DeliveryServices.Diagnostics
{
    public class BufferedCloudWriter
    {
        private readonly string serviceType;
        private readonly string shardId;
        private readonly string ipAddress;
        private readonly string cloudProvider;
        private readonly string endPointUrl;
        private readonly string authToken;
        private readonly string deploymentName;
        private readonly string productVersion;
        /// <summary>
        /// Shared by the caller's thread, which enqueues, and the timer callback, which dequeues.
        /// </summary>
        private readonly Queue<CloudTraceObject> traceBuffer;
        /// <summary>
        /// Batch size checked with == against an int counter. CloudTraceListener never passes less
        /// than 1.
        /// </summary>
        private readonly long tracesPerRequest;
        private const string CloudEventSource = "Obrotro Default Log";
        private Timer flushIntervalTimer;

        public BufferedCloudWriter(string serviceType, string cloudProvider, string endPointUrl, string authToken, long flushInterval, long tracesPerRequest, string shardId, string ipAddress, string deploymentName, string productVersion)
        {
            this.serviceType = serviceType;
            this.shardId = shardId;
            this.ipAddress = ipAddress;
            this.cloudProvider = cloudProvider;
            this.endPointUrl = endPointUrl;
            this.authToken = authToken;
            this.tracesPerRequest = tracesPerRequest;
            this.deploymentName = deploymentName;
            this.productVersion = productVersion;
            this.traceBuffer = new Queue<CloudTraceObject>();

            // Add a random interval so different services with the same flush interval are still flushed at different times
            var random = new Random();
            // Random.Next(0, 5000) yields 0 to 4999, so a flushInterval of 10000 gives a period
            // between 10000 and 14999 ms.
            this.flushIntervalTimer = new Timer(TimeSpan.FromMilliseconds(flushInterval + random.Next(0, 5000)).TotalMilliseconds);
            this.flushIntervalTimer.Elapsed += RunFlushTask;
            this.flushIntervalTimer.Start();
        }

        ~BufferedCloudWriter()
        {
            FlushBufferAsSegments();
        }

        public void AddToTraceBuffer(TraceEventType eventType, string message)
        {
            // CloudTraceObject reads the current HTTP context in its constructor. Request details
            // therefore come from the thread that enqueues, not from the timer thread that later
            // uploads.
            this.traceBuffer.Enqueue(new CloudTraceObject(this.serviceType, this.ipAddress, this.shardId, message, this.deploymentName, this.productVersion, eventType));
        }

        private void RunFlushTask(Object sender, ElapsedEventArgs elapsedEventArgs)
        {
            FlushBufferAsSegments();
        }

        public void FlushBufferAsSegments()
        {
            if (!this.traceBuffer.Any())
            {
                return;
            }

            int traceCounter = 0;
            List<CloudTraceObject> requestTraceObjects = new List<CloudTraceObject>();
            while (this.traceBuffer.Any())
            {
                requestTraceObjects.Add(this.traceBuffer.Dequeue());
                traceCounter++;

                // Example: 7 queued with tracesPerRequest 3 sends batches of 3 and 3 here, then
                // the remaining 1 after the loop.
                if (traceCounter == this.tracesPerRequest)
                {
                    HandleSplunkUpload(requestTraceObjects);
                    traceCounter = 0;
                    requestTraceObjects.Clear();
                }
            }

            // Process any left over trace events in the buffer
            HandleSplunkUpload(requestTraceObjects);
            requestTraceObjects.Clear();
        }

        private void HandleSplunkUpload(List<CloudTraceObject> traceObjects)
        {
            // After an exact multiple of tracesPerRequest, the leftover call arrives with an empty
            // list and sends no request.
            if (!traceObjects.Any())
            {
                return;
            }

            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(this.endPointUrl);
                
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                // The header value is a fixed scheme prefix followed by the configured token.
                httpWebRequest.Headers.Add("Authorization", "Splunk " + this.authToken);
                // Disposing the writer closes the request stream, which must happen before
                // GetResponse.
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    var uploadString = GetUploadString(traceObjects);
                    streamWriter.Write(uploadString);
                }

                // ignoring response
                using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                }
            }
            catch (Exception e)
            {
                // Covers connection failures and non-success responses, which GetResponse throws
                // as WebException. The batch has already been dequeued, so it is lost.
                EventLog.WriteEntry(
                    CloudEventSource,
                    $"BufferedCloudWriter: An error occurred while uploading data to Splunk. {e}",
                    EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Concatenates one `{ "event":&lt;json&gt;}` block per object with no separator. Two
        /// objects give `{ "event":{...}}{ "event":{...}}`, an empty list gives an empty string,
        /// and an object that fails to serialize contributes nothing.
        /// </summary>
        public string GetUploadString(List<CloudTraceObject> traceObjects)
        {
            string uploadString = string.Empty;
            foreach (var traceObject in traceObjects)
            {
                try
                {
                    using (var stream = new MemoryStream())
                    {
                        var dataContractJsonSerializer = new DataContractJsonSerializer(typeof(CloudTraceObject));
                        dataContractJsonSerializer.WriteObject(stream, traceObject);
                        byte[] json = stream.ToArray();
                        stream.Close();

                        // DataContractJsonSerializer writes UTF-8 by default, so the bytes are
                        // decoded as UTF-8.
                        uploadString += "{ \"event\":" + System.Text.Encoding.UTF8.GetString(json, 0, json.Length) + "}";
                    }
                }
                catch (Exception)
                {
                    uploadString += string.Empty;
                }
            }

            return uploadString;
        }
    }
}
