// Stand-in for the MMC snap-in API's scope node (no registry serves it): a node of the console's
// tree holding its actions and result views; the console host that draws them is not rebuilt.
using System.Collections.Generic;

namespace Microsoft.ManagementConsole
{
    public class ScopeNode
    {
        public ScopeNode() : this(false)
        {
        }

        public ScopeNode(bool hideExpandIcon)
        {
            HideExpandIcon = hideExpandIcon;
            ActionsPaneItems = new ActionsPaneItemCollection();
            ViewDescriptions = new ViewDescriptionCollection();
        }

        public bool HideExpandIcon { get; private set; }

        public ActionsPaneItemCollection ActionsPaneItems { get; private set; }

        public ViewDescriptionCollection ViewDescriptions { get; private set; }

        /// <summary>The snap-in whose tree holds this node; null until the node is attached.</summary>
        public NamespaceSnapInBase SnapIn { get; internal set; }
    }

    public class ActionsPaneItemCollection : List<ActionsPaneItem>
    {
    }

    public class ViewDescriptionCollection : List<ViewDescription>
    {
        public int DefaultIndex { get; set; }
    }
}
