// Stand-in for Microsoft.Web.Administration's Site and SiteCollection (IIS): a <site> element of
// applicationHost.config and the sites of one ServerManager, found by name.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public partial class Site
    {
        internal Site(XElement element)
        {
            Element = element;
            Name = (string)element.Attribute("name");
            Id = (long?)element.Attribute("id") ?? 0;
            State = (bool?)element.Attribute("serverAutoStart") == false ? ObjectState.Stopped : ObjectState.Started;
            Bindings = new BindingCollection(element.Elements("bindings").Elements("binding").Select(binding => new Binding(binding)));
        }

        public string Name { get; }

        public BindingCollection Bindings { get; }

        public long Id { get; }

        /// <summary>
        /// Read from serverAutoStart; Start changes it in memory only.
        /// </summary>
        public ObjectState State { get; private set; }

        public ObjectState Start()
        {
            return State = ObjectState.Started;
        }
    }

    public enum ObjectState
    {
        Starting,
        Started,
        Stopping,
        Stopped,
        Unknown
    }

    public partial class SiteCollection : List<Site>
    {
        internal SiteCollection(IEnumerable<Site> sites) : base(sites)
        {
        }

        public Site this[string name] => this.FirstOrDefault(site => site.Name == name);
    }
}
