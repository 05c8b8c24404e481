/*
 * A named client plugin with its source, scripts, styles and parameters, plus a collection of
 * plugins that rejects null entries and case-insensitive duplicate names. Clone on either type
 * rebuilds every nested collection, so the copy shares no collections with the source.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class ClientPlugin : IConfigObject
    {
        /// <summary>
        /// Only the constructor sets the name, so a plugin's name can't change after it is added to
        /// a ClientPlugins.
        /// </summary>
        public string Name { get; private set; }
        public string Source { get; set; }
        public ClientScripts Scripts { get; set; }
        public ClientStyles Styles { get; set; }
        public ClientParameters Parameters { get; set; }

        /// <summary>
        /// Starts all three nested collections empty rather than null, which Clone depends on when
        /// it calls their Clone methods.
        /// </summary>
        public ClientPlugin(string name)
        {
            Scripts = new ClientScripts();
            Styles = new ClientStyles();
            Parameters = new ClientParameters();
            Name = name;
        }

        public ClientPlugin Clone()
        {
            // The name goes through the constructor because its setter is private. The empty
            // collections made there are then replaced by the copies.
            var clone = new ClientPlugin(Name)
            {
                Source = this.Source,
                Parameters = this.Parameters.Clone(),
                Scripts = this.Scripts.Clone(),
                Styles = this.Styles.Clone()
            };

            return clone;
        }
    }

    public class ClientPlugins : Collection<ClientPlugin>, IConfigObject
    {
        public ClientPlugins Clone()
        {
            var clientPlugins = new ClientPlugins();
            Items.ForEach<ClientPlugin>(itm => clientPlugins.Add(itm.Clone()));
            return clientPlugins;
        }

        /// <summary>
        /// Collection&lt;T&gt;.Add and Insert both come through here, so both checks apply to every
        /// insert, including the adds made by Clone.
        /// </summary>
        protected override void InsertItem(int index, ClientPlugin item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Names are compared ignoring case. For example, adding "Foo" when "foo" is present
            // throws.
            if (Items.Any(itm => itm.Name.Equals(item.Name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new Exception(string.Format("Client plugin '{0}' already exists", item.Name));
            }

            base.InsertItem(index, item);
        }
    }
}
