/*
 * Buffers serialized TraceItem records as a JSON array written through GZip into in-memory
 * segments, and rolls to a new segment when a size or time threshold is crossed. AddTraceItem
 * calls EnsureActive, which opens the first segment or finishes the current one and opens the
 * next. FinishCurrentSegment closes the array, then either hands the compressed bytes to a
 * TraceCache for saving to disk or queues them in memory, trimming the queue by total size and by
 * age. GetEnumerator finishes the open segment and decompresses queued segments back into items,
 * while SetConfiguration chooses between disk caching and the queue and adjusts the limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.IO.Compression;
using System.IO;
using System.Diagnostics;
using Telemetry.Collection;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Telemetry.Tracing
{
    public class CompressedTraceStream
    {
        /// <summary>
        /// Holds the oldest segment at the front; segments are added only when caching is off and
        /// are trimmed from the front by size and age.
        /// </summary>
        private readonly Queue<CompressedBufferSegment> _bufferQueue = new Queue<CompressedBufferSegment>();
        private CompressedBufferSegment _currentSegment;
        private GZipStream _compressedStream;
        private readonly TraceCache _cache = new TraceCache();

        private MonitoringStream _monitorStream;
        private readonly JsonSerializer _serializer;
        private JsonWriter _jsonWriter;
        /// <summary>
        /// Computed from item timestamps rather than the clock, so an idle stream does not roll
        /// until the next item arrives.
        /// </summary>
        private DateTime _nextSwitchTime;

        private TimeSpan _switchTimeSpan;

        private int _switchDataSize;
        /// <summary>
        /// Total byte limit for the in-memory queue, which is also passed to the file cache;
        /// SetConfiguration replaces it with maxSizeBytes.
        /// </summary>
        private int _dataSizeLimit = 100 * 1024 * 1024; //100MB
        private TimeSpan _dataAgeLimit = TimeSpan.FromSeconds(700000);
        //estimatedCompression is used to compute approximate size
        //percentage compression achieved is typically around 90%
        private const int estimatedCompressionPercentage = 90;

        //true compute using a GZipStream
        //false return original uncompressed stream
        private readonly bool _isCompressed = true;

        private bool _isCachingEnabled;
        private string _cacheLocation;

        public CompressedTraceStream()
        {
            // By default a segment rolls after 800,000 counted bytes or 60 seconds of item time,
            // whichever comes first. Caching starts on, but _cacheLocation stays null until
            // SetConfiguration sets it.
            _switchDataSize = 800 * 1000;
            _switchTimeSpan = TimeSpan.FromSeconds(60);

            _isCachingEnabled = true;
            _serializer = new JsonSerializer();
        }

        private void InitializeNewSegment(DateTime currentTraceItemTime)
        {
            _currentSegment = new CompressedBufferSegment();
            //if compressed is false
            //return uncompressed stream
            if (_isCompressed)
            {
                // leaveOpen keeps the MemoryStream usable after FinishCurrentSegment disposes the
                // GZipStream to write its footer.
                _compressedStream = new GZipStream(_currentSegment, CompressionLevel.Optimal, leaveOpen: true);
                _monitorStream = new MonitoringStream(_compressedStream);
            }
            else
            {
                _monitorStream = new MonitoringStream(_currentSegment);
            }
            // AutoFlush pushes each write straight through to the monitoring stream, so the Count
            // that EnsureActive checks keeps pace with what has been serialized.
            var writer = new StreamWriter(_monitorStream) { AutoFlush = true };
            _jsonWriter = new JsonTextWriter(writer);
            // Each segment holds exactly one JSON array, and GetEnumerator relies on that when
            // reading it back.
            _jsonWriter.WriteStartArray();

            // Replaces the construction time set by CompressedBufferSegment with the first item's
            // own time.
            _currentSegment.StartTime = currentTraceItemTime;

            _nextSwitchTime = currentTraceItemTime + _switchTimeSpan;
        }

        private void FinishCurrentSegment()
        {
            // There is nothing to finish before the first segment exists. Once WriteStartArray has
            // run the state is no longer Start, so an opened segment always continues past this
            // check.
            if (_jsonWriter == null || _jsonWriter.WriteState == WriteState.Start)
            {
                return;
            }
            _jsonWriter.WriteEndArray();
            _jsonWriter.Flush();

            if (_compressedStream != null)
            {
                // Disposing the GZipStream writes its remaining compressed data and footer into
                // the segment; without this step the bytes could not be decompressed.
                _compressedStream.Dispose();
            }

            if (_isCachingEnabled)
            {
                try
                {
                    // Each saved file is given a tenth of the total limit, for example 10 MB when
                    // the limit is 100 MB. Cleaning runs only once the cache's running size
                    // exceeds the whole limit.
                    _cache.SaveTraceToFile(_cacheLocation, _currentSegment, _isCompressed, _dataSizeLimit / 10);
                    if (_cache.currentTraceSize > _dataSizeLimit)
                    {
                        _cache.CleanTraceFiles(_cacheLocation, _dataSizeLimit);
                    }
                }
                catch (Exception ex)
                {
                    // Save errors are logged and the segment is dropped, so a disk failure loses
                    // that one segment and tracing continues.
                    Trace.WriteLine("AOTListener: SaveTraceToFile error: " + ex.Message);
                }

                _currentSegment = null;
            }
            else
            {
                //In memory buffer as Queue
                _bufferQueue.Enqueue(_currentSegment);
                Console.WriteLine(_currentSegment.Length);
                // we dont need to expand this anymore.
                _currentSegment.Capacity = (int)_currentSegment.Length;
                _currentSegment = null;

                var length = (int)_bufferQueue.Sum(x => x.Length);
                // Drops whole segments from the oldest end. With a 1,000,000-byte limit and queued
                // segments of 400,000, 300,000 and 500,000 bytes, the total of 1,200,000 falls to
                // 800,000 after one removal.
                while (length > _dataSizeLimit)
                {
                    var removed = _bufferQueue.Dequeue();
                    Console.WriteLine("length is {0} dropping {1}", length, removed.Length);
                    length -= (int)removed.Length;
                }
                var cutoff = DateTime.UtcNow - _dataAgeLimit;
                // Then drops segments whose last item is older than 700000 seconds before the
                // current UTC time.
                while (_bufferQueue.Count > 0 && _bufferQueue.Peek().EndTime < cutoff)
                {
                    Console.WriteLine("Dropping due to time {0}", _bufferQueue.Peek().Length);
                    _bufferQueue.Dequeue();
                }
            }
        }

        public void AddTraceItem(TraceItem item)
        {
            // Must run before serializing, so that _jsonWriter points at a segment that accepts
            // another array element.
            EnsureActive(item.Time);
            _serializer.Serialize(_jsonWriter, item);
        }

        private void EnsureActive(DateTime currentTraceItemTime)
        {
            if (_currentSegment == null)
            {
                InitializeNewSegment(currentTraceItemTime);
            }
            else if (_monitorStream.Count > _switchDataSize ||
                _nextSwitchTime < currentTraceItemTime)
            {
                FinishCurrentSegment();
                InitializeNewSegment(currentTraceItemTime);
            }

            // EndTime follows the latest item and is the value the age trimming compares.
            _currentSegment.EndTime = currentTraceItemTime;
        }

        private void EnsureClosed()
        {
            // Closes the array and the GZipStream once; clearing _compressedStream makes a second
            // call do nothing.
            if (_compressedStream != null)
            {
                _jsonWriter.WriteEndArray();
                //Flush the stream in case compression is enabled
                if (_isCompressed)
                {
                    _compressedStream.Close();
                }
                _compressedStream = null;
            }
        }

        public IEnumerator<TraceItem> GetEnumerator()
        {
            // Finishing first includes the items written so far, and it also means the next
            // AddTraceItem starts a fresh segment. With caching on, finished segments go to files
            // instead of the queue, so only segments queued while caching was off are returned.
            FinishCurrentSegment();

            // At this point the current segment has been finished too.
            // Make a copy and return buffers
            var segments = _bufferQueue.ToArray();
            foreach (var segment in segments)
            {
                // Rewinds because writing left the position at the end, which also lets the same
                // queue be enumerated again.
                segment.Seek(0, SeekOrigin.Begin);
                StreamReader reader = null;
                ////if isCompressed is true find stream in compressed format
                ////else find uncompressed format
                if (_isCompressed)
                {
                    reader = new StreamReader(new GZipStream(segment, CompressionMode.Decompress));
                }
                else
                {
                    reader = new StreamReader(segment);
                }
                var jsonReader = new JsonTextReader(reader);

                jsonReader.Read(); // move token to start of array
                jsonReader.Read(); // move token to start of first object
                // Each Deserialize call leaves the reader on the object's closing token, so the
                // extra Read moves to the next element or to the closing bracket. An empty array
                // stops before the first pass.
                while (jsonReader.TokenType != JsonToken.EndArray)
                {

                    var item = _serializer.Deserialize<TraceItem>(jsonReader);
                    jsonReader.Read(); // to the start of the next element
                    yield return item;
                }
            }
        }

        /// <summary>
        /// SetConfiguration parameters
        /// </summary>
        public void SetConfiguration()
        {
            var parameters = ListenerParameterParser.GetTraceParams();

            if (parameters == null)
            {
                //Use default Parameters
                parameters = new TraceListenerParameter();
                string defaultDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\TelemetryService\ObrotroAOT");
                if (!Directory.Exists(defaultDirectory))
                {
                    Directory.CreateDirectory(defaultDirectory);
                }
                parameters.persistDirectory = defaultDirectory;
            }

            if (parameters.maxSizeBytes.HasValue)
            {
                int maxSizeBytes = parameters.maxSizeBytes.Value;
                // For example, a maxSizeBytes of 500,000 sets the limit to 500,000, and the check
                // below lowers the 800,000-byte switch size to 500,000.
                _dataSizeLimit = maxSizeBytes;

                //switch point can't be higher than dataSizeLimit
                if (_switchDataSize > _dataSizeLimit)
                {
                    _switchDataSize = _dataSizeLimit;
                }
            }

            // The default branch above always fills persistDirectory, so with no parameters at all
            // caching stays on; only parameters with an empty directory switch to the in-memory
            // queue.
            if (!string.IsNullOrEmpty(parameters.persistDirectory))
            {
                //Caching is turned ON
                _isCachingEnabled = true;
                _cacheLocation = parameters.persistDirectory;

                _cache.SetCurrentTraceSize(_cacheLocation);

                if (parameters.sliceDurationSeconds.HasValue)
                {
                    int sliceDurationSeconds = parameters.sliceDurationSeconds.Value;
                    //data age limit can't be lower than slice time
                    if (sliceDurationSeconds <= _dataAgeLimit.TotalSeconds)
                    {
                        _switchTimeSpan = TimeSpan.FromSeconds(sliceDurationSeconds);
                    }
                }
            }
            else
            {
                _isCachingEnabled = false;
            }
        }

        /// <summary>
        /// Returns IsCachingEnabled
        /// </summary>
        /// <returns></returns>
        public bool IsCachingEnabled()
        {
            return this._isCachingEnabled;
        }

        /// <summary>
        /// Get Trace Files For a given time
        /// </summary>
        /// <returns></returns>
        public FileInfo[] GetTraceFilesByTime(double traceDurationSeconds)
        {
            // Zero or negative falls back to the 700000-second age limit.
            TimeSpan _traceDuration = traceDurationSeconds > 0 ? TimeSpan.FromSeconds(traceDurationSeconds) : this._dataAgeLimit;

            List<FileInfo> validFiles = new List<FileInfo>();
            FileInfo[] traceFiles;
            try
            {
                traceFiles = this._cache.GetTraceFiles(this._cacheLocation);
            }
            catch (UnauthorizedAccessException ex)
            {
                Trace.WriteLine("Unauthorized Access Exception occurred while accessing Aot log files: " + ex.Message);
                // An access failure returns an empty array here, where AotTraceCache returns null.
                return new FileInfo[0];
            }
            foreach (var file in traceFiles)
            {
                try
                {
                    // Looks for a 17-digit stamp before a .json extension; names without one make
                    // ParseExact throw and are skipped by the catch below.
                    var dateString = Regex.Match(file.FullName, @"-(\d{17}).json$").Groups[1].Value;
                    var dateTime = DateTime.ParseExact(dateString, "yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);

                    if (DateTime.Now - dateTime < _traceDuration)
                    {
                        validFiles.Add(file);
                        Trace.WriteLine("Added trace file to bundle: " + file.FullName);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Failed to process trace file: " + file.FullName + ex.Message);
                }
            }
            return validFiles.ToArray();
        }

        /// <summary>
        /// Check the trace item is valid or not
        /// </summary>
        /// <param name="traceDurationSeconds"></param>
        /// <param name="itemTime"></param>
        /// <returns></returns>
        public bool IsValidTraceItem(double traceDurationSeconds,DateTime itemTime)
        {
            TimeSpan _traceDuration = traceDurationSeconds > 0 ? TimeSpan.FromSeconds(traceDurationSeconds) : this._dataAgeLimit;
            // Measured against UTC now, and the comparison is strict. With 3600 seconds, an item
            // 30 minutes old is valid and one exactly an hour old is not.
            DateTime cutoff = DateTime.UtcNow - _traceDuration;
            if (itemTime > cutoff)
            {
                return true;
            }
            return false;
        }
    }
}
