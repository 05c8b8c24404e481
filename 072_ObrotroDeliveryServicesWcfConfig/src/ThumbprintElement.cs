using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.WindowsServices.Common;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// A named certificate thumbprint: &lt;add name="" thumbprint="" /&gt;
    /// </summary>
    public class ThumbprintElement : ConfigurationElement
    {
        public const string NamePropertyName = "name";

        public const string ThumbprintPropertyName = "thumbprint";

        [ConfigurationProperty(NamePropertyName, IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(ThumbprintPropertyName, IsRequired = true)]
        public string Thumbprint
        {
            get { return (string)this[ThumbprintPropertyName]; }
            set { this[ThumbprintPropertyName] = value; }
        }
    }

    public class ThumbprintElementCollection : ConfigurationElementCollection<string, ThumbprintElement>
    {
        public IList<string> Values()
        {
            return Entries().Select(t => t.Thumbprint).ToList();
        }

        /// <summary>
        /// Replaces the whole list with the model's thumbprints.
        /// </summary>
        public void Set(Thumbprints thumbprints)
        {
            Clear();
            foreach (var thumbprint in thumbprints)
            {
                Add(new ThumbprintElement { Name = thumbprint.Name, Thumbprint = thumbprint.ThumbprintValue });
            }
        }

        public Thumbprints Get()
        {
            var thumbprints = new Thumbprints();
            thumbprints.AddRange(Entries().Select(t => new Thumbprint(t.Name) { ThumbprintValue = t.Thumbprint }));
            return thumbprints;
        }
    }
}
