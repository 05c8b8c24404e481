/*
 * Pairs a populate action with a save action for one map entry; ConfigObjectManager calls
 * Populator when loading and Saver when saving. The constructor rejects null for either one, and
 * the private setters keep both fixed after construction.
 */
using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFrontConfiguration.Manager
{
    public class ConfigObjectManagerMapItem : IConfigObjectManagerMapItem
    {
        public ConfigObjectManagerMapItem(
            Action<object, IConfigManagementSection> populator,
            Action<object, IConfigManagementSection> saver)
        {
            if (populator == null)
            {
                throw new ArgumentNullException("populator");
            }

            if (saver == null)
            {
                throw new ArgumentNullException("saver");
            }

            this.Populator = populator;
            this.Saver = saver;
        }

        public Action<object, IConfigManagementSection> Populator { get; private set; }

        public Action<object, IConfigManagementSection> Saver { get; private set; }
    }
}
