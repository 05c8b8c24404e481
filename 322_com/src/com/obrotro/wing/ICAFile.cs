using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing.types;
using com.obrotro.wing.util;

using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using Utilities;
using System;

namespace com.obrotro.wing
{
    /// <summary>
    /// Represents the contents of an ICA file as named sections of name=value settings.
    /// </summary>
    public sealed class ICAFile
    {
        // Map from section name ("[section]") to list of values in that
        // section ("name=value").
        // Section name may be "Encoding", "WFClient", AppName, "Application",
        // or any other name the user specifies.
        //
        // Value names appear as they do in the .ica file (with case).
        private readonly System.Collections.Generic.Dictionary<string,System.Collections.Generic.Dictionary<string, string>> sections = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>();


        #region Constants

        private const int ICA_LONG_COMMAND_LINE_CHUNK_SIZE = 224;                               // How many bytes the command line can contain for each name-value pair.

        /// <summary>
        /// Caps the chunk count: one LongCommandLine value plus up to 1000 numbered values, whose
        /// three-digit suffixes run 000 to 999.
        /// </summary>
        private const int LONG_COMMAND_LINE_MAX_INSTANCES = 1001;

        private const string TAG_NFUSE_APPNAME = "[NFuse_AppName]";

        private const string TAG_NFUSE_PREFIX = "[NFuse_";

        /// <summary>
        /// The same encoder both splits and rejoins command-line parts, so decoding each chunk back
        /// to a string relies on this UTF-8 form.
        /// </summary>
        private static readonly Encoding utf8Encoding = new UTF8Encoding(false);                       // This is the encoding used to encode the file when a LongCommandLine is used; false - no unicode preamble.

        #endregion


        #region Initialization

        /// <summary>
        /// Create an empty ICAFile.
        /// </summary>
        public ICAFile()
        {
        }

        /// <summary>
        /// Create an ICAFile from an existing ICAFile.
        /// This is similar to using the ICAFile copy constructor in C++.
        /// </summary>
        /// <param name="src">the source ICAFile from which to start</param>
        public ICAFile(ICAFile src)
        {
            if (src == null)
                throw new System.ArgumentException("ICAFile ctor cannot take null param");

            // Copy all settings
            foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<string, string>> section in src.sections)
            {
                System.Collections.Generic.Dictionary<string, string> newSection = new System.Collections.Generic.Dictionary<string, string>(section.Value);
                sections.Add(section.Key, newSection);
            }
        }

        // convert content of StreamReader to ICAFile object via a TextReader
        public static ICAFile fromReader(TextReader reader, bool isLegacyTemplateFormat)
        {
            // Parses line by line; a section header stays current until the next header, and later
            // duplicates of a name overwrite earlier ones.
            ICAFile result = new ICAFile();

            string section = null;
            long lineNr = 0;

            foreach (string line in GetTrimmedLines(reader))
            {
                lineNr++;

                //
                // Skip empty lines, skip comments
                //
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;

                //
                // New section starts here
                //
                if (line.StartsWith("["))
                {
                    // skip Nfuse tags if present
                    if ( (isLegacyTemplateFormat) && line.StartsWith(TAG_NFUSE_PREFIX) )
                        continue;

                    int end = line.LastIndexOf(']');
                    // A header with no ']' or with ']' directly after '[' has no usable name, so
                    // the file is rejected and the line number is reported.
                    if (end < 1)
                        throw new IOException("ICA file invalid (line " + lineNr + ")");

                    section = line.Substring(1, end - 1);

                    // 
                    // The app section may either be named with the app name
                    // or "Application"
                    //
                    if (isLegacyTemplateFormat)
                    {
                        // In legacy templates the NFuse app-name tag stands for the Application
                        // section; this header is consumed and its settings go there.
                        if (TAG_NFUSE_APPNAME == section)
                        {
                            section = ICAConstants.SECTION_APPLICATION;
                            continue;
                        }
                    }

                    // A section named after the app (the only key in AppServers) is stored as
                    // Application, so it only folds in if AppServers was read earlier in the file.
                    if (section == result.getAppName())
                        section = ICAConstants.SECTION_APPLICATION;

                    continue;
                }

                string name;
                string value;

                // Only the first '=' splits a line, so values may contain '='; a line with no '='
                // becomes a name with an empty value.
                int eq = line.IndexOf('=');
                if (eq >= 0)
                {
                    name = line.Substring(0, eq).Trim();
                    value = line.Substring(eq + 1).Trim();
                }
                else
                {
                    name = line;
                    value = "";
                }

                // ignore NFuse variables if legacy template
                if (isLegacyTemplateFormat)
                {
                    if (name.IndexOf(TAG_NFUSE_PREFIX) >= 0 || value.IndexOf(TAG_NFUSE_PREFIX) >= 0)
                        continue;   // name=value
                }

                // settings before the first section are ignored
                if (section != null)
                    result.setValue(section, name, value);
            }

            return result;
        }

