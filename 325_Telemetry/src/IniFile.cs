using System;
using System.Collections.Generic;
using System.IO;

namespace Telemetry
{
    /// <summary>
    /// Reads the "key=value" lines of an ini file by section. Text after the comment delimiter is
    /// ignored; section and key names compare without regard to case.
    /// </summary>
    public class IniFile
    {
        private readonly Dictionary<string, Dictionary<string, string>> _sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public IniFile(string path, string commentDelimiter)
        {
            Dictionary<string, string> section = null;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine;
                int comment = string.IsNullOrEmpty(commentDelimiter) ? -1 : line.IndexOf(commentDelimiter, StringComparison.Ordinal);
                if (comment >= 0)
                {
                    line = line.Substring(0, comment);
                }
                line = line.Trim();

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    var name = line.Substring(1, line.Length - 2).Trim();
                    if (!_sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        _sections[name] = section;
                    }
                    continue;
                }

                int equals = line.IndexOf('=');
                if (section != null && equals > 0)
                {
                    section[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public string GetValue(string section, string key, string defaultValue)
        {
            Dictionary<string, string> values;
            string value;
            if (_sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }
    }
}
