using System;
using Telemetry.Journal;
using Telemetry.HeaderGeneration;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Globalization;

namespace Telemetry
{
    public class PackageContext : Dictionary<string, string>
    {

        public PackageContext()
        {
            Journal = new CollectionJournal();
            Header = new Header();
        }

        public CollectionJournal Journal { get; set; }
        public Header Header { get; set; }
        public String[] InputPaths { get; set; }
        public String[] OutputPaths { get; set; }

        [DefaultValue(CollectTypeEnum.CallHome)]
        public CollectTypeEnum CollectType { get; set; }

        /// <summary>
        /// If the context requests parallel collection or not 
        /// </summary>
        public bool isParallel
        {
            // Only the presence of the key counts, so a value of "false" still turns parallel
            // collection on.
            get { return this.ContainsKey("ParallelCollection"); }
        }

        /// <summary>
        /// Assigns item value to a potential context here 
        /// key naming query: item.key need to be key name of the context
        /// </summary>
        /// <param name="savedURLParamsDict">dictionary converted from a savedURLParams json file </param>
        /// <returns></returns>
        public static PackageContext createContextFromSavedFile(Dictionary<string, string> savedURLParamsDict)
        {
            PackageContext context = new PackageContext();
            Dictionary<string, string> uploadHeaderDict = new Dictionary<string, string>();

            // pay attention to the slight difference on variable names here
            foreach (KeyValuePair<string, string> item in savedURLParamsDict)
            {
                string curKey = null;
                switch (item.Key)
                {
                    case "name":
                        curKey = "Name";
                        context.Add(curKey, item.Value);
                        break;

                    case "reason":
                        curKey = "Reason";
                        context.Add(curKey, item.Value);
                        break;

                    case "desc":
                        curKey = "Description";
                        context.Add(curKey, item.Value);
                        break;

                    case "sr":
                        curKey = "SRNumber";
                        context.Add(curKey, item.Value);
                        break;

                    case "parallelCollection":
                        curKey = "ParallelCollection";
                        context.Add(curKey, item.Value);
                        break;

                    // The size is dropped here and rebuilt by GetParamDictFromContext from its
                    // argument.
                    case "size":
                        break;

                    default:
                        curKey = item.Key;
                        // Unknown keys are gathered up and stored as a single JSON object under
                        // UploadHeader.
                        uploadHeaderDict.Add(curKey, item.Value);
                        break;
                }
            }

            // add custom user defined uploadheaders into the context
            if (uploadHeaderDict.Count > 0)
            {
                var uploadHeader = JsonConvert.SerializeObject(uploadHeaderDict);
                context.Add("UploadHeader", uploadHeader);
            }

            return context;
        }

        /// <summary>
        /// Generate paramDictionary (name, desc, reason, sr, parallelCollection) from caller's context 
        /// </summary>
        /// <returns>The param dictionary.</returns>
        public Dictionary<string, string> GetParamDictFromContext(long size)
        {
            // following is dictionary of {context key: parameter key} pairs
            Dictionary<string, string> usefulParams = new Dictionary<string, string>() { { "Description", "desc" } , 
                                                                                        { "SRNumber", "sr" } , 
                                                                                        { "Name", "name" } ,
                                                                                        { "Reason", "reason" } ,
                                                                                        { "ParallelCollection", "parallelCollection" } };

            // copy dictionary parameters from context that we need
            var paramDict = this.Where(item => usefulParams.Keys.Contains(item.Key)).ToDictionary(item => usefulParams[item.Key], item => item.Value);

            if (size > 0)
            {
                // The size is added only when it is positive. Invariant culture keeps the digits
                // free of any locale formatting.
                paramDict["size"] = size.ToString(CultureInfo.InvariantCulture);
            }

            // if no filename is provided and it is not a CEIP context add a default one for callHome
            string name;
            if (!paramDict.TryGetValue("name", out name) && CollectType != CollectTypeEnum.Ceip)
            {
                DateTime t = DateTime.Now;
                // For example, 5 March 2024 gives "Obrotro-Call-Home-2024-3-5.zip". The month and
                // day are not zero-padded, and local time is used.
                name = string.Format("Obrotro-Call-Home-{0}-{1}-{2}.zip", t.Year, t.Month, t.Day);
                paramDict["name"] = name;
            }

            // handle the header string
            if (TryGetValue("UploadHeader", out name))
            {
                var serializer = new JavaScriptSerializer();
                var headerPairs = serializer.Deserialize<Dictionary<string, Object>>(name);
                foreach (KeyValuePair<string, object> headerPair in headerPairs)
                {
                    paramDict[headerPair.Key] = headerPair.Value.ToString();
                }
            }

            return paramDict;
        }

        /// <summary>
        /// These bound the CEIP time window for this package, and they are not stored in the
        /// dictionary.
        /// </summary>
        public DateTime VdaCeipFrom;
        public DateTime VdaCeipUpto;
    }
}