        private static System.Collections.Generic.IEnumerable<string> GetTrimmedLines(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
                yield return line.Trim();
        }

        #endregion

        #region General settings

        /// <summary>
        ///  Get the input encoding for the ica file.
        /// </summary>
        /// <returns> input encoding name. </returns>
        public string getICAEncoding()
        {
            string inputEncoding = getValue(ICAConstants.SECTION_ENCODING, ICAConstants.VALNAME_INPUTENCODING);
            // When no input encoding is set, ISO-8859-1 is the default.
            return (null != inputEncoding) ? inputEncoding : EncodingNameConverter.IcaEncIso88591;
        }

        /// <summary>
        ///  Set the input encoding for the ica file.
        /// </summary>
        public void setICAEncoding(string value)
        {
            if (null == value)
            {
                throw new System.ArgumentNullException("value");
            }
            setValue(ICAConstants.SECTION_ENCODING, ICAConstants.VALNAME_INPUTENCODING, value);
        }

        /// <summary>
        /// Returns the .NET text encoding corresponding to the input encoding found in the ica file
        /// </summary>
        public Encoding getEncoding()
        {
            return EncodingNameConverter.ICAtoEncoding(this.getICAEncoding());
        }

        public string getIANAEncoding()
        {
            return EncodingNameConverter.ICAtoIANA(getICAEncoding());
        }

        /// <summary>
        /// Get the appname for the ICA file. This search for an exact section given that an absence of it
        /// basically means that the ICA file is missing for the name
        /// </summary>
        /// <returns>If there is an app server section, return that, otherwise return null</returns>
        public string getAppName()
        {
            // The app name is known only when AppServers holds exactly one entry; with zero or
            // several entries it is null.
            System.Collections.Generic.Dictionary<string, string> appServersSection;
            if ( sections.TryGetValue(ICAConstants.SECTION_APPSERVERS, out appServersSection) )
                if ( 1 == appServersSection.Count )
                    return appServersSection.Keys.FirstOrDefault();
            return null;
        }

        public void setAppName(string name)
        {
            // "Application" is the internal key for the app section, so an app with that name
            // could not be told apart from it.
            if (name == ICAConstants.SECTION_APPLICATION)
                throw new System.ArgumentException("The application name " + ICAConstants.SECTION_APPLICATION + " is reserved.");

            validateSectionName(name);
            validateValueName(name);

            // Remove previous AppServers section
            removeSection(ICAConstants.SECTION_APPSERVERS);

            // Add new AppServers section
            setValue(ICAConstants.SECTION_APPSERVERS, name, "");

            // If a section exists under this name, make it the Application section instead.
            // (This is used when parsing the .ica file.)
            System.Collections.Generic.Dictionary<string,string> appNameSection;
            // Settings already stored under the new app name are moved into Application; on a key
            // clash the existing Application value is kept or replaced as AddAll decides.
            if (sections.TryGetValue(name, out appNameSection))
            {
                // Merge the values in with the values in the regular Application section
                System.Collections.Generic.Dictionary<string,string> appSection;
                if (sections.TryGetValue(ICAConstants.SECTION_APPLICATION, out appSection))
                {
                    appSection.AddAll(appNameSection);
                }
                else
                {
                    sections.Add(ICAConstants.SECTION_APPLICATION, appNameSection);
                }

                sections.Remove(name);
            }
        }

