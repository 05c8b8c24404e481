/*
 * Runs the data-point configuration against the local machine and turns each result into package
 * files. DoCollect walks the config tree depth first, skipping elements not marked
 * DataPoint="TRUE" or whose MachineType role the context header lacks. It dispatches each
 * "command" child by CommandType to PowerShell, registry, WMI, log-file or analytics-proxy readers
 * that write CSV or raw text into a shared StreamWriter. One PowerShell instance and runspace,
 * created in the constructor, serve every script call under a lock on that instance. Header
 * lookups from the package context supply the FQDN, roles and manifest fields.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Microsoft.Win32;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Xml;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Linq;
using System.Globalization;

namespace Telemetry.ScoutCollector
{
    public class ScoutUtils
    {
        /// <summary>
        /// Directory of the executing assembly, so configuration files are found relative to the
        /// binary rather than the working directory.
        /// </summary>
        public string curpath { get; set; }
        private readonly PackageContext context;
        /// <summary>
        /// Fixed at construction; when false, WriteToJsonStream writes nothing and no JSON
        /// companion files are packaged.
        /// </summary>
        readonly bool supportExportJson;
        public PowerShell posh { get; set; }
        public Runspace psRunspace { get; set; }
        public bool isPSInstalled { get; protected set; }
        /// <summary>
        /// Holds the configuration loaded by LoadXmlDocument; callers read its DocumentElement to
        /// start the walk.
        /// </summary>
        public XmlDocument dataPoints = new XmlDocument();
        /// <summary>
        /// Stays "Local" until AddFQDN replaces it with the header's FQDN.
        /// </summary>
        public String machineFQDN = "Local";
        /// <summary>
        /// Replaced, not appended to, by each PowerShell command; DoCollect writes its current
        /// contents after every element's commands.
        /// </summary>
        private Collection<PSObject> psCollections = new Collection<PSObject>();

        public ScoutUtils(PackageContext _context, bool _supportExportJson = false)
        {
            curpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            context = _context;
            this.supportExportJson = _supportExportJson;

            // If creating or opening the runspace fails, isPSInstalled is false and posh may stay
            // null; the script runners then fail inside their own try blocks, journal the error
            // and return empty collections.
            try
            {
                psRunspace = RunspaceFactory.CreateRunspace();
                psRunspace.Open();
                posh = PowerShell.Create();
                posh.Runspace = psRunspace;
                isPSInstalled = true;
            }
            catch (Exception e)
            {
                this.isPSInstalled = false;
                context.Journal.AddMessage("ScoutUtil", "Error: Cannot Create Powershell Session." + e.ToString());
            }
        }

        public bool CheckPowerShellInstalled()
        {
            bool isInstalled = false;
            string localKey = @"SOFTWARE\Microsoft\PowerShell";

            try
            {
                // Reports only whether the PowerShell key exists under HKLM; no version is
                // checked.
                isInstalled = (Registry.LocalMachine.OpenSubKey(localKey) != null);
            }
            catch (NullReferenceException)
            {
                isInstalled = false;
                throw;
            }

            return isInstalled;
        }

        public void LoadXmlDocument(String file)
        {
            try
            {
                // Only null-reference and XML parse errors are journaled here before rethrowing;
                // other load errors, such as a missing file, propagate without a journal entry.
                dataPoints.Load(file);
            }
            catch (NullReferenceException e)
            {
                context.Journal.AddMessage("ScoutUtil", "Error: Cannot load config file " + file + e.ToString());
                throw;
            }
            catch (XmlException e)
            {
                context.Journal.AddMessage("ScoutUtil", "Error: Invalid config file " + file + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// This method execute powershell in local machines
        /// </summary>
        /// <param name="command"> command in Xml format</param>
        /// <param name="formatCsv">true or false to convert to csv</param>
        /// <returns>output of the command</returns>
        private Collection<PSObject> ExecutePowershell(XmlElement command, Boolean formatCsv, StreamWriter jsonWriter)
        {
            var result = new Collection<PSObject>();
            // The output is copied into a new collection. When JSON export is on, the same script
            // text runs a second time through ConvertTo-Json, so the command executes twice.
            var output = this.ExecutePSScript(command.InnerText, formatCsv);
            if (output != null)
            {
                foreach (var outputObject in output)
                {
                    result.Add(outputObject);
                }
            }

            if (this.supportExportJson)
            {
                this.WriteToJsonStream(jsonWriter, this.ExecutePSScriptToJson(command.InnerText));
            }

            return result;
        }

        public void DoCollect(String pathPrefix, XmlElement currentElement, IPackageWriter packageWriter)
        {
            // An element without DataPoint="TRUE" is skipped with its whole subtree, because the
            // recursion at the end is never reached.
            if (!currentElement.GetAttribute("DataPoint").Equals("TRUE"))
            {
                return;
            }

            // MachineType limits the element and all its children to machines whose header lists
            // that role; an element without it runs everywhere.
            if(currentElement.HasAttribute("MachineType") &&
                !CheckRole(currentElement.GetAttribute("MachineType")))
            {
                    return;
            }

            var commandNodes = currentElement.SelectNodes("command");

            if (commandNodes != null && commandNodes.Count > 0)
            {
                // Not in a using block because disposing the JSON writer closes it. The package
                // write therefore has to happen inside that writer's scope, before disposal.
                var outputStream = new MemoryStream();

                using (var output = new MemoryStream())
                {
                    // leaveOpen true keeps output usable for the seek and package write after the
                    // helpers have written into it.
                    using (var writer = new StreamWriter(output, new System.Text.UTF8Encoding(), 1024, true))
                    {
                        using (StreamWriter jsonWriter = new StreamWriter(outputStream, System.Text.Encoding.UTF8))
                        {
                            // One CommandType governs every command under this element.
                            String cmdType = currentElement.GetAttribute("CommandType");

                            foreach (XmlElement node in commandNodes)
                            {
                                this.CollectXmlElement(currentElement, node, writer, jsonWriter, cmdType);
                            }

                            if (this.psCollections != null)
                            {
                                // Runs after all commands, so PowerShell results follow any rows
                                // other readers wrote into the same file.
                                this.WriteMergedCollection(writer, this.psCollections);
                            }

                            try
                            {
                                output.Seek(0, SeekOrigin.Begin);
                                // Example: prefix "Net/", Text "Adapters" and FileType "CSV" give
                                // "Net/Adapters.csv", and the JSON file, if any, becomes
                                // "Net/Adapters.csv.json".
                                var outputName = this.getOutputName(pathPrefix, currentElement);
                                packageWriter.WritePackage(outputName, output);

                                if (supportExportJson)
                                {
                                    // Empty JSON output produces no companion file.
                                    if (outputStream.Length > 0)
                                    {
                                        outputStream.Seek(0, SeekOrigin.Begin);
                                        packageWriter.WritePackage(outputName + ".json", outputStream);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Package write errors are journaled and do not stop recursion
                                // into the children.
                                context.Journal.AddMessage("ScoutUtil", "Error Writing " + currentElement.GetAttribute("Text") + "  " + e.Message);
                            }
                        }
                    }
                }

                outputStream.Close();
            }

            foreach (XmlElement childNode in this.GetChildNodesByTag(currentElement, "p"))
            {
                // Children are written under a folder named after this element's Text; with prefix
                // "" and Text "Network", each "p" child gets prefix "Network/".
                DoCollect(pathPrefix + currentElement.GetAttribute("Text") + "/", childNode, packageWriter);
            }
        }

        private void CollectXmlElement(XmlElement currentElement, XmlElement command, StreamWriter writer, StreamWriter jsonWriter, string cmdType)
        {
            try
            {
                // CSV escaping applies only when FileType is exactly "CSV"; the registry and
                // log-file readers ignore it.
                bool formatCsv = currentElement.HasAttribute("FileType") && currentElement.GetAttribute("FileType").Equals("CSV");

                // RequireProxy takes precedence over CommandType. The proxy's JSON reply is
                // flattened to CSV, and the command text is also run through ConvertTo-Json, whose
                // output is written only when JSON export is on.
                if (command.HasAttribute("RequireProxy") && command.GetAttribute("RequireProxy").Equals("TRUE"))
                {
                    this.GetProxyData(writer, command, currentElement);
                    this.WriteToJsonStream(jsonWriter, this.ExecutePSScriptToJson(command.InnerText));
                }
                else if (cmdType.Equals("Powershell"))
                {
                    //Data powershell needs to be merged hence it requires to be a collection instead of writing directly to file.
                    this.psCollections = ExecutePowershell(command, formatCsv, jsonWriter);
                }
                else if (cmdType.Equals("Registry"))
                {
                    // Subkeys are walked only when the element's Recurse attribute is exactly
                    // "True".
                    this.GetRegistryValue(command, writer, currentElement.GetAttribute("Recurse").Equals("True"));
                }
                else if (cmdType.Equals("WMI"))
                {
                    this.GetDataFromWMI(command, writer, formatCsv);
                }
                else if (cmdType.Equals("LogFile"))
                {
                    this.getLogFile(writer, command);
                }
            }
            catch (Exception e)
            {
                // Errors are caught per command, so later commands of the same element still run.
                context.Journal.AddMessage("ScoutUtil", "Error Collecting " + currentElement.GetAttribute("Text") + "  " + e.Message);
            }

        }

        private void GetDataFromWMI(XmlElement command, StreamWriter writer, bool formatCsv)
        {
            // The WMI result collection is disposed once its rows are written.
            using (var data = GetWmiValue(command))
            {
                if (data != null)
                {
                    WriteWmiCollection(writer, data, formatCsv);
                }
            }
        }

        public void WriteToJsonStream(StreamWriter writer, Collection<PSObject> result)
        {
            if (supportExportJson)
            {
                if (result != null)
                {
                    foreach (var resultObj in result)
                    {
                        // Results are concatenated with no separator, so several objects give
                        // back-to-back JSON texts in one stream.
                        writer.Write(resultObj.ToString());
                    }
                }

                // Flushes even when result is null, so earlier buffered text reaches the stream.
                writer.Flush();
            }
        }

        public Collection<PSObject> ExecutePSScriptToJson(string script)
        {
            try
            {
                // The lock serializes use of the single PowerShell instance, whose command list is
                // cleared and rebuilt on every call; parallel data points would otherwise mix
                // pipelines.
                lock (this.posh)
                {
                    this.posh.Commands.Clear();
                    this.posh.Commands.AddScript(script);
                    // Output is piped to ConvertTo-Json with Depth 3, so properties nested deeper
                    // than three levels are rendered as strings.
                    this.posh.AddCommand("ConvertTo-Json");
                    this.posh.AddParameter("Depth", 3);

                    return this.posh.Invoke();
                }
            }
            catch (Exception e)
            {
                context.Journal.AddMessage("ScoutUtil", "To JSON: Error executing " + script + "  " + e.ToString());
            }
            // Reached only after a journaled failure; callers get an empty collection, never null.
            return new Collection<PSObject>();
        }

        public Collection<PSObject> ExecutePSScript(string script, bool reqCsv = false)
        {
            try
            {
                lock (this.posh)
                {
                    this.posh.Commands.Clear();
                    this.posh.Commands.AddScript(script);
                    // With reqCsv the pipeline becomes script | ConvertTo-Csv -NoTypeInformation |
                    // Out-String, yielding one string of CSV lines with the header first;
                    // WriteCollection and WriteMergedCollection depend on that shape.
                    if (reqCsv)
                    {
                        this.posh.AddCommand("ConvertTo-Csv");
                        this.posh.AddParameter("NoTypeInformation");
                    }

                    // Out-String is always appended, so every result item is text rather than a
                    // live object.
                    this.posh.AddCommand("Out-String");

                    return this.posh.Invoke();
                }
            }
            catch (Exception e)
            {
                context.Journal.AddMessage("ScoutUtil", "Error: Error executing " + script + "  " + e.ToString());
            }
            return new Collection<PSObject>();
        }

        public void GetRegistryValue(XmlElement regKeyElement, StreamWriter writer, Boolean recurse)
        {
            string regKeyStr = regKeyElement.InnerText;
            this.GetRegistryValue(regKeyStr, writer, recurse);
        }

        public void GetRegistryValue(string regKeyStr, StreamWriter writer, Boolean recurse)
        {
            if (String.IsNullOrEmpty(regKeyStr))
                return;
            // Splits a path such as "HKLM:\SOFTWARE\Example" at the first ":\" into base "HKLM"
            // and subkey "SOFTWARE\Example"; a string without ":\" writes nothing, not even the
            // header row.
            int delimit = regKeyStr.IndexOf(@":\", 0, StringComparison.Ordinal);
            if (delimit == -1)
                return;
            String baseKeyName = regKeyStr.Substring(0, delimit);
            String subKeyName = regKeyStr.Substring(delimit + 2);
            // The header row is written before the hive is checked, so an unrecognised hive leaves
            // a file with only this line.
            writer.WriteLine(@"""RegistryPath"",""Path"",""Name"",""Kind"",""Value""");//headers in csv

            RegistryKey regKey = null;
            // Only HKLM and HKCU are recognised, case-insensitively, and keys are opened
            // read-only.
            if (baseKeyName.Equals("HKLM", StringComparison.InvariantCultureIgnoreCase))
            {
                regKey = Registry.LocalMachine.OpenSubKey(subKeyName, false);
            }
            else if (baseKeyName.Equals(@"HKCU", StringComparison.InvariantCultureIgnoreCase))
            {
                regKey = Registry.CurrentUser.OpenSubKey(subKeyName, false);
            }
            else
            {
                return;
            }
            WriteRegValue(regKey, writer, baseKeyName, recurse);
        }

        public void WriteRegValue(RegistryKey regKey, StreamWriter writer, String baseType, Boolean recurse)
        {
            // Values are written before subkeys, so each key's rows precede those of its
            // descendants.
            foreach (string keyName in regKey.GetValueNames())
            {
                try
                {
                    RegistryValueKind kind = regKey.GetValueKind(keyName);

                    string val = string.Empty;

                    // Binary values become uppercase hex, two digits per byte: bytes 0x0A, 0xFF
                    // give "0AFF".
                    if (kind == RegistryValueKind.Binary)
                    {
                        byte[] byteArr = (byte[])regKey.GetValue(keyName);
                        var valueBuilder = new StringBuilder();
                        foreach (byte entry in byteArr)
                        {
                            valueBuilder.AppendFormat("{0:X2}", entry);
                        }

                        val = valueBuilder.ToString();
                    }
                    else if (kind == RegistryValueKind.MultiString)
                    {
                        String[] multiValueStr = (String[])regKey.GetValue(keyName);
                        // Each string is CSV-escaped and followed by a comma, and the list is
                        // wrapped in quotes, so ["a","b"] gives a,b, between quotes.
                        var valueBuilder = new StringBuilder("\"");
                        foreach (String subValue in multiValueStr)
                        {
                            string value = ConvertToCsv(subValue);
                            valueBuilder.Append(value + ",");
                        }
                        valueBuilder.Append("\"");

                        val = valueBuilder.ToString();
                    }
                    else
                    {
                        val = regKey.GetValue(keyName).ToString();
                    }

                    // Each row holds the hive name as written in the config, the full key path,
                    // the value name, the value kind and the rendered value.
                    string entryStr = string.Format(@"""{0}"",""{1}"",""{2}"",""{3}"",""{4}""", baseType, regKey.Name, keyName, kind, val);

                    writer.WriteLine(entryStr);
                }
                catch (IOException ex)
                {
                    // Per-value failures of these three kinds are journaled and the loop moves on;
                    // other exception types escape the method.
                    this.context.Journal.AddMessage("Util", "Exception: while reading or writing registry " + keyName + " : " + ex.Message);
                }
                catch (NullReferenceException ex)
                {
                    this.context.Journal.AddMessage("Util", "Exception: no key named " + keyName + "or null value : " + ex.Message);
                }
                catch (UnauthorizedAccessException ex)
                {
                    this.context.Journal.AddMessage("Util", "Exception: Unauthorized access to key " + keyName + " : " + ex.Message);
                }
            }

            // Descends only after every value of this key is written, giving a depth-first
            // listing.
            this.TranversingSubkey(recurse, regKey, writer, baseType);
            writer.Flush();
        }

        private void TranversingSubkey(bool recurse, RegistryKey regKey, StreamWriter writer, string baseType)
        {
            if (recurse)
            {
                foreach (string subKeyName in regKey.GetSubKeyNames())
                {
                    try
                    {
                        // Subkeys are opened read-only and disposed after their subtree is
                        // written; a failure on one is journaled and its siblings are still
                        // visited.
                        using (RegistryKey subKey = regKey.OpenSubKey(subKeyName))
                        {
                            this.WriteRegValue(subKey, writer, baseType, true);
                        }
                    }
                    catch (Exception)
                    {
                        this.context.Journal.AddMessage("ScoutUtil", "Exception: Error while traversing subkey " + subKeyName);
                    }
                }
            }
        }

        public ManagementObjectCollection GetWmiValue(XmlElement command)
        {
            // The command needs "namespace" and "query" child elements; a missing one throws,
            // which CollectXmlElement journals.
            String scopeStr = command.SelectSingleNode("namespace").InnerText;
            String queryStr = command.SelectSingleNode("query").InnerText;
            ManagementObjectCollection resultObj;
            using (ManagementObjectSearcher wmiMgmt = new ManagementObjectSearcher(new ManagementScope(scopeStr), new WqlObjectQuery(queryStr), null))
            {
                resultObj = wmiMgmt.Get();
            }

            return resultObj;
        }
        /// <summary>
        /// Write powershell csv output as one header line and one value line
        /// </summary>
        /// <param name="writer">Stream to write file into</param>
        /// <param name="data">powershell output</param>
        public void WriteCollection(StreamWriter writer, Collection<PSObject> data)
        {
            StringBuilder headers = new StringBuilder();
            StringBuilder values = new StringBuilder();

            // Each object's text is split on newlines and only its first two lines are used,
            // header and first data row. Results "A\nx\n" and "B\ny\n" give "A,B" then "x,y". data
            // must hold at least one object, since removing the trailing comma from an empty
            // builder throws.
            foreach (PSObject obj in data)
            {
                //take out the headers and values before writing to reports
                String[] objCollection = obj.ToString().Split('\n');
                headers.Append(objCollection[0] + ",");
                values.Append(objCollection[1] + ",");
            }

            // Remove last comma before writing a new line
            headers.Remove(headers.Length - 1, 1);
            values.Remove(values.Length - 1, 1);
            writer.WriteLine(headers.ToString());
            writer.WriteLine(values.ToString());
            writer.Flush();
        }

        public void WriteMergedCollection(StreamWriter writer, Collection<PSObject> data)
        {
            StringBuilder headers = new StringBuilder();
            List<String> values = new List<string>();

            foreach (PSObject obj in data)
            {
                //take out the headers and values before writing to reports

                String[] objCollection = obj.ToString().Split('\n');

                // The final split piece is skipped; for Out-String text ending in a newline that
                // piece is the empty remainder after the last line.
                for (int i = 0; i < objCollection.Count() - 1; i++)
                {
                    if (i == 0) //first row should be headers
                    {
                        // A header is added only if the accumulated headers do not already contain
                        // it, so results sharing one header give a single header line followed by
                        // all their rows.
                        if (!headers.ToString().Contains(objCollection[0]))
                        {
                            headers.Append(objCollection[0].ToString());
                        }
                    }
                    else
                    {
                        values.Add(objCollection[i].ToString());
                    }
                }
            }

            writer.WriteLine(headers.ToString());

            foreach (string value in values)
            {
                writer.WriteLine(value.ToString());
            }

            writer.Flush();
        }

        public void WriteWmiCollection(StreamWriter writer, ManagementObjectCollection data, Boolean formatCsv)
        {
            // The header row comes from the first non-null object's property names, each followed
            // by a comma; the loop breaks after that object.
            foreach (ManagementBaseObject outObj in data)
            {
                if (outObj != null)
                {
                    foreach (PropertyData prop in outObj.Properties)
                    {
                        var value = prop.Name;
                        if (formatCsv)
                        {
                            value = ConvertToCsv(value);
                        }
                        writer.Write(value + ",");
                    }

                    writer.WriteLine();

                    // Output only the first object's header
                    break;
                }
            }

            // Each object then adds one row in its own property order, so rows line up with the
            // header when all objects share its properties.
            foreach (ManagementBaseObject outObj in data)
            {
                foreach (PropertyData prop in outObj.Properties)
                {
                    if (prop.IsArray)
                    {
                        this.HandleArrayValue(prop.Value, formatCsv, writer);
                    }
                    else
                    {
                        this.HandleValue(prop, formatCsv, writer);
                    }
                }

                writer.WriteLine();
            }

            writer.Flush();
        }

        private void HandleValue(PropertyData property, bool formatCsv, StreamWriter writer)
        {
            // Null values become empty fields, keeping the column count.
            var value = property.Value == null ? string.Empty : property.Value.ToString();

            if (formatCsv)
            {
                value = ConvertToCsv(value);
            }
            writer.Write(value + ",");
        }

        public void HandleArrayValue(Object arrayValue, bool formatCsv, StreamWriter writer)
        {
            if (arrayValue != null)
            {
                // Array elements share one quoted field, each followed by a comma, so {1,2} gives
                // "1,2,"; a null array writes an empty field.
                var valueBuilder = new StringBuilder("\"");
                foreach (var val in (arrayValue as System.Array))
                {
                    string value = val.ToString();
                    if (formatCsv)
                    {
                        value = ConvertToCsv(value);
                    }
                    valueBuilder.Append(value + ",");
                }
                valueBuilder.Append("\",");

                writer.Write(valueBuilder.ToString());
            }
            else
            {
                writer.Write(",");
            }
        }

        public void WriteJSON(StreamWriter writer, String jresult)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();
                // Expects a JSON array of objects; an empty array makes dict[0] throw, which is
                // journaled along with any parse error.
                var dict = jss.Deserialize<Dictionary<string, object>[]>(jresult);

                // The first object's keys define the columns; a key that a later row lacks is
                // skipped with no empty field written.
                string[] header = dict[0].Keys.ToArray<string>();

                foreach (string outStr in header)
                {
                    writer.Write(outStr + ",");
                }

                writer.WriteLine();

                foreach (var row in dict)
                {
                    foreach (string head in header.Where(head => row.ContainsKey(head)))
                    {
                        writer.Write(row[head] + ",");
                    }

                    writer.WriteLine();
                }

                writer.Flush();
            }
            catch (Exception e)
            {
                this.context.Journal.AddMessage("ScoutUtil", "Error while writing Json " + e.Message);
            }
        }

        public void CreateManifest(Stream stream)
        {
            try
            {
                String role = string.Empty;
                // A missing version header becomes an empty string, which omits the Version
                // attribute but still writes an empty ProductVersion element.
                String version = getFromHeader("XD.DDC.Version") ?? string.Empty;
                String UUID = string.Empty;
                // The DDC role takes precedence over VDA, and only a controller gets a UUID, read
                // from the ConfigGroupID header.
                if (CheckRole("DDC"))
                {
                    role = "Controller";
                    UUID = getFromHeader("XD.DDC.ConfigGroupID");
                }
                else if (CheckRole("VDA"))
                {
                    role = "VDA";
                }

                XmlDocument document = new XmlDocument();
                XmlElement manifest = document.CreateElement("ScoutCaptureInfo");
                document.AppendChild(manifest);

                XmlElement element = document.CreateElement("ScoutUser");
                element.InnerText = Environment.UserName;
                manifest.AppendChild(element);

                element = document.CreateElement("ScoutVersion");
                element.InnerText = element.InnerText = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                manifest.AppendChild(element);

                element = document.CreateElement("Computer");
                element.SetAttribute("Name", machineFQDN);
                element.SetAttribute("Local", "True");
                if (!string.IsNullOrEmpty(role))
                {
                    element.SetAttribute("Role", role);
                }
                if (!string.IsNullOrEmpty(version))
                {
                    element.SetAttribute("Version", version);
                }
                manifest.AppendChild(element);

                element = document.CreateElement("Product");
                element.InnerText = "RalveVan";
                manifest.AppendChild(element);

                element = document.CreateElement("ProductVersion");
                element.InnerText = version;
                manifest.AppendChild(element);

                if (!string.IsNullOrEmpty(UUID))
                {
                    element = document.CreateElement("UUID");
                    element.InnerText = UUID;
                    manifest.AppendChild(element);
                }

                element = document.CreateElement("UTCDate");
                // UTC time in ISO 8601 form with a Z suffix; the Date element below uses local
                // time with a 12-hour clock and AM/PM marker.
                element.InnerText = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                manifest.AppendChild(element);

                element = document.CreateElement("Date");
                element.InnerText = String.Format(CultureInfo.InvariantCulture, "{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now);
                manifest.AppendChild(element);

                element = document.CreateElement("CallHome");
                element.InnerText = this.getFromHeader("Reason");
                manifest.AppendChild(element);

                // leaveOpen true lets the caller rewind and read the stream after the manifest is
                // saved.
                using (StreamWriter writer = new StreamWriter(stream, new System.Text.UTF8Encoding(), 1024, true))
                {
                    document.Save(writer);
                }
            }
            catch (XmlException e)
            {
                // Both catches only journal, so the stream may hold nothing or a partial document.
                context.Journal.AddMessage("ScoutUtil", "Error: XMLError while creating manifest file. " + e.Message);
            }
            catch (Exception e)
            {
                context.Journal.AddMessage("ScoutUtil", "Error: occurred while creating manifest file." + e.Message);
            }
        }

        public string getFromHeader(string key)
        {
            object res;
            // A missing key gives null, a string is returned as is, and any other enumerable
            // yields its first non-null element's text, so [null, "a.b"] gives "a.b"; other values
            // give null.
            if (!this.context.Header.TryGetValue(key, out res))
            {
                return null;
            }

            // Strings are tested before the enumerable case because a string is itself enumerable
            // over its characters.
            var value = res as string;
            if (value != null)
            {
                return res.ToString();
            }

            var enumeration = res as System.Collections.IEnumerable;
            if (enumeration != null)
            {
                foreach (var o in enumeration)
                {
                    if (o != null)
                    {
                        return o.ToString();
                    }
                }
            }

            return null;
        }

        public static bool IsLocalMachineDDC()
        {
            // Role detection is delegated to the header-generation collectors; neither helper
            // reads the package context.
            var collector = new Telemetry.HeaderGeneration.RalveVanDdcCollector();
            return collector.GetIsRolePresent(); 
        }

        public static bool IsLocalMachineStoreFront()
        {
                var collector = new Telemetry.HeaderGeneration.RalveVanStoreFrontCollector();
                return collector.GetIsRolePresent();

        }

        public void EndPSSession()
        {
            // Only the runspace is closed; posh is not disposed.
            psRunspace.Close();
        }

        public void AddFQDN()
        {
            // A missing Environment.Fqdn header restores the default "Local".
            machineFQDN = getFromHeader("Environment.Fqdn") ?? "Local";
        }

        public string ConvertToCsv(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // A quote, comma or the platform newline triggers quoting, with inner quotes doubled:
            // a"b becomes "a""b" and a,b becomes "a,b"; other text, null and empty strings return
            // unchanged.
            if (value.Contains(@"""") || value.Contains(",") || value.Contains(Environment.NewLine))
            {
                value = value.Replace(@"""", @"""""");
                value = string.Format("\"{0}\"", value);
            }

            return value;
        }

        /// <summary>
        /// Test for whether the local machine has any of the RalveVan roles
        /// in a given list that are specified in config file.
        /// </summary>
        public bool CheckRole(String targetRole)
        {
            object roleObj;
            // A missing XD.Role header leaves roleObj null, giving false. A string must match
            // exactly, case included; an enumerable matches when any element equals the role.
            context.Header.TryGetValue("XD.Role", out roleObj);

            var stringRoleObj = roleObj as string;
            if (stringRoleObj != null)
            {
                return stringRoleObj.Equals(targetRole);
            }
            else
            {
                var arrRoleObj = roleObj as System.Collections.IEnumerable;
                if (arrRoleObj != null && arrRoleObj.Cast<string>().Any(roleType => roleType.Equals(targetRole)))
                {
                    return true;
                }
            }

            return false;
        }

        public void GetProxyData(StreamWriter writer, XmlElement command, XmlElement currentElement)
        {
            var result = String.Empty;
            try
            {
                // The proxy name comes from the command's ProxyName attribute. An
                // InvalidOperationException is journaled as a permission error, and any failure
                // leaves result empty, so nothing is written.
                result = AnalyticsQueryClient.Collect(command.GetAttribute("ProxyName"));
            }
            catch (InvalidOperationException e)
            {
                context.Journal.AddMessage("ScoutUtil", "Error: User is not permitted to get data point from Analytics: " + currentElement.GetAttribute("Text") + "  " + e.Message);
            }
            catch (Exception e)
            {
                context.Journal.AddMessage("ScoutUtil", "Error Collecting from Analytics - " + currentElement.GetAttribute("Text") + "  " + e.Message);
            }

            if (!String.IsNullOrEmpty(result))
            {
                this.WriteJSON(writer, result);
            }
        }

        public void getLogFile(StreamWriter writer, XmlElement command)
        {
            foreach (XmlElement fileNode in command.SelectNodes("file"))
            {
                string logFile = fileNode.InnerText;
                // Each path is combined with the expanded %ProgramFiles% directory, and
                // Path.Combine keeps a rooted path unchanged. Absent files are skipped silently,
                // and contents are copied verbatim with no separator between files.
                string expectedPath = Path.Combine(Environment.ExpandEnvironmentVariables("%ProgramFiles%"), logFile);
                if (File.Exists(expectedPath))
                {
                    using (StreamReader fileReader = new StreamReader(expectedPath))
                    {
                        writer.Write(fileReader.ReadToEnd());
                    }
                }
            }

            writer.Flush();
        }

        public string getOutputName(string prefix, XmlElement element)
        {
            string outputName = string.Empty;

            // FileName overrides Text as the base name, and FileType is lower-cased into the
            // extension.
            if (element.HasAttribute("FileName"))
            {
                outputName = prefix + element.GetAttribute("FileName");
            }
            else
            {
                outputName = prefix + element.GetAttribute("Text");
            }

            if (element.HasAttribute("FileType"))
            {
                outputName = outputName + "." + element.GetAttribute("FileType").ToLower();
            }

            return outputName;
        }

        public List<XmlElement> GetChildNodesByTag(XmlElement current, string tag)
        {
            List<XmlElement> nodes = new List<XmlElement>();
            if (current != null)
            {
                // Returns only direct children with exactly this tag name; a null element yields
                // an empty list.
                nodes.AddRange(from XmlElement child in current where child.Name.Equals(tag) select child);
            }

            return nodes;
        }

        public void loadObrotroSnapin()
        {
            try
            {
                // The old runspace is closed and disposed before a fresh one is attached, so any
                // state built up in it is lost.
                psRunspace.Close();
                psRunspace.Dispose();
                psRunspace = RunspaceFactory.CreateRunspace();
                psRunspace.Open();
                posh.Runspace = psRunspace;
                // Snapins are added one at a time with ErrorAction Stop, so the first failure
                // throws and is journaled, and the rest of the list is not loaded.
                lock (this.posh)
                {
                    foreach (string snapin in ConstantStrings.psSnapinList)
                    {
                        this.posh.Commands.Clear();
                        this.posh.AddCommand("Add-PSSnapin").AddParameter("Name", snapin).AddParameter("ErrorAction", "Stop");
                        this.posh.Invoke();
                    }
                    // Clears the Add-PSSnapin command so the next script starts from an empty
                    // pipeline.
                    this.posh.Commands.Clear();
                }
            }
            catch (Exception e)
            {
                context.Journal.AddMessage("ScoutUtil", "Error while adding snapins to powershell.  " + e.Message);
            }
        }
    }
}
