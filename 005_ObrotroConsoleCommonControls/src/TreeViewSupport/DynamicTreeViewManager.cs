using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Obrotro.Console.Common;
using Obrotro.Console.CommonControls.Properties;
using Microsoft.Practices.Unity;

namespace Obrotro.Console.CommonControls.TreeViewSupport
{
    /// <summary>
    /// Provides support for dynamically showing and updating treeviews (placeholders, dynamic objects etc)
    /// </summary>
    public sealed class DynamicTreeViewManager : IDisposable
    {
        /// <summary>
        /// Raised only when HasCheckedItems actually flips, on the dispatcher thread since
        /// UpdateHasCheckedItems verifies access there.
        /// </summary>
        public event EventHandler HasCheckedItemsChanged;

        // Stopped indicates that dynamic expansion is off, and the treeitems to be dynamic should not be expanded
        private bool _stopped = true;

        // What to expand now is a hashset of types that should be expanded immediately, names are probably deteremined by the provide
        private readonly HashSet<Type> _expandNowTypes = new HashSet<Type>();

        // What to expand later is a dicitonary of types->delegate to expand that type later, names are probably deteremined by the provide
        private readonly IDictionary<Type, Func<object, IEnumerable>> _expanders = new Dictionary<Type, Func<object, IEnumerable>>();

        private readonly IList<TreeItemViewModel> _targetList;

        private readonly Dispatcher _dispatcher;

        // Called to generate the root, should not be called on the dispatcher thread but may be checked with verifyaccess
        private Func<IEnumerable> _objectProvider;
        // Called to generate view models, happens in dispatcher thread
        private Func<object, TreeItemViewModel> _viewModelConverter;

        private Workers _workers;

        /// <summary>
        /// Starts signalled so a manager that never started does not block; Start resets it and the
        /// root worker's completion callback sets it again.
        /// </summary>
        private ManualResetEvent _rootExpansionComplete = new ManualResetEvent(true);

        private bool _hasCheckedItems;

        private bool _isDisposed;
        /// <summary>
        /// Guards _isDisposed so a worker completion callback cannot run while Dispose is closing
        /// the wait handle.
        /// </summary>
        private readonly object _disposalLock = new object();

        /// <summary>
        /// Creates a new DVS
        /// </summary>
        /// <param name="container"></param>
        /// <param name="targetList"></param>
        /// <param name="objectProvider"></param>
        public DynamicTreeViewManager(IUnityContainer container, IList<TreeItemViewModel> targetList, Func<IEnumerable> objectProvider)
        {
            if (targetList == null)
            {
                throw new ArgumentNullException("targetList");
            }

            // The dispatcher comes from the container, so every VerifyAccess and Invoke below
            // targets that thread, not the one constructing the manager.
            _dispatcher = container.Resolve<Dispatcher>();
            // Goes through the setter, so a null provider throws here and the call must be made on
            // the dispatcher thread.
            ObjectProvider = objectProvider;

            _targetList = targetList;
        }