        public string getValue(string section, string name)
        {
            // Reads that use the app name are redirected to Application, because that is where
            // setValue and fromReader store them.
            string realSection = isAppSection(section) ? ICAConstants.SECTION_APPLICATION : section;

            System.Collections.Generic.Dictionary<string, string> section_values = sections.GetOrDefault((realSection));
            string value = null != section_values ? section_values.GetOrDefault(name) : null;
            return value;
        }

        public void setValue(string section, string name, string value)
        {
            // A null value is stored as an empty string, so a name set to null still appears as
            // "name=".
            value = value ?? "";

            validateSectionName(section);
            validateValueName(name);
            validateValue(value);

            var realSection = isAppSection(section) ? ICAConstants.SECTION_APPLICATION : section;

            System.Collections.Generic.Dictionary<string, string> sectionMap = sections.GetOrCreate(realSection, () => new System.Collections.Generic.Dictionary<string, string>());

            sectionMap[name] = value;
        }

        public void removeValue(string section, string name)
        {
            validateSectionName(section);
            validateValueName(name);

            // Unlike get and set, this uses the section name exactly as given; passing the app
            // name will not reach Application entries.
            System.Collections.Generic.Dictionary<string, string> sectionMap = sections.GetOrDefault(section);
            if ( null != sectionMap )
            {
                sectionMap.Remove(name);
                // Remove section if empty
                if (sectionMap.Count == 0)
                    sections.Remove(section);
            }
        }

        public void removeSection(string section)
        {
            validateSectionName(section);

            sections.Remove(section);
        }

        #endregion

        #region Launch override
        /// <summary>
        /// Returns the AudioQuality (AKA sound quality or bandwidth control level)
        /// indicated by the given ICA file section, as determined by two values
        /// in that section: ClientAudio (the on/off switch) AND AudioBandwidthLimit
        /// (the bitrate setting).
        ///
        /// If audio is off, we return AudioQuality.OFF.
        /// If we don't recognize the audio settings values, we return null.
        /// </summary>
        private static AudioQuality getAudioQuality(System.Collections.Generic.IDictionary<string, string> section)
        {
            // AudioBandwidthLimit takes precedence; ClientAudio is only checked when the limit is
            // missing or not recognised, and only "Off" maps to OFF.
            string clientAudioSetting = section.GetOrDefault(ICAConstants.VALNAME_AUDIO_BANDWIDTH_LIMIT);

            AudioQuality sound_quality = AudioQuality.fromICAString(clientAudioSetting);
            if ( null == sound_quality)
            {
                string soundSetting = section.GetOrDefault(ICAConstants.VALNAME_CLIENT_AUDIO);
                if ( ICAConstants.VALUE_OFF == soundSetting )
                    sound_quality = AudioQuality.OFF;
            }

            return sound_quality;
        }

        /// <summary>
        /// Apply the settings found in the given INI-file-like section to the given LaunchOverride.
        /// </summary>
        private static void applySettings(LaunchOverride launchOverride, System.Collections.Generic.IDictionary<string, string> section)
        {
            if (null == section)
                return;

            if (section.ContainsKey(ICAConstants.VALNAME_DESIRED_COLOR))
            {
                ColorDepth colorDepth = ColorDepth.fromICAString(section.GetOrDefault(ICAConstants.VALNAME_DESIRED_COLOR));
                launchOverride.ColorDepth = colorDepth;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_ENCRYPTION_SESSION_LEVEL))
            {
                EncryptionLevel encryptionLevel = EncryptionLevel.fromICAString(section.GetOrDefault(ICAConstants.VALNAME_ENCRYPTION_SESSION_LEVEL));
                launchOverride.EncryptionLevel = encryptionLevel;
            }

            AudioQuality soundQuality = getAudioQuality(section);
            if ( null != soundQuality )
                launchOverride.AudioQuality = soundQuality;

