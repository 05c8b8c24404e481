// Stand-in for Microsoft.Deployment.WindowsInstaller's CustomActionData (the installer host is not
// served): the key/value pairs an immediate action hands to a deferred one through a property.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Pairs written as "key=value;key=value"; a ';' inside a value is doubled, so the text read back
    /// from the property gives the same pairs.
    /// </summary>
    public class CustomActionData : Dictionary<string, string>
    {
        public CustomActionData()
        {
        }

        public CustomActionData(string data)
        {
            var pair = new StringBuilder();
            for (int i = 0; i < (data ?? string.Empty).Length; i++)
            {
                if (data[i] == ';' && (i + 1 == data.Length || data[i + 1] != ';'))
                {
                    AddPair(pair.ToString());
                    pair.Clear();
                    continue;
                }

                pair.Append(data[i]);
                i += data[i] == ';' ? 1 : 0;
            }

            AddPair(pair.ToString());
        }

        public override string ToString()
        {
            return string.Join(";", this.Select(p => p.Key + "=" + (p.Value ?? string.Empty).Replace(";", ";;")));
        }

        private void AddPair(string pair)
        {
            int equals = pair.IndexOf('=');
            if (equals > 0)
            {
                this[pair.Substring(0, equals)] = pair.Substring(equals + 1);
            }
        }
    }
}
