// Stand-in for the MMC snap-in API's actions pane items (no registry serves it): an action
// raises Triggered when the console (or a caller) triggers it.
using System;

namespace Microsoft.ManagementConsole
{
    public abstract class ActionsPaneItem
    {
    }

    public class ActionSeparator : ActionsPaneItem
    {
    }

    public class SyncActionEventArgs : EventArgs
    {
    }

    public class SyncAction : ActionsPaneItem
    {
        public delegate void SyncActionEventHandler(object sender, SyncActionEventArgs e);

        public SyncAction(string displayName, string description, int imageIndex, object tag)
        {
            DisplayName = displayName;
            Description = description;
            ImageIndex = imageIndex;
            Tag = tag;
        }

        public event SyncActionEventHandler Triggered;

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public int ImageIndex { get; set; }

        public object Tag { get; set; }

        /// <summary>What the console does when the user picks the action.</summary>
        public void Trigger()
        {
            Triggered?.Invoke(this, new SyncActionEventArgs());
        }
    }
}
