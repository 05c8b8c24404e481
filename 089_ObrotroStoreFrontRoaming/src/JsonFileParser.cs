/*
 * Reads a JSON file at the given path and deserializes it into an instance of T using
 * DataContractJsonSerializer. A null path throws before the try block, so that failure is not
 * traced. A missing file or a deserialization failure is written to the trace and then passed on
 * to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Obrotro.StoreFront.Roaming
{
    public class JsonFileParser
    {
        public T ParseConfigurationJson<T>(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            try
            {
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException("ConfigurationFileNotFound", filePath);
                }

                using (var fileStream = new FileStream(filePath, FileMode.Open))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));

                    var config = (T)serializer.ReadObject(fileStream);
                    return config;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(
                    string.Format(
                        "JsonFileParser::ParseConfigurationJson: An error occurred parsing the json file {0}." , ex));
                // The bare throw keeps the original exception type and stack trace. Callers
                // therefore still see a FileNotFoundException or a serializer error, not a wrapped
                // exception.
                throw;
            }
        }
    }
}