            if (section.ContainsKey(ICAConstants.VALNAME_SPECIAL_FOLDER_REDIRECTION))
            {
                bool? folderRedirectionEnabled = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_SPECIAL_FOLDER_REDIRECTION));
                launchOverride.SpecialFolderRedirectionEnabled = folderRedirectionEnabled;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_VIRTUAL_COM_PORT))
            {
                bool? VirtualCOMPortEnabled = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_VIRTUAL_COM_PORT));
                launchOverride.VirtualCOMPortEnabled = VirtualCOMPortEnabled;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_COM_ALLOWED))
            {
                bool? ComPortMappingEnabled = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_COM_ALLOWED));
                launchOverride.COMPortMappingEnabled = ComPortMappingEnabled;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_CPM_ALLOWED))
            {
                bool? ClientPrinterPortMapping = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_CPM_ALLOWED));
                launchOverride.ClientPrinterPortMapping = ClientPrinterPortMapping;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_VSL_ALLOWED))
            {
                bool? ClientPrinterSpooling = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_VSL_ALLOWED));
                launchOverride.ClientPrinterSpooling = ClientPrinterSpooling;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_TWI_DISABLE_SESSION_SHARING))
            {
                bool? TWIDisableSessionSharing = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_TWI_DISABLE_SESSION_SHARING));
                launchOverride.TWIDisableSessionSharing = TWIDisableSessionSharing;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_ENABLE_SESSION_SHARING))
            {
                bool? EnableSessionSharing = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_ENABLE_SESSION_SHARING));
                launchOverride.EnableSessionSharing = EnableSessionSharing;
            }
        }

        public LaunchOverride convertToLaunchOverride(String appId)
        {
            if (null == appId)
                throw new System.ArgumentException("appId cannot be null");

            LaunchOverride launchOverride = new LaunchOverride();

            // Copy AppID-specific settings
            var appNameSection = sections.GetOrDefault(appId);
            // AppID-specific settings go first so the Application section, applied after them,
            // wins on any clash.
            applySettings(launchOverride, appNameSection);

            // Override with application-wide settings
            System.Collections.Generic.Dictionary<string,string> appSection = sections.GetOrDefault((ICAConstants.SECTION_APPLICATION));
            if ( null != appSection )
                applySettings(launchOverride, appSection);

            return launchOverride;
        }
        #endregion

        public void overrideWith(ICAFile overrideFile)
        {
            if (null == overrideFile)
                return;

            // Application is copied first and separately; values still go through setValue, so
            // validation applies to each entry.
            if (overrideFile.sections.ContainsKey(ICAConstants.SECTION_APPLICATION))
            {
                System.Collections.Generic.Dictionary<string,string> appSection = overrideFile.sections.GetOrDefault( ICAConstants.SECTION_APPLICATION);

                foreach ( System.Collections.Generic.KeyValuePair<string,string> setting in appSection )
                {
                    string name = setting.Key;
                    string value = overrideFile.getValue(ICAConstants.SECTION_APPLICATION, name);
                    setValue(ICAConstants.SECTION_APPLICATION, name, value);
                }
            }

            // Copy all settings for other sections
            foreach ( System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<string, string>> section in overrideFile.sections )
            {
                string sectionName = section.Key;
                if ( sectionName != ICAConstants.SECTION_APPLICATION )
                {
                    System.Collections.Generic.Dictionary<string, string> overrideSection = overrideFile.sections.GetOrDefault(sectionName);

                    foreach ( System.Collections.Generic.KeyValuePair<string,string> setting in overrideSection )
                    {
                        string name = setting.Key;
                        string value = overrideFile.getValue(sectionName, name);

                        // The app name entry of the AppServers section is not overridden
                        if (!(sectionName == ICAConstants.SECTION_APPSERVERS
                            && name == overrideFile.getAppName()))
                        {
                            setValue(sectionName, name, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a string containing the contents of the ICA file represented by this ICAFile.
        /// </summary>
        public override string ToString()
        {
            // Sections are written in a fixed order: Encoding, WFClient, AppServers, Application
            // under the app name, then the remaining sections by name.
            StringBuilder result = new StringBuilder();

            // Encoding section
            writeSection(result, ICAConstants.SECTION_ENCODING, sections.GetOrDefault(ICAConstants.SECTION_ENCODING));
            // WFClient section
            writeSection(result, ICAConstants.SECTION_WFCLIENT, sections.GetOrDefault(ICAConstants.SECTION_WFCLIENT));
            // AppServers section
            writeSection(result, ICAConstants.SECTION_APPSERVERS, sections.GetOrDefault(ICAConstants.SECTION_APPSERVERS));
            // Application section
            writeSection(result, getAppName(), sections.GetOrDefault(ICAConstants.SECTION_APPLICATION));
            // Custom-named sections
            foreach (System.Collections.Generic.KeyValuePair<string,System.Collections.Generic.Dictionary<string, string>> section in sections.OrderBy(section => section.Key))
            {
                string sectionName = section.Key;
                if ( !isKnownSection(sectionName) )
                    writeSection(result, sectionName, section.Value);
            }

            return result.ToString();
        }

        public System.Byte[] getBytes()
        {
            // The bytes use the file's own InputEncoding, so characters that encoding cannot
            // represent are replaced by the encoder.
            return getEncoding().GetBytes(ToString());
        }

        #region Scrambling the password

        /// <summary>
        /// Scrambles a plaintext password for inclusion in an ICA file or app-launcher
        /// argument.
        /// </summary>
        /// <param name="input">the plaintext password</param>
        /// <returns>the obfuscated version</returns>
        public static string scramblePassword(string input)
        {
            var asciiEncoding = new ASCIIEncoding();

            const byte FROM_DISK_ID = 66;           // fallback key when the low byte of the time is zero

            // take the bottom 8 bits of the current millis as the fromDisk key
            long currentMillis = TimeUtilities.CurrentTimeMillis();
            // The key changes with the clock, so the same password scrambles differently on each
            // call; zero is replaced because a zero key would leave the XOR chain unkeyed.
            byte fromDiskId = (byte)(currentMillis % 256);
            if (fromDiskId == 0)
            {
                fromDiskId = FROM_DISK_ID;
            }

            // first chunk of output is length, next chunk is disk ID
            const int OBJ_HEADER_IN_BYTES = 6;

            // Each character is cast to a byte, so only the low 8 bits of non-ASCII characters are
            // kept.
            short len = (short)input.Length;
            // Layout: four hex digits for length+1, two for the key, then two per character; a
            // 3-char password gives (3+3)*2 = 12 characters.
            byte[] result = new byte[(len + 1 + 2) * 2];    // *2 for bytes to hex digits
            // first four characters are the length of the plaintext (+ 1), in hex
            shortToHexString((byte)(len + 1), result, 0);
            // next two characters are the fromDisk key, in hex
            byteToHexString(fromDiskId, result, 4);
            // next two characters are the first char of plaintext xored with (fromDiskId | 67), in hex
            byte current = 0;
            if (len > 0)
            {
                current = (byte)(((byte)input[0]) ^ (fromDiskId | 67));
                byteToHexString(current, result, OBJ_HEADER_IN_BYTES + 0);
            }
            // next 2-char chunks: subsequent characters, 1 at a time, ciphertext is xor of previous ciphertext with fromDiskID and plaintext
            for (int i = 1; i < len; ++i)
            {
                byte next = (byte)(((byte)input[i]) ^ (current ^ fromDiskId));
                byteToHexString(next, result, (OBJ_HEADER_IN_BYTES + i * 2));
                current = next;
            }

            return asciiEncoding.GetString(result);
        }

        /// <summary>
        /// Unscrambles a scrambled password as generated by the scramblePassword method.
        /// </summary>
        /// <param name="input">the scrambled password string, must a valid hex string</param>
        /// <returns>the unscrambled password</returns>
        public static string unscramblePassword(string input)
        {
            var asciiEncoding = new ASCIIEncoding();
            try
            {
                // the stored length is one greater than the password length,
                // so numVal is decremented by 1 to avoid a garbled password


                short inputLen = (short)input.Length;
                // Eight characters is the header plus one data byte; anything shorter decodes to
                // empty.
                if (inputLen < 8)
                    return "";

                int numVal = System.Convert.ToInt32(input.Substring(0, 4), 16) - 1;
                byte fromDiskID = System.Convert.ToByte(input.Substring(4, 2), 16);

                if (numVal <= 0)
                    return "";

                // A stored length larger than the data is reduced to the number of whole byte
                // pairs after the header, so truncated input gives a partial password.
                if (inputLen - 6 < numVal)
                    numVal = (inputLen - 6) / 2;              // if we cannot read the whole buffer, read what will fit   

                byte[] retVal = new byte[numVal];

                byte current = System.Convert.ToByte(input.Substring(6, 2), 16);
                retVal[0] = (byte)(current ^ (fromDiskID | 67));

                for (int textPos = 1, stringPos = 8; textPos < numVal; ++textPos)
                {
                    byte next = System.Convert.ToByte(input.Substring(stringPos, 2), 16); 
                    retVal[textPos] = (byte)(next ^ (current ^ fromDiskID));
                    current = next;
                    stringPos += 2;
                }


                return asciiEncoding.GetString(retVal);
            }
            catch (System.Exception ex)
            {
                // Bad hex or out-of-range substrings are logged and give an empty password; any
                // other exception is rethrown.
                if (ex is System.ArgumentException || ex is System.FormatException || ex is System.OverflowException)
                {
                    WingTraceHelper.LaunchTracer.WriteError("obrotroUnscramble: exception={0}", ex);
                    return "";
                }
                throw;
            }
        }

        #endregion

        #region ICA file LongCommandLine support

        // This section provides support for the conversion of the LongCommandLine value
        // from the ICA file into the separate values used instead by current versions:
        // AddInCmdLinePathHop, AddInCmdLinePickClientOverride, AddInCmdLineProgHop,
        // AddInCmdLineProgHopIndex, AddInCmdLineProgHopLevel.

        /// <summary>
        /// Returns the value of the LongCommandLine setting in the ICA file, reassembled
        /// from the numbered values it is split across.
        /// </summary>
        public string getLongCommandLine()
        {
            // The first part sits under the plain name; numbered parts 000, 001, … are appended
            // until the first gap.
            string lcl = getValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_LONG_COMMAND_LINE);
            if ( null != lcl)
            {
                for (int i = 0; i < LONG_COMMAND_LINE_MAX_INSTANCES - 1; i++)
                {
                    string name = getLongCommandLineValueName(i);
                    string val = getValue(ICAConstants.SECTION_APPLICATION, name);

                    if (null == val)
                        break;

                    lcl += val;
                }
            }
            return lcl;
        }

        /// <summary>
        /// Replaces the current value of the LongCommandLine setting in the ICA file
        /// with the specified value.  The newly specified value will be split across
        /// multiple values in the ICA file and reassembled by Obrotro Desktop Receiver,
        /// which is required as the Desktop Receiver only supports a limited size for
        /// a value in an ICA file.
        /// </summary>
        /// <param name="commandLine">the new command line to include in the ICA file</param>
        public void setLongCommandLine(String commandLine)
        {
            // Old parts are removed first so that a shorter new line does not leave stale numbered
            // parts behind.
            clearLongCommandLine();

            if ( null == commandLine)
            {
                setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_LONG_COMMAND_LINE, commandLine);
            }
            else
            {
                byte[] data = utf8Encoding.GetBytes(commandLine);

                // Splitting by bytes can cut a multi-byte UTF-8 character, and that chunk's string
                // then holds replacement characters in place of the cut character.
                System.Collections.Generic.List<byte[]> chunks = data.ChunkToArrays(ICA_LONG_COMMAND_LINE_CHUNK_SIZE);
                if (chunks.Count > LONG_COMMAND_LINE_MAX_INSTANCES)
                    throw new System.ArgumentOutOfRangeException("commandLine");

                int numParts = chunks.Count;
                for (int i = 0; i < numParts; i++)
                {
                    string name = ICAConstants.VALNAME_LONG_COMMAND_LINE;
                    // Chunk 0 uses the plain name and chunk i uses suffix i-1, e.g. three chunks
                    // give LongCommandLine, LongCommandLine000 and LongCommandLine001.
                    if (i > 0)
                        name = getLongCommandLineValueName(i - 1);

                    byte[] commandLinePart = chunks[i];
                    string encodedPart = utf8Encoding.GetString(commandLinePart);

                    setValue(ICAConstants.SECTION_APPLICATION, name, encodedPart);
                }
            }
        }

        /// <summary>
        /// Remove the LongCommandLine (and its associated pieces) from the ICA file.
        /// </summary>
        public void clearLongCommandLine()
        {
            System.Collections.Generic.Dictionary<string,string> appSection = sections.GetOrDefault(ICAConstants.SECTION_APPLICATION);

            if (null == appSection)
                return;

            System.Collections.Generic.List<string> keysToRemove =
                (from key in appSection.Keys
                 where key.StartsWith(ICAConstants.VALNAME_LONG_COMMAND_LINE)
                 select key).ToList();

            keysToRemove.ForEach((key)=>
                {
                    appSection.Remove(key);
                });

            if (appSection.Count == 0)
                sections.Remove(ICAConstants.SECTION_APPLICATION);
        }

        private static string getLongCommandLineValueName(int idx)
        {
            // Indices are padded to three digits: 7 becomes "007"; 1000 or more gives four digits.
            string format = idx.ToString().PadLeft(3, '0');

            return ICAConstants.VALNAME_LONG_COMMAND_LINE + format;
        }

        #endregion

        #region ICA value manipulation methods

        public void SetLongValuesInIcaFile(string key, string value)
        {
            var valueList = SplitAndEncodeIcaFileValue(value);
            // These suffixes start at 001, unlike LongCommandLine parts, which start at 000.
            int idx = 1;

            foreach (var val in valueList)
            {
                setValue(ICAConstants.SECTION_APPLICATION, key + idx.ToString().PadLeft(3, '0'), val);
                ++idx;
            }
        }

        public static System.Collections.Generic.List<string> SplitAndEncodeIcaFileValue(string longValue)
        {
            const int desiredWindowLength = 200;

            // Null or empty input gives a single empty part, so the key is still written as
            // key001.
            if ( string.IsNullOrEmpty(longValue) )
                return new System.Collections.Generic.List<string> {""};
            
            string encoded = ObrotroCodec.encodeAtoP(ObrotroCodec.encodeXOR(utf8Encoding.GetBytes(longValue), 165));

            byte[] encodedBytes = utf8Encoding.GetBytes(encoded);
            // Encoded output under 200 bytes is returned as one part without splitting.
            if (encodedBytes.Length < 200)
                return new System.Collections.Generic.List<string> { encoded };

            var result = new System.Collections.Generic.List<string>();

            foreach ( byte[] chunk in encodedBytes.ChunkToArrays(desiredWindowLength) )
            {
                result.Add(utf8Encoding.GetString(chunk));
            }

            return result;
        }

        #endregion
        
        #region Private
        [Localizable(false)]    // These strings are not localizable, as they are technically part of the ica file and not for display to user.
        private static void writeSection(StringBuilder result, string sectionName, System.Collections.Generic.Dictionary<string,string> section)
        {
            if (null == section)
                return;

            // A section with no name cannot be written as a header, so its settings are left out
            // of the output.
            if ( string.IsNullOrEmpty(sectionName) )
                return;
            
            result.Append("[");
            result.Append(sectionName);
            result.Append("]\r\n");

            // Settings are sorted by name so the output is the same whatever order they were
            // inserted in.
            foreach (System.Collections.Generic.KeyValuePair<string,string> setting in section.OrderBy(setting => setting.Key))
            {
                result.Append(setting.Key);
                result.Append("=");
                result.Append( setting.Value );
                result.Append("\r\n");
            }

            result.Append("\r\n");
        }

        /// <summary>
        /// Returns true if <paramref name="section"/> is one of the known sections (Encoding, WFClient,
        /// AppServers, Application or the app name section)
        /// </summary>
        private bool isKnownSection(string section)
        {
            return ICAConstants.SECTION_ENCODING == section
                   || ICAConstants.SECTION_WFCLIENT == section
                   || ICAConstants.SECTION_APPSERVERS == section
                   || isAppSection(section);
        }

        


        /// <summary>
        /// Returns true if <paramref name="section"/> is the Application section or the app name section
        /// </summary>
        private bool isAppSection(string section)
        {
            if (ICAConstants.SECTION_APPLICATION == section)
                return true;

            // Re-reads AppServers on every call, so routing follows the current app name at once
            // after setAppName.
            string appName = getAppName();
            return appName != null && appName == section;
        }

        /// <summary>
        /// Validates that <paramref name="section"/> is a valid section name (which doesn't contain newlines,
        /// '[', or ']' characters).
        /// </summary>
        private static void validateSectionName(string section)
        {
            if (null == section)
                throw new System.ArgumentException("Section names must be non-null");

            if (section.Length == 0)
                throw new System.ArgumentException("Section names must be non-empty");

            if (containsNewline(section))
                throw new System.ArgumentException("Section names must not contain newline characters");

            // Brackets would end or start a header early when the file is read back in.
            if (section.IndexOf('[') >= 0 || section.IndexOf(']')>= 0)
                throw new System.ArgumentException("Section names must not contain [ or ] characters");

            if (section.IndexOf('\0') >= 0)
                throw new System.ArgumentException("Section names must not contain null characters");
        }

        /// <summary>
        /// Validates that <paramref name="name"/> is a valid setting name (which doesn't contain newlines,
        /// '[', ']', or '=' characters).
        /// </summary>
        private static void validateValueName(string name)
        {
            if (null == name)
                throw new System.ArgumentException("Value names must be non-null");

            if (name.Length == 0)
                throw new System.ArgumentException("Value names must be non-empty");

            if (containsNewline(name))
                throw new System.ArgumentException("Value names must not contain newline characters");

            if ( name.IndexOf('[') >= 0 || name.IndexOf(']') >= 0)
                throw new System.ArgumentException("Value names must not contain [ or ] characters");

            // An '=' in a name would move the split point when the line is parsed again.
            if ( name.IndexOf('=') >= 0 )
                throw new System.ArgumentException("Value names must not contain the = character");

            if ( name.IndexOf( '\0' ) >= 0 )
                throw new System.ArgumentException("Value names must not contain null characters");
        }

        /// <summary>
        /// Validates that <paramref name="value"/> is a valid setting value (which doesn't contain newlines).
        /// </summary>
        private static void validateValue(string value)
        {
            if (null == value)
                throw new System.ArgumentException("Values must be non-null");

            // A newline in a value would split one setting into two lines in the written file.
            if (containsNewline(value))
                throw new System.ArgumentException("Values must not contain newline characters");

            if ( value.IndexOf( '\0' ) >= 0 )
                throw new System.ArgumentException("Values must not contain null characters");
        }

        private static bool containsNewline(string value)
        {
            return null != value && ((value.IndexOf('\r') >= 0) || (value.IndexOf('\n') >= 0) );
        }

        private static void shortToHexString(short input, byte[] dest, int offset)
        {
            // Writes four hex digits high byte first, e.g. 0x0104 becomes "0104".
            byteToHexString((byte)((input >> 8) & 0xff), dest, offset);
            byteToHexString((byte)(input & 0xff), dest, offset + 2);
        }



        private static readonly Encoding asciiEncoding = new ASCIIEncoding();

        private static readonly byte[] nybbleToHexChar = { 48/*'0'*/, 49/*'1'*/, 50/*'2'*/, 51/*'3'*/, 52/*'4'*/, 53/*'5'*/, 54/*'6'*/, 55/*'7'*/, 56/*'8'*/, 57/*'9'*/, 97/*'a'*/, 98/*'b'*/, 99/*'c'*/, 100/*'d'*/, 101/*'e'*/, 102/*'f'*/ };

        private static void byteToHexString(byte input, byte[] dest, int offset)
        {
            // Lowercase hex digits, high nibble first: 0xA5 becomes "a5".
            dest[offset] = nybbleToHexChar[((input >> 4) & 0x0f)];
            dest[(offset + 1)] = nybbleToHexChar[(input & 0x0f)];
        }

		
		#endregion
    }
}
