/*
 * Edits the system.diagnostics section of an application configuration file in place by loading
 * the XML, changing attributes, and writing the whole document back to the same path.
 * SetConfigurationFileTraceLevel finds the sources that list the obrotroTraceListener, rewrites
 * the switches with the same names, then sets trace autoflush and the listener's file size and
 * count. SetConfigurationFileTraceLocation rewrites the initializeData of one shared listener.
 * Every modifier does nothing when its target element is absent, so the file is still rewritten
 * even when nothing matched. The class keeps no state between calls.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tracing
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Utilities;

    public static class ConfigurationTraceUpdater
    {
        /// <summary>
        /// This name decides which sources get new levels and which shared listener gets the size
        /// and count settings. It is also the fallback when SetConfigurationFileTraceLocation
        /// receives a null listener name.
        /// </summary>
        public const string ObrotroTraceListenerName = "obrotroTraceListener";

        /// <summary>
        /// Only sources wired to the obrotroTraceListener are changed; other sources keep their
        /// levels. The defaults apply when callers omit size and count, for example 5000 KB and 3
        /// files.
        /// </summary>
        public static void SetConfigurationFileTraceLevel(string configurationFile, TraceLevel traceLevel, int fileSizeKb = 5000, int fileCount = 3, bool autoflush = false)
        {
            if (string.IsNullOrEmpty(configurationFile))
            {
                throw new ArgumentNullException("configurationFile");
            }

            // Load the configuration file
            XmlDocument config = LoadXmlDocument(configurationFile);

            // Change it
            SourceLevels levels = ToSourceLevels(traceLevel);
            // Only source names are gathered here, because the levels live on switches elsewhere
            // in the document and are matched by name in SetSourceTraceLevel.
            IEnumerable<string> obrotroSourceNames = FindSourceNamesWithObrotroTraceListener(config);
            foreach (string sourceName in obrotroSourceNames)
            {
                SetSourceTraceLevel(config, sourceName, levels);
            }

            // Set Autoflush
            SetTraceAutoFlush(config, autoflush);

            // Change the size and num file config if present.
            SetObrotroTraceListenerAttributes(config, fileSizeKb, fileCount);

            // Write it back out
            SaveXmlDocument(config, configurationFile);
        }

        public static void SetConfigurationFileTraceLocation(string configurationFile, string listenerName, string location)
        {
            // Check args
            if (string.IsNullOrEmpty(configurationFile))
            {
                throw new ArgumentNullException("configurationFile");
            }

            if (string.IsNullOrEmpty(location))
            {
                throw new ArgumentNullException("location");
            }

            // An empty name is rejected while null is accepted and replaced below, so callers can
            // ask for the default listener only by passing null.
            if (listenerName == string.Empty)
            {
                throw new ArgumentOutOfRangeException("listenerName");
            }

            // Allow user to supply null, set the listenerName to the default.
            if (listenerName == null)
            {
                listenerName = ObrotroTraceListenerName;
            }

            // Check if the custom path is valid
            string directory = Path.GetDirectoryName(location);

            // Load config xml
            XmlDocument config = LoadXmlDocument(configurationFile);

            // Set the trace file location
            SetTracefileLocation(config, listenerName, location);

            // Write it back out
            SaveXmlDocument(config, configurationFile);
        }

        /// <summary>
        /// Maps TraceLevel onto the SourceLevels value written to switches, where Info becomes
        /// Information. An undefined value such as (TraceLevel)9 falls back to Off rather than
        /// throwing.
        /// </summary>
        private static SourceLevels ToSourceLevels(TraceLevel traceLevel)
        {
            switch (traceLevel)
            {
                case TraceLevel.Off:
                    return SourceLevels.Off;
                case TraceLevel.Error:
                    return SourceLevels.Error;
                case TraceLevel.Warning:
                    return SourceLevels.Warning;
                case TraceLevel.Info:
                    return SourceLevels.Information;
                case TraceLevel.Verbose:
                    return SourceLevels.Verbose;
                default:
                    return SourceLevels.Off;
            }
        }

        private static IEnumerable<string> FindSourceNamesWithObrotroTraceListener(XmlDocument configuration)
        {
            // /configuration/system.diagnostics/sources/source[listeners/add/@name = '{0}']
            IEnumerable<XmlElement> results = configuration.SelectElements("/configuration/system.diagnostics/sources/source[listeners/add/@name = '{0}']",
                                                                           ObrotroTraceListenerName);
            // ToList runs the query once, before the caller starts changing attributes. A source
            // with no name attribute yields an empty string, since GetAttribute returns that for
            // missing attributes.
            return results.Select(s => s.GetAttribute("name")).ToList();
        }

        private static void SetSourceTraceLevel(XmlDocument configuration, string sourceName, SourceLevels sourceLevels)
        {
            // /configuration/system.diagnostics/switches/add[@name = '{0}']
            XmlElement source = configuration.SelectElement("/configuration/system.diagnostics/switches/add[@name = '{0}']", sourceName);
            // A source with no switches/add entry of the same name keeps its level, and no error
            // is raised.
            if (source != null)
            {
                source.SetAttribute("value", EnumParser<SourceLevels>.Format(sourceLevels));
            }
        }

        private static void SetObrotroTraceListenerAttributes(XmlDocument configuration, int fileSizeKb, int fileCount)
        {
            XmlElement listener = configuration.SelectElement("/configuration/system.diagnostics/sharedListeners/add[@name = '{0}']", ObrotroTraceListenerName);
            if (listener != null)
            {
                // The invariant culture keeps the written numbers culture-independent, so 5000 is
                // written as "5000". Only the obrotroTraceListener gets these values, and
                // listeners under other names are left untouched.
                listener.SetAttribute("maxFileSizeKB", fileSizeKb.ToString(System.Globalization.CultureInfo.InvariantCulture));
                listener.SetAttribute("fileCount", fileCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        private static void SetTracefileLocation(XmlDocument configuration, string traceListenerName, string location)
        {
            XmlElement listener = configuration.SelectElement("/configuration/system.diagnostics/sharedListeners/add[@name = '{0}']", traceListenerName);
            if (listener != null)
            {
                listener.SetAttribute("initializeData", location);
            }
        }

        private static void SetTraceAutoFlush(XmlDocument configuration, bool value)
        {
            XmlElement traceElement = configuration.SelectElement("/configuration/system.diagnostics/trace");
            if (traceElement != null)
            {
                // The trace element is never created here, so a file without one keeps its
                // existing autoflush behaviour.
                traceElement.SetAttribute("autoflush", value ? "true" : "false");
            }
        }

        private static void SaveXmlDocument(XmlDocument config, string configFilePath)
        {
            // Must unset attributes to write out the configuration file.
            bool readonlyConfigFile = false;
            FileAttributes originalFileAttributes = (FileAttributes)0;
            if (File.Exists(configFilePath))
            {
                originalFileAttributes = File.GetAttributes(configFilePath);
                if ((originalFileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // XOR clears only the ReadOnly bit, because the check above proved it was set,
                    // and other attributes such as Hidden survive.
                    var configFileAttributes = originalFileAttributes ^ FileAttributes.ReadOnly;
                    File.SetAttributes(configFilePath, configFileAttributes);
                    readonlyConfigFile = true;
                }
            }

            // FileMode.Create truncates the existing file, which is why the whole document is
            // loaded into memory first.
            using (Stream stream = new FileStream(configFilePath, FileMode.Create))
            {
                // Encoding.UTF8 writes a byte order mark. NewLineHandling.None leaves line breaks
                // inside values as they are, while Indent with two spaces and CRLF sets the
                // element layout.
                XmlWriterSettings writerSettings = new XmlWriterSettings
                    {
                        Encoding = Encoding.UTF8,
                        NewLineHandling = NewLineHandling.None,
                        Indent = true,
                        NewLineChars = "\r\n",
                        IndentChars = "  ",
                    };

                using (XmlWriter xmlWriter = XmlWriter.Create(stream, writerSettings))
                {

                    config.Save(xmlWriter);
                }

                stream.Flush();
                stream.Close();
            }

            // Restore the attributes
            if (readonlyConfigFile)
            {
                // Puts back the exact original attribute set, ReadOnly included.
                File.SetAttributes(configFilePath, originalFileAttributes);
            }
        }

        private static XmlDocument LoadXmlDocument(string configFilePath)
        {
            var doc = new XmlDocument();
            // The reader is disposed before returning, so the file is not held open when
            // SaveXmlDocument recreates it. XmlDocument drops insignificant whitespace by default,
            // so the saved file takes its layout from the writer settings rather than from the
            // original.
            using (XmlReader reader = XmlReader.Create(configFilePath))
            {
                doc.Load(reader);
                reader.Close();
            }

            return doc;
        }
    }
}
