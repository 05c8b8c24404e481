namespace Telemetry.Journal
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using Newtonsoft.Json;

    /// <summary>
    /// A collector info, backed by collector Stream Dictionary
    /// </summary>
    public class CollectionJournal : Dictionary<string, List<string>>
    {
        /// <summary>
        /// Synchronizes access to the message lists
        /// </summary>
        private static readonly object _syncRoot = new object();

        /// <summary>
        /// Add a message specified by the category
        /// </summary>
        /// <param name="category">Type of collector info</param>
        /// <param name="format">message</param>
        /// <param name="args">Param of message</param>
        public void AddMessage(string category, string format, params object[] args)
        {
            // The timestamp is taken before the lock, so under contention the order within a
            // category may not match timestamp order. With no args, format still goes through
            // string.Format, so a literal brace in it throws FormatException.
            string message = DateTime.UtcNow.ToString("o") + " " + string.Format(format, args);

            // The lock is static, so it serialises AddMessage across every journal instance, not
            // just this one.
            lock (_syncRoot)
            {
                List<string> messages;
                if (!this.TryGetValue(category, out messages))
                {
                    messages = new List<string>();
                    this.Add(category, messages);
                }

                messages.Add(message);
            }
        }

        /// <summary>
        /// Write the data to journal Stream Log Location
        /// </summary>
        /// <param name="journalStream">Serialised Dicionary Stream</param>
        public void WriteToStream(Stream journalStream)
        {
            // Disposing the writer also closes journalStream, so the caller cannot use the stream
            // after this call.
            using (var streamWriter = new StreamWriter(journalStream))
            {
                var jsonWriter = new JsonTextWriter(streamWriter);
                (new JsonSerializer()).Serialize(jsonWriter, this);
            }
        }
    }
}
