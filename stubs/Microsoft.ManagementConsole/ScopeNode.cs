// Stand-in for the MMC snap-in API's scope node (no registry serves it): a node of the console's
// tree holding its actions and result views; the console host that draws them is not rebuilt.
using System;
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
            Children = new ScopeNodeCollection();
            SnapIn = NamespaceSnapInBase.Current;
        }

        public bool HideExpandIcon { get; private set; }

        public string DisplayName { get; set; }

        public int ImageIndex { get; set; }

        public int SelectedImageIndex { get; set; }

        public ActionsPaneItemCollection ActionsPaneItems { get; private set; }

        public ViewDescriptionCollection ViewDescriptions { get; private set; }

        /// <summary>The nodes shown under this one in the console's tree.</summary>
        public ScopeNodeCollection Children { get; private set; }

        /// <summary>The console's own verbs (refresh, print, ...) that this node offers.</summary>
        public StandardVerbs EnabledStandardVerbs { get; set; }

        /// <summary>The snap-in whose tree holds this node: the one being created when the node was, else null until the node is attached.</summary>
        public NamespaceSnapInBase SnapIn { get; internal set; }

        /// <summary>What the console runs when the user picks the Refresh verb on this node.</summary>
        protected virtual void OnRefresh(AsyncStatus status)
        {
        }
    }

    public class ScopeNodeCollection : List<ScopeNode>
    {
    }

    [Flags]
    public enum StandardVerbs
    {
        None = 0,
        Print = 1,
        Refresh = 2
    }

    public class ActionsPaneItemCollection : List<ActionsPaneItem>
    {
    }

    public class ViewDescriptionCollection : List<ViewDescription>
    {
        public int DefaultIndex { get; set; }
    }
}
