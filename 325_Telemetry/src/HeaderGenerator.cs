/*
 * Builds the package header for a collection from three sources in order: the package context's
 * own entries, the header providers supplied through MEF imports, and a JSON object of extra
 * headers in the context. Providers take part only if their role is present and the header catalog
 * enables them for the context's collect type, CEIP or call home. The header is one field of the
 * generator, so repeated calls add to and return the same Header object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using Telemetry.HeaderGeneration;
using Newtonsoft.Json;

namespace Telemetry
{
    [Export(typeof(IRunnable))]
    [Export]
    public class HeaderGenerator : IRunnable
    {
        [ImportMany(typeof(IHeaderProvider))]
        private IHeaderProvider[] _headerProviders;

        private readonly Header header = new Header();

        public void Start()
        {
        }

        public void Stop()
        {
        }
        public void Interrupt(object sender)
        {
        }

        public Header CreateHeader(PackageContext context)
        {
            IEnumerable<IHeaderProvider> enabledHeaderProviders = _headerProviders.Where(p => p.GetIsRolePresent() && (context.CollectType == CollectTypeEnum.Ceip ? HeaderCatalog.EnabledInCeip(p) : HeaderCatalog.EnabledInCallHome(p)));
            foreach (var kvp in context)
            {
                // The two raw JSON entries are skipped here; AppendHeaders expands AppendHeaders
                // afterward, and UploadHeader is not copied into the header.
                if (!(kvp.Key.Equals("UploadHeader") || kvp.Key.Equals("AppendHeaders")))
                {
                    this.header.Add(kvp.Key, kvp.Value);
                }
            }

            foreach (var provider in enabledHeaderProviders.ToArray())
            {
                if (provider.GetIsRolePresent())
                {
                    provider.PopulateHeader(this.header, context);
                }
            }

            AppendHeaders(context);

            return this.header;
        }

        public void AppendHeaders(PackageContext context)
        {
            foreach (var kvp in context)
            {
                if (kvp.Key.Equals("AppendHeaders"))
                {
                    var serializer = new JavaScriptSerializer();
                    var appendedPairs = serializer.Deserialize<Dictionary<string, Object>>(kvp.Value);
                    foreach (KeyValuePair<string, object> element in appendedPairs)
                    {
                        var test = element.Value.GetType();
                        // JavaScriptSerializer returns JSON arrays as arrays or ArrayList, so for
                        // {"tag":["a","b"],"site":"x"} this adds tag=a, tag=b and site=x.
                        if (test.IsArray || test == typeof(ArrayList))
                        {
                            AddArrayValueToHeader(element);
                        }
                        else
                        {
                            header.Add(element.Key, element.Value.ToString());
                        }
                    }
                }
            }
        }

        private void AddArrayValueToHeader(KeyValuePair<string, object> kvp)
        {
            foreach (var elementKvp in kvp.Value as IEnumerable)
            {
                header.Add(kvp.Key, elementKvp.ToString());
            }
        }
    }
}