        /// <summary>
        /// Provides a function that returns the root level object(s) for the DVS
        /// </summary>
        public Func<IEnumerable> ObjectProvider
        {
            get { return _objectProvider; }
            set
            {
                CheckDisposed();
                _dispatcher.VerifyAccess();
                // Workers capture the provider and converter when they run, so swapping them
                // mid-run would mix results from two sources.
                if (!_stopped)
                {
                    throw new InvalidOperationException("ObjectProvider cannot be changed while runnning");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                _objectProvider = value;
            }
        }

        /// <summary>
        /// Provides a function for converting the results from the ObjectProvider or child objects to TreeItemViewModels
        /// </summary>
        public Func<object, TreeItemViewModel> ViewModelConverter
        {
            get { return _viewModelConverter; }
            set
            {
                CheckDisposed();
                _dispatcher.VerifyAccess();
                if (!_stopped)
                {
                    throw new InvalidOperationException("ViewModelConverter cannot be changed while runnning");
                }

                _viewModelConverter = value;
            }
        }

        /// <summary>
        /// Returns whether the DVS is running
        /// </summary>
        public bool IsRunning
        {
            get { return _stopped == false; }
        }

        /// <summary>
        /// Returns whether any top items in the tree have a check status that is not false (true or null)
        /// </summary>
        public bool HasCheckedItems 
        { 
            get
            {
                return _hasCheckedItems;
            }

            private set
            {
                if (_hasCheckedItems == value)
                {
                    return;
                }

                _hasCheckedItems = value;
                OnHasCheckedItemsChanged();
            }
        }


        /// <summary>
        /// Core method for adding extension types, either you provide an expander (func) and dynamic hierachy
        /// </summary>
        /// <param name="type"></param>
        /// <param name="expander"></param>
        /// <param name="expandImmediately"></param>
        private void AddExpander(Type type, Func<object, IEnumerable> expander, bool expandImmediately)
        {
            if (_stopped == false)
            {
                throw new InvalidOperationException("Cannot add expanders while running");
            }

            if (type == null)
            {
                throw new ArgumentException("type cannot be NULL", "type");
            }

            if (expander == null)
            {
                throw new ArgumentException("expander cannot be NULL", "expander");
            }

            // Dictionary.Add throws on a duplicate type; remove the old expander first to replace
            // it.
            _expanders.Add(type, expander);

            if (expandImmediately)
            {
                _expandNowTypes.Add(type);
            }
        }

        /// <summary>
        /// Clears the expanders, can only be used when dynamic support is not running
        /// </summary>
        public void ClearExpanders()
        {
            CheckDisposed();
            _dispatcher.VerifyAccess();

            if (_stopped == false)
            {
                throw new InvalidOperationException("Cannot clear expanders while running");
            }
            _expanders.Clear();
            _expandNowTypes.Clear();
        }

        /// <summary>
        /// Adds an expander for a dynamic object type TO BE USED BY INTERNAL VIEWMODELS ONLY
        /// </summary>
        /// <param name="expander"></param>
        /// <param name="expandImmediately"></param>
        public void AddExpander<T>(Func<T, IEnumerable> expander, bool expandImmediately)
        {
            CheckDisposed();
            _dispatcher.VerifyAccess();

            // The cast throws InvalidCastException inside the worker if the lookup ever hands over
            // an object not of type T.
            AddExpander(typeof(T), o => expander((T)o), expandImmediately);
        }

        /// <summary>
        /// Removes the expander for the given type, can only be used when dynamic support is not running
        /// </summary>
        /// <param name="type"></param>
        public void RemoveExpander(Type type)
        {
            CheckDisposed();
            _dispatcher.VerifyAccess();

            if (_stopped == false)
            {
                throw new InvalidOperationException("Cannot remove expanders while running");
            }

            _expanders.Remove(type);
            if (_expandNowTypes.Contains(type))
            {
                _expandNowTypes.Remove(type);
            }
        }

        /// <summary>
        /// Starts dynamic tree view support
        /// </summary>
        public void Start()
        {
            CheckDisposed();
            _dispatcher.VerifyAccess();
            if (_stopped == false)
            {
                throw new InvalidOperationException("DynamicTreeviewSupport already started");
            }

            // Cleared before the list is reset so that UpdateHasCheckedItems at the end is not
            // skipped.
            _stopped = false;
            ClearTargetList();

            var placeholder = new ExpandingPlaceholder();
            // The root placeholder is shown until the root worker replaces the whole list, since
            // AddNodesToTree clears the target collection first.
            _targetList.Add(placeholder);

            _rootExpansionComplete.Reset();
            _workers = new Workers(this);
            // The root has no node object, so the provider is passed as an expander that ignores
            // its argument; completion releases any TraverseTree waiting on the root.
            _workers.RunExpandNodeWorker(_targetList, o => _objectProvider(), () => _rootExpansionComplete.Set());
            
            UpdateHasCheckedItems();
        }

        private void ClearTargetList()
        {
            foreach (var item in _targetList)
            {
                // Unhooked before clearing so removed items no longer drive HasCheckedItems.
                item.IsCheckedChanged -= this.TreeItemCheckedChanged;
            }

            _targetList.Clear();
        }

        /// <summary>
        /// Stops dynamic tree view support
        /// </summary>
        public void Stop()
        {
            CheckDisposed();
            _dispatcher.VerifyAccess();
            _stopped = true;
            // Running workers still finish their background fetch, but their results are dropped
            // because the Workers flag is set.
            _workers.Stop();
            _workers = null;
            ClearTargetList();
        }

        /// <summary>
        /// Visits all nodes of the tree, sends out events for each item
        /// 
        /// This command may block for a long time (it expands the whole tree)
        /// This call may NOT be made from the dispatcher thread
        /// </summary>
        /// <param name="visitor"></param>
        public void TraverseTree(EventHandler<TreeVisitorEventArgs> visitor)
        {
            if (visitor == null)
            {
                throw new ArgumentNullException("visitor");
            }

            // Traversal blocks on wait handles and on Invoke back to the dispatcher, so calling it
            // from that thread would deadlock.
            if (_dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("TraverseTree should not be called from the DispatcherThread as it will lock up the UI");
            }

            TraverseTree(_targetList, visitor);
        }

        /// <summary>
        /// Visits all tree items which have Checked makred
        /// 
        /// This command may block for a long time (it expands the whole tree)
        /// This call may NOT be made from the dispatcher thread
        /// </summary>
        /// <param name="visitor"></param>
        public void TraverseCheckedItems(EventHandler<TreeVisitorEventArgs> visitor)
        {
            TraverseTree((s, e)=>
                             {
                                 const bool goodCheckedState = true;
                                 // A fully checked item gets the caller's visitor with
                                 // VisitChildren defaulting to true; the caller can narrow or
                                 // abort.
                                 if (e.Item.IsChecked != null && e.Item.IsChecked.Value == goodCheckedState)
                                 {
                                     var newe = new TreeVisitorEventArgs(e.Item) { VisitChildren = true };
                                     visitor(this, newe);
                                     e.VisitChildren = newe.VisitChildren;
                                     e.Abort = newe.Abort;
                                 }
                                 else
                                 {
                                     // Only partially checked items are drilled into
                                     e.VisitChildren = (e.Item.IsChecked == null);
                                 }
                             });
        }

        private void ExpandTreeNode(object sender, EventArgs e)
        {
            this._dispatcher.VerifyAccess();
            ExpandNode((TreeItemViewModel)sender);
        }

        private void ExpandNode(TreeItemViewModel expandingNode)
        {
            this._dispatcher.VerifyAccess();
            if (!expandingNode.HasPlaceholder)
            {
                return;
            }

            if (expandingNode.IsExpanding)
            {
                // Expanded is unhooked when expansion starts, so a second call while expanding
                // means the handler was left attached.
                throw new InvalidOperationException("Event handler called when it should have been deregistered");
            }

            // Marks the node before starting the worker so TraverseTree can wait on it through
            // WaitForExpandComplete.
            expandingNode.StartExpanding();
            expandingNode.Expanded -= ExpandTreeNode;
            _workers.RunExpandNodeWorker(expandingNode.Children, expandingNode, null);
        }
        
        private TreeItemViewModel ConvertToViewModel(object model)
        {
            var viewModel = model;

            if (_viewModelConverter != null)
            {
               // The converter must run on the dispatcher thread because it creates view models,
               // while this method is called from worker threads.
               _dispatcher.Invoke(new Action(() => viewModel = _viewModelConverter(model)));
            }
            
            // Anything the converter does not turn into a TreeItemViewModel yields null and is
            // skipped by the caller.
            return viewModel as TreeItemViewModel;
        }

        private bool IsExpandableNode(object obj)
        {
            return (obj is IDynamicChildProvider) || _expanders.ContainsKey(obj.GetType());
        }

        private bool IsExpandNowNode(object obj)
        {
            return _expandNowTypes.Contains(obj.GetType());
        }

        private Func<object, IEnumerable> GetNodeExpander(object nodeObjectToExpand)
        {
            var type = nodeObjectToExpand.GetType();
            // A registered expander wins over IDynamicChildProvider when a type has both.
            if (_expanders.ContainsKey(type))
            {
                return _expanders[type];
            }

            var childProvider = nodeObjectToExpand as IDynamicChildProvider;
            if (childProvider != null)
            {
                return o => childProvider.GetChildren();
            }

            throw new InvalidOperationException("Attempting to expand an object for which an expander is not available");
        }

        private void TraverseTree(IEnumerable<TreeItemViewModel> list, EventHandler<TreeVisitorEventArgs> visitor)
        {
            if (_stopped)
            {
                throw new InvalidOperationException("TraverseTree cannot be used when DynamicTreeviewSupport is stopped");
            }

            // Children of the root only exist after the root worker completes, so the walk waits
            // for it first.
            _rootExpansionComplete.WaitOne();

            // Dispose sets the event to wake waiters, so a woken traversal must check for disposal
            // before touching anything.
            if (_isDisposed)
            {
                return;
            }

            foreach (var item in list)
            {
                var currentItem = item;
                var visitChildren = false;
                var abort = false;

                _dispatcher.Invoke(new Action(() =>
                                                  {
                                                      var newe = new TreeVisitorEventArgs(currentItem);
                                                      visitor(this, newe);
                                                      // Disposal during the visitor also ends the walk, as
                                                      // the workers and wait handle are gone.
                                                      abort = newe.Abort || _isDisposed;
                                                      if (abort)
                                                      {
                                                          return;
                                                      }
                                                      visitChildren = newe.VisitChildren;

                                                      if (visitChildren && currentItem.HasPlaceholder)
                                                      {
                                                          // The traversal starts the expansion itself, so the
                                                          // user-expand handler is removed to keep ExpandNode
                                                          // from starting it twice.
                                                          currentItem.Expanded -= ExpandTreeNode;
                                                          currentItem.StartExpanding();
                                                          _workers.RunExpandNodeWorker(currentItem.Children, currentItem, null);
                                                      }
                                                  }));


                if (abort)
                {
                    return;
                }

                // Runs off the dispatcher thread, so blocking here lets the worker's completion
                // post children back.
                if (currentItem.IsExpanding)
                {
                    currentItem.WaitForExpandComplete();
                }

                if (visitChildren && currentItem.Children.Count > 0)
                {
                    TraverseTree(currentItem.Children, visitor);
                }
            }
        }

        /// <summary>
        /// Gets a list of view models for the children of an object
        /// 
        /// May return an empty list
        /// May cause an expansion on node objects which had the "expand immediately" property set
        /// </summary>
        /// <param name="nodeObjectToExpand"></param>
        /// <param name="expander"></param>
        /// <returns></returns>
        private IEnumerable<TreeItemViewModel> GetChildrenForObject(TreeItemViewModel nodeObjectToExpand, Func<object, IEnumerable> expander)
        {
            // Root calls pass an explicit expander; node calls pass null and look the expander up
            // by the node's runtime type.
            var expanderFunc = expander ?? GetNodeExpander(nodeObjectToExpand);

            IEnumerable results;

            try
            {
                results = expanderFunc(nodeObjectToExpand);
            }
            catch (Exception e)
            {
                // A failing expander becomes a single error child instead of failing the worker,
                // so the node still finishes expanding.
                var message = ExceptionHelper.GetFriendlyExceptionMessage(e);
                
                // Marshal to dispatcher thread and create children that describe the error
                IList<TreeItemViewModel> errorChildren = new List<TreeItemViewModel>();
                _dispatcher.Invoke(new Action(() => errorChildren.Add(
                    new ErrorTreeItemViewModel(message))
                    ));

                return errorChildren;
            }

            if (results == null)
            {
                // Null results reach AddNodesToTree, which then leaves the collection empty and
                // still finishes the parent.
                return null;
            }

            var resultList = new List<TreeItemViewModel>();

            foreach (var result in results)
            {
                var model = ConvertToViewModel(result);

                if (model != null)
                {
                    if (IsExpandNowNode(model))
                    {
                        // Expand-now nodes are filled recursively on this worker thread, so deep
                        // expand-now chains are fetched before the parent's list returns.
                        var grandchildren = GetChildrenForObject(model, null);
                        _dispatcher.Invoke(new Action(() => AddNodesToTree(model, model.Children, grandchildren)));
                    }

                    resultList.Add(model);
                }
            }

            return resultList;
        }
        
        private void AddNodesToTree(TreeItemViewModel parent, ICollection<TreeItemViewModel> collectionToAddTo, IEnumerable<TreeItemViewModel> nodesToAdd)
        {
            this._dispatcher.VerifyAccess();
            // Clearing first removes the placeholder the node was showing.
            collectionToAddTo.Clear();
            if (nodesToAdd != null)
            {
                foreach (var node in nodesToAdd)
                {
                    // In the base case the collection to add is the target list and all nodes have state relevant to checking enabled
                    if (collectionToAddTo == _targetList)
                    {
                        node.IsCheckedChanged += TreeItemCheckedChanged;
                    }

                    // We do the check here, as while a node might normally be "later expand" we might have decided to expand it now
                    if (IsExpandableNode(node) == true && IsExpandNowNode(node) == false)
                    {
                        node.Expanded += ExpandTreeNode;
                        var placeholder = new ExpandingPlaceholder { Parent = node };
                        node.Children.Add(placeholder);
                    }
                    collectionToAddTo.Add(node);
                }
            }
            if (parent != null)
            {
                // Called last so waiters on WaitForExpandComplete see the finished children.
                parent.FinishExpanding();
            }
        }

        private void UpdateHasCheckedItems()
        {
            _dispatcher.VerifyAccess();
            if (_stopped)
            {
                return;
            }

            // Partially checked (null) counts as checked, so HasCheckedItems is true if any top
            // item is not plainly false.
            HasCheckedItems = _targetList.Any(t => t.IsChecked != false);
        }

        private void TreeItemCheckedChanged(object sender, EventArgs e)
        {
            UpdateHasCheckedItems();
        }

        private void OnHasCheckedItemsChanged()
        {
            if (HasCheckedItemsChanged != null)
            {
                HasCheckedItemsChanged(this, EventArgs.Empty);
            }
        }

        #region Worker
        class Workers
        {
            private readonly DynamicTreeViewManager _owner;

            private readonly HashSet<BackgroundWorker> _bgWorkers = new HashSet<BackgroundWorker>();

            /// <summary>
            /// Volatile because Stop is called on the dispatcher thread while completion handlers
            /// read it.
            /// </summary>
            private volatile bool _stopped;

            public Workers(DynamicTreeViewManager owner)
            {
                _owner = owner;
            }

            public void Stop()
            {
                _stopped = true;
            }

            public void RunExpandNodeWorker(ICollection<TreeItemViewModel> collection, TreeItemViewModel nodeObjectToExpand, Action completionCallback)
            {
                RunExpandNodeWorker(collection, nodeObjectToExpand, null, completionCallback);
            }

            public void RunExpandNodeWorker(ICollection<TreeItemViewModel> collection, Func<object, IEnumerable> expander, Action completionCallback)
            {
                RunExpandNodeWorker(collection, null, expander, completionCallback);
            }

            /// <summary>
            /// Workker method to get items for a specific node object
            /// Side effects, as it requests items from objects with IDynamicNodeObject
            /// This runs the expansion in a background thread, allowing other expansions to proceed at the same time
            /// </summary>
            private void RunExpandNodeWorker(ICollection<TreeItemViewModel> collection, TreeItemViewModel nodeObjectToExpand, Func<object, IEnumerable> expander, Action completionCallback)
            {
                // Exactly one of node or expander must be given; the root uses an expander, child
                // nodes use the node.
                if (nodeObjectToExpand == null && expander == null)
                {
                    throw new ArgumentException("both nodeObjectToExpand and expander were null, one must be provided");
                }

                if (nodeObjectToExpand != null && expander != null)
                {
                    throw new InvalidOperationException("RunExpandNodeWorker cannot use both nodeObjectToExpand and expander at the same time");
                }

                // Once stopped no new workers start, even from traversals still in progress.
                if (_stopped)
                {
                    return;
                }
                var worker = new BackgroundWorker();
                _bgWorkers.Add(worker);
                // Runs on a thread-pool thread, so GetChildrenForObject must marshal all
                // view-model work to the dispatcher.
                worker.DoWork += (dws, dwe) => dwe.Result = _owner.GetChildrenForObject(nodeObjectToExpand, expander);
                // BackgroundWorker raises completion on the thread that started it, which here is
                // the dispatcher, as AddNodesToTree requires.
                worker.RunWorkerCompleted += (rwcs, rwce) =>
                                                 {
                                                     _bgWorkers.Remove((BackgroundWorker)rwcs);
                                                     // After Stop the target list was already cleared, so
                                                     // late results are not added to it.
                                                     if (!_stopped)
                                                     {
                                                         _owner.AddNodesToTree(nodeObjectToExpand, collection, (IEnumerable<TreeItemViewModel>)rwce.Result);
                                                     }

                                                     lock (_owner._disposalLock)
                                                     {
                                                         if (_owner._isDisposed)
                                                         {
                                                             return;
                                                         }

                                                         if (completionCallback != null)
                                                         {
                                                             completionCallback();
                                                         }
                                                     }
                                                 };

                worker.RunWorkerAsync();
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            lock (_disposalLock)
            {
                if (_isDisposed)
                {
                    return;
                }
                
                if (_stopped == false)
                {
                    // Stop runs before _isDisposed is set because Stop itself calls CheckDisposed.
                    Stop();
                }
                _isDisposed = true;
                // Set before closing so any TraverseTree blocked in WaitOne wakes and sees the
                // disposed flag.
                _rootExpansionComplete.Set();

                _rootExpansionComplete.Close();
                _rootExpansionComplete = null; 
            }
        }

        private void CheckDisposed()
        {
            lock (_disposalLock)
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(ToString());
                }
            }
        }
        #endregion
    }
}
