using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Configuration.WING;
using Obrotro.DeliveryServices.WING.Configuration;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents a Wing instance manager.  This class contains pointers to all Wings contacted by the site configuration services; there
    /// should be one instance of this class per delivery service.
    /// </summary>
    public class WingManager : IStaticWrapperManager
    {
        /// <summary>
        /// Names are matched ignoring case, so "Store1" and "store1" address the same instance.
        /// </summary>
        private readonly Dictionary<string, IStaticWrapper> wingInstances = new Dictionary<string, IStaticWrapper>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="WingManager"/> class. 
        /// </summary>
        /// <param name="wingSection">
        /// The wing section describing all the configured Wing instances.
        /// </param>
        public WingManager(WingConfigurationSectionHandler wingSection)
        {
            // The null check comes first, so the error is traced before the exception is thrown.
            if (null == wingSection)
            {
                TraceHelper.Tracer.WriteError("Obrotro.DeliveryServices.WING.Adaptors.WingManager passed null wing section");
                throw new ArgumentNullException(nameof(wingSection));
            }

            WingFactory wingFactory = new WingFactory();

            foreach (WingConfigurationElement wingElement in wingSection.Configurations)
            {
                // Dictionary.Add throws on a duplicate name, including names that differ only in
                // case, so construction fails on the first such repeat.
                this.wingInstances.Add(wingElement.Name, wingFactory.CreateWingStaticWrapper(wingElement));
            }
        }

        /// <summary>
        /// Gets specific Wing instances, given its name.
        /// </summary>
        /// <param name="name">
        /// The name specified in the configuration file for this Wing instance.
        /// </param>
        /// <returns>
        /// A <see cref="WingStaticWrapper"/> instance representing the Wing.
        /// </returns>
        public IStaticWrapper GetStaticWrapper(string name)
        {
            // Returns null for an unknown name rather than throwing; a null name makes TryGetValue
            // throw.
            return this.wingInstances.TryGetValue(name, out var wing) ? wing : null;
        }
    }
}
