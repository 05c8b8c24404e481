// Stand-in for the MMC snap-in API's result view base (no registry serves it): the view of a scope
// node with its selection's actions; the console that draws it and moves the selection is not rebuilt.
namespace Microsoft.ManagementConsole
{
    /// <summary>The progress of a console operation (such as a refresh) that a snap-in runs.</summary>
    public class AsyncStatus
    {
    }

    public class View
    {
        public View()
        {
            SelectionData = new SelectionData();
        }

        /// <summary>The node whose view this is; set by the console when it creates the view.</summary>
        public ScopeNode ScopeNode { get; internal set; }

        /// <summary>What is selected in the view, with the actions the actions pane offers for it.</summary>
        public SelectionData SelectionData { get; private set; }

        /// <summary>Moves the console's tree selection to the node; the tree is not drawn here, so it does nothing.</summary>
        public void SelectScopeNode(ScopeNode scopeNode)
        {
        }

        /// <summary>What the console runs once, when it creates the view.</summary>
        protected virtual void OnInitialize(AsyncStatus status)
        {
        }

        /// <summary>What the console runs each time the view is shown.</summary>
        protected virtual void OnShow()
        {
        }
    }

    public class SelectionData
    {
        public SelectionData()
        {
            ActionsPaneItems = new ActionsPaneItemCollection();
        }

        public ActionsPaneItemCollection ActionsPaneItems { get; private set; }

        public string DisplayName { get; set; }

        public object SelectionObject { get; private set; }

        /// <summary>The console redraws the actions pane once updates end; nothing is drawn here.</summary>
        public void BeginUpdates()
        {
        }

        public void EndUpdates()
        {
        }

        public void Update(object selectionObject, bool multiSelection, object[] nodeTypes, object[] sharedData)
        {
            SelectionObject = selectionObject;
        }

        /// <summary>Nothing is selected any more: the selection object and its display name go.</summary>
        public void Clear()
        {
            SelectionObject = null;
            DisplayName = null;
        }
    }
}
