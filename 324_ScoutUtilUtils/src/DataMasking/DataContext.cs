/*
 * Masks sensitive names in an extracted bundle by coordinating a set of replacers and extractors.
 * Init unzips the bundle, registers replacers and extractors, reloads targets saved by an earlier
 * run, and then lets every extractor scan the extracted directory. The extractors feed targets
 * back through the Add methods, and the combined mapping is written as JSON and CSV and copied
 * into the bundle. Afterwards Replace runs text through each replacer in registration order and
 * then corrects server names whose domain part was already masked. Failures come back as message
 * strings, with an empty string meaning success.
 */
using Newtonsoft.Json;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.DataMasking.Business;
using ScoutUtil.Utils.DataMasking.Extractors;
using ScoutUtil.Utils.DataMasking.Replacers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ScoutUtil.Utils.DataMasking
{
    public class DataContext
    {
        /// <summary>
        /// Optional callback and may be null; IncreaseProgress guards the call.
        /// </summary>
        private readonly Action progress;
        public Arguments Arguments { get; }
        public ScoutBundle Bundle { get; set; }
        /// <summary>
        /// Returns the same list instance as replacers, so callers see its contents and its order.
        /// </summary>
        public List<ReplacerBase> Relpacers { get { return replacers; } }
        public List<ExtractorBase> Extractors { get { return extractors; } }
        public bool MergeToSuperFile { get { return Arguments.MergeToSuperFile; } }
        public string Product { get; set; }
        /// <summary>
        /// The order of this list is the order in which Replace applies the replacers;
        /// InitReplacers fixes it.
        /// </summary>
        private readonly List<ReplacerBase> replacers = new List<ReplacerBase>();
        private readonly List<ExtractorBase> extractors = new List<ExtractorBase>();
        /// <summary>
        /// Keyed by each replacer's ReplacerType. Because addReplacer uses Dictionary.Add, two
        /// replacers with the same type throw, and InitReplacers returns that as an error.
        /// </summary>
        private readonly Dictionary<ReplacerTypes, ReplacerBase> replacerDict = new Dictionary<ReplacerTypes, ReplacerBase>();
        /// <summary>
        /// Set only at the end of Init, and true only when every step returned an empty string;
        /// once true, Init returns immediately.
        /// </summary>
        public bool Inited { get; private set; }
        /// <summary>
        /// Computed by InitIsServerContainsDomain; ReplaceServerDomain does nothing while it is
        /// false.
        /// </summary>
        public bool IsServerContainsDomain { get; internal set; }


        public DataContext(Arguments arguments, Action progress = null)
        {
            this.Arguments = arguments;
            this.progress = progress;
        }


        /// <summary>
        /// Exceptions from the callback are logged and swallowed, so a failing progress display
        /// cannot abort the masking run.
        /// </summary>
        public void IncreaseProgress()
        {
            try
            {
                progress?.Invoke();
            }
            catch (Exception ex)
            {
                Logging.Error("Update Progressbar with exception " + ex.Message);
            }
        }


        /// <summary>
        /// Each step returns an error string, and the first non-empty one ends Init and is returned
        /// with Inited left false. The order matters: replacers must exist before saved rules are
        /// routed through replacerDict, and extractors need both the bundle directory and the
        /// replacers.
        /// </summary>
        public string Init()
        {
            if (Inited)
                return string.Empty;

            Logging.Info("Extracting Zip");
            // A new bundle object replaces the previous one on every Init that gets past the
            // Inited check.
            Bundle = new ScoutBundle(Arguments.ZipFilePath);
            var error = Bundle.Extract();
            Logging.Info("Extracting Zip - Done");
            if (error != string.Empty)
                return error;

            error = InitReplacers();
            if (error != string.Empty)
                return error;

            error = InitExtractors();

            Logging.Info("Reading last run mapping rules");
            if (error != string.Empty)
                return error;
            // Targets from the previous run are registered before the scan adds the ones found in
            // this bundle.
            error = readLastRunMappingRules();
            Logging.Info("Reading last run mapping rules - Done");

            Logging.Info("Scan files");
            if (error != string.Empty)
                return error;
            error = extractBundleMappingRules();
            Logging.Info("Scan files - Done");

            Logging.Info("Write mapping rules");
            if (error != string.Empty)
                return error;
            // Persists both the reloaded targets and the newly extracted ones.
            error = WriteMappingRules();
            Logging.Info("Write mapping rules - Done");

            // Runs even when WriteMappingRules failed; in that case Inited still ends up false.
            InitIsServerContainsDomain();
            Inited = error == string.Empty;
            return error;
        }


        /// <summary>
        /// Null passes through unchanged. Each replacer works on the output of the one before it,
        /// so DomainReplacer has already run by the time ServerReplacer sees the text.
        /// </summary>
        public string Replace(string text)
        {
            if (text == null)
                return text;

            foreach (var replacer in replacers)
                text = replacer.Replace(text);

            // handle the specific case "domain.test.local\test-server"
            text = ReplaceServerDomain(text);

            return text;
        }


        public void InitIsServerContainsDomain()
        {
            // Matches by exact runtime type, so subclasses of these replacers are not picked up.
            var serverReplacer = replacers.First(r => r.GetType() == typeof(ServerReplacer));
            var domainReplacer = replacers.First(r => r.GetType() == typeof(DomainReplacer));

            if (serverReplacer != null && domainReplacer != null)
            {
                var s = (ServerReplacer)serverReplacer;
                var d = (DomainReplacer)domainReplacer;

                // A server key counts as containing a domain when running the domain replacer over
                // it changes it. The first such key sets the flag and ends the search.
                foreach (var server in s.ReplacementDict)
                {
                    string before = server.Key;
                    string after = d.Replace(before);
                    if (before != after)
                    {
                        IsServerContainsDomain = true;
                        return;
                    }
                }
            }

            IsServerContainsDomain = false;
            return;
        }

        /// <summary>
        /// Because the domain replacer runs before the server replacer, a server name that embeds a
        /// domain may already have its domain part masked when the server replacer runs. For each
        /// server key this rebuilds that partly masked form. If the lowercased text contains it,
        /// the form is replaced, ignoring case, with that server's replacement. Only the first
        /// matching server is handled per call.
        /// </summary>
        public string ReplaceServerDomain(string text)
        {
            if (IsServerContainsDomain)
            {
                var serverReplacer = replacers.First(r => r.GetType() == typeof(ServerReplacer));
                var domainReplacer = replacers.First(r => r.GetType() == typeof(DomainReplacer));

                if (serverReplacer != null && domainReplacer != null)
                {
                    var s = (ServerReplacer)serverReplacer;
                    var d = (DomainReplacer)domainReplacer;

                    foreach (var server in s.ReplacementDict)
                    {
                        string before = server.Key;
                        string after = d.Replace(before);
                        if (before != after && text.ToLower().Contains(after))
                        {
                            text = s.ReplaceIgnorecase(text, after, server.Value, StringComparison.OrdinalIgnoreCase);
                            return text;
                        }
                    }
                }
            }

            return text;
        }


        /// <summary>
        /// Trims the query and returns true as soon as any replacer reports containing it.
        /// </summary>
        public bool Contains(string text)
        {
            foreach (var replacer in replacers)
            {
                if (replacer.Contains(text.Trim()))
                    return true;
            }

            return false;
        }


        /// <summary>
        /// The registration order here becomes the order in which Replace applies the replacers. If
        /// a constructor throws or a type repeats, registration stops, and any replacers already
        /// added stay in both collections.
        /// </summary>
        public string InitReplacers()
        {
            Logging.Info("Initing replacers");
            try
            {
                addReplacer(new WorkGroupReplacer(this));
                addReplacer(new UserNameReplacer(this));
                addReplacer(new DomainReplacer(this));
                addReplacer(new IPAddressReplacer(this));
                addReplacer(new ServerReplacer(this));
                addReplacer(new SidReplacer(this));
                addReplacer(new HidReplacer(this));
                addReplacer(new HypervisorReplacer(this));
                addReplacer(new CatalogReplacer(this));
                addReplacer(new DeliveryGroupReplacer(this));
                addReplacer(new ApplicationReplacer(this));
            }
            catch (Exception ex)
            {
                Logging.Error("Initing replacers failed with exception: " + ex.Message);
                return ex.Message;
            }

            return string.Empty;
        }


        private void addReplacer(ReplacerBase replacer)
        {
            // The dictionary is updated first, so a duplicate type throws before the list changes,
            // keeping both collections in step.
            replacerDict.Add(replacer.ReplacerType, replacer);
            replacers.Add(replacer);
        }


        /// <summary>
        /// Extractors later run over the bundle in this order.
        /// </summary>
        public string InitExtractors()
        {
            Logging.Info("Initing extractors");
            try
            {
                extractors.Add(new XmlExtractor());
                extractors.Add(new CsvExtractor());
                extractors.Add(new PlainTextExtractor());
                extractors.Add(new SidHidExtractor());
            }
            catch (Exception ex)
            {
                Logging.Error("Initing extractors failed with exception: " + ex.Message);
                return ex.Message;
            }

            return string.Empty;
        }


        /// <summary>
        /// Expects a JSON array of objects with ReplacerType, Target and Flow fields, the shape
        /// WriteMappingRules produces from ReplacerMappingItem. A missing file is not an error.
        /// Each rule goes to the replacer of the matching type, and rules whose type has no
        /// registered replacer are skipped.
        /// </summary>
        private string readLastRunMappingRules()
        {
            Logging.Info("Start read mapping table rules");
            try
            {
                if (File.Exists(Global.MappingTablePath))
                {
                    dynamic rules = JsonConvert.DeserializeObject(File.ReadAllText(Global.MappingTablePath));
                    foreach (var rule in rules)
                    {
                        foreach (var type in replacerDict.Keys)
                        {
                            if (rule.ReplacerType.ToObject<ReplacerTypes>() == type)
                                replacerDict[type].AddTarget(rule.Target.ToObject<string>(), rule.Flow.ToObject<int>());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Error("Read mapping table rules with exception: " + ex.Message);
                return ex.Message;
            }

            return string.Empty;
        }


        /// <summary>
        /// Each extractor scans the bundle's temp directory and reports targets back through this
        /// context's Add methods. The first exception skips the remaining extractors, and its
        /// message is returned without being logged.
        /// </summary>
        private string extractBundleMappingRules()
        {
            try
            {
                foreach (var i in extractors)
                    i.Extract(Bundle.TempDirectory, this);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return string.Empty;
        }


        /// <summary>
        /// Rows are numbered from 1 in list order, and ReplacerType is written as its integer
        /// value.
        /// </summary>
        private string createCsvMappingFile(List<ReplacerMappingItem> mappingList)
        {
            Logging.Info("Start create CSV mapping file");
            try
            {
                var csvFormatter = new CsvFormatter(Global.MappingTableCsvPath);
                csvFormatter.WriteHead("#", "Target", "Replacement", "ReplacerType", "Flow");

                int number = 1;
                foreach (var m in mappingList)
                {
                    csvFormatter.OnNext(number, m.Target, m.Replacement, Convert.ToInt32(m.ReplacerType), m.Flow);
                    number += 1;
                }
                csvFormatter.OnCompleted();
            }
            catch (Exception ex)
            {
                Logging.Error("Create CSV mapping file with exception: " + ex.Message);
                return ex.Message;
            }

            return string.Empty;
        }


        /// <summary>
        /// Builds one item per target across all replacers and looks up each replacement under the
        /// same key in ReplacementDict. The JSON goes to the global path, followed by the CSV. With
        /// a bundle present, both files are copied into it, overwriting existing copies. Without a
        /// bundle, only the global files are written.
        /// </summary>
        public string WriteMappingRules()
        {
            try
            {
                var mappingList = new List<ReplacerMappingItem>();
                foreach (var i in Relpacers)
                {
                    foreach (var kv in i.TargetDict)
                        mappingList.Add(new ReplacerMappingItem() { ReplacerType = i.ReplacerType, Target = kv.Key, Flow = kv.Value, Replacement = i.ReplacementDict[kv.Key] });
                }

                var jsonContent = JsonConvert.SerializeObject(mappingList.ToArray());
                File.WriteAllText(Global.MappingTablePath, jsonContent);

                var error = createCsvMappingFile(mappingList);

                if (Bundle != null)
                {
                    if (File.Exists(Bundle.MappingTablePath))
                        File.Delete(Bundle.MappingTablePath);
                    File.Copy(Global.MappingTablePath, Bundle.MappingTablePath);

                    // A CSV failure is reported only after the JSON has been copied, and the CSV
                    // copy is then skipped.
                    if (error != string.Empty)
                        return error;

                    if (File.Exists(Bundle.MappingTableCsvPath))
                        File.Delete(Bundle.MappingTableCsvPath);
                    File.Copy(Global.MappingTableCsvPath, Bundle.MappingTableCsvPath);
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return string.Empty;
        }


        /// <summary>
        /// Goes through addTarget, which ignores types that have no replacer. The internal Add
        /// methods below index replacerDict directly and throw KeyNotFoundException before
        /// InitReplacers has run.
        /// </summary>
        public void AddUser(string userName, bool checkFormat)
        {
            addTarget(ReplacerTypes.UserNameReplacer, userName, checkFormat);
        }


        /// <summary>
        /// Defaults checkFormat to true.
        /// </summary>
        public void AddServer(string serverName)
        {
            AddServer(serverName, true);
        }

        public void AddServer(string serverName, bool checkFormat)
        {
            addTarget(ReplacerTypes.ServerReplacer, serverName, checkFormat);
        }


        public void AddDomain(string domainName, bool checkFormat)
        {
            addTarget(ReplacerTypes.DomainReplacer, domainName, checkFormat);
        }


        internal void AddWorkGroup(string workGroupName, bool checkFormat)
        {
            replacerDict[ReplacerTypes.WorkGroupReplacer].AddTarget(workGroupName, checkFormat);
        }


        internal void AddIPAddress(string ipAddress, bool checkFormat)
        {
            replacerDict[ReplacerTypes.IPAddressReplacer].AddTarget(ipAddress, checkFormat);
        }


        internal void AddCatalog(string catalog, bool checkFormat)
        {
            replacerDict[ReplacerTypes.CatalogReplacer].AddTarget(catalog, checkFormat);
        }


        internal void AddDeliveryGroup(string deliveryGroup, bool checkFormat)
        {
            replacerDict[ReplacerTypes.DeliveryGroupReplacer].AddTarget(deliveryGroup, checkFormat);
        }


        internal void AddApplication(string application, bool checkFormat)
        {
            replacerDict[ReplacerTypes.ApplicationReplacer].AddTarget(application, checkFormat);
        }


        internal void AddHypervisor(string hypervisor, bool checkFormat)
        {
            replacerDict[ReplacerTypes.HypervisorReplacer].AddTarget(hypervisor, checkFormat);
        }


        internal void AddSID(string sid, bool checkFormat)
        {
            replacerDict[ReplacerTypes.SidReplacer].AddTarget(sid, checkFormat);
        }


        internal void AddHID(string hid, bool checkFormat)
        {
            replacerDict[ReplacerTypes.HidReplacer].AddTarget(hid, checkFormat);
        }


        /// <summary>
        /// Splits on '@' first, otherwise on a backslash. The first part becomes the domain and the
        /// second the user; for example, "corp\alice" adds domain "corp" and user "alice". Any
        /// further parts are ignored, and text with neither separator adds nothing.
        /// </summary>
        internal void AddUserDomain(string text, bool checkFormat)
        {
            var users = new string[] { };
            if (text.Contains('@'))
                users = text.Split('@');
            else if (text.Contains('\\'))
                users = text.Split('\\');

            if (users.Length > 0)
            {
                AddDomain(users[0].ToString(), checkFormat);
                AddUser(users[1], checkFormat);
            }
        }


        /// <summary>
        /// The backslash form "corp\srv01" adds domain "corp" and server "srv01". The dotted form
        /// "srv01.corp.local" adds server "srv01" and rejoins the rest as domain "corp.local". Text
        /// with neither separator adds nothing.
        /// </summary>
        internal void AddServerDomain(string text, bool checkFormat)
        {
            string[] servers;
            if (text.Contains('\\'))
            {
                servers = text.Split('\\');
                AddDomain(servers[0].ToString(), checkFormat);
                AddServer(servers[1].ToString(), checkFormat);
            }
            else
            {
                if (text.Contains('.'))
                {
                    servers = text.Split('.');
                    AddServer(servers[0], checkFormat);

                    var skipped = servers.Skip(1).ToArray();
                    AddDomain(string.Join(".", skipped), checkFormat);
                }
            }
        }


        /// <summary>
        /// Silently ignores a replacer type that has no registered replacer.
        /// </summary>
        private void addTarget(ReplacerTypes replacerType, string target, bool checkFormat)
        {
            if (replacerDict.ContainsKey(replacerType))
                replacerDict[replacerType].AddTarget(target, checkFormat);
        }
    }
}
