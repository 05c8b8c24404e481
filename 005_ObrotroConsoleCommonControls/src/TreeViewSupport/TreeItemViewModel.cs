using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Obrotro.Console.Common;

namespace Obrotro.Console.CommonControls.TreeViewSupport
{
    /// <summary>
    /// View model that is used and wrapped by control behaviors in TreeView, TreeViewItem or
    /// other item types used within a tree view
    /// </summary>
    public abstract class TreeItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Guards Dispose so the event is only signalled and closed once.
        /// </summary>
        private bool _disposed;

        private readonly ObservableCollection<TreeItemViewModel> _children;
        private readonly ListCollectionView _childrenView;
        private readonly ManualResetEvent _expansionCompleteEvent = new ManualResetEvent(false);

        /// <summary>
        /// Creates a new node with an item style.
        /// </summary>
        /// <param name="itemStyle">The item style.</param>
        protected TreeItemViewModel(TreeViewItemStyle itemStyle)
        {
            // _children must be assigned before the view is built, because Children returns this
            // field and the view wraps that same collection.
            _children = new ObservableCollection<TreeItemViewModel>();
            _children.CollectionChanged += ChildrenCollectionChanged;
            _childrenView = new ListCollectionView(Children);

            // update the checkbox command when switching behavior type
            this.RegisterOnPropertyChangedHandler(() => CheckBehavior, SetChangeCheckBoxCommand);
            // Copies the current HasCheckBox so the two start in step; later changes flow through
            // the handler registered below.
            CheckBoxEnabled = HasCheckBox;

            // register property events to forward IsExpanded to events
            this.RegisterOnPropertyChangedHandler(() => IsExpanded, () =>
            {
                // IsExpandedChanged fires on every change, Expanded only when the node becomes
                // expanded.
                FireEvent(IsExpandedChanged);
                if (IsExpanded)
                    FireEvent(Expanded);
            });

            // register property events when parent has changed
            this.RegisterOnPropertyChangedHandler(() => Parent, () =>
            {

                // With inheritance on, only this node's own state changes: it takes the new
                // parent's state, and a removed node (Parent null) becomes unchecked. With
                // inheritance off, the ancestors' enabled and checked states are recomputed
                // instead.
                if (InheritParentCheckedStateOnAdd)
                {
                    // when adding a child, inherit the checked state from the parent.
                    // this is not done on the root for instance, or in the case of added children
                    // because adding children when the node is not already in the hierarchy
                    // should not cause the checked state to change.
                    SetIsChecked(Parent != null && Parent.IsChecked == true);
                }
                else
                {
                    // on other changes, update the parent (as we've been added or removed)
                    UpdateParent();
                }
            });
  
            this.RegisterOnPropertyChangedHandler(() => HasCheckBox, () => CheckBoxEnabled = HasCheckBox);

            // when enabling the checkbox, make the box visible
            this.LinkDependentProperty(() => HasCheckBox,()=>CheckBoxVisibility);

            // IsChecked was changed, so update the visuals for it
            IsCheckedChangedViaProperty += (s, e) =>
            {
                // Order matters: set this node, push the value down to enabled descendants, then
                // recompute each ancestor from its children.
                SetIsChecked(IsChecked);
                SetChildrenChecked(this, IsChecked);
                UpdateParentChecked();
            };

            // if selected, expand the parents
            Selected += (s, e) => ExpandParents();

            // when our enabled state changes, update the parent
            IsEnabledChanged +=
                (s, e) =>
                    {
                        // IsEnabled feeds NodeEnabled, which the ancestors read when computing
                        // their checked and enabled state.
                        UpdateParent();
                    };

            // when our checkbox is enabled or disabled, need to update the parent.  We
            // do not rely on IsEnabled alone because there may be items we can't select
            // based on logic (e.g. can only select machine groups with Machine DC)
            this.RegisterOnPropertyChangedHandler(()=>CheckBoxEnabled,UpdateParent);

            // default new children/parents to inherit the checked state from the parent
            InheritParentCheckedStateOnAdd = true;

            // default behavior for new items is checkbox
            CheckBehavior = CheckBehaviorType.CheckBox;

            // set the change checkbox command to an appropriate implementation
            SetChangeCheckBoxCommand();

            ItemStyle = itemStyle;
            IsSelectable = true;
        }
        /// <summary>
        /// Constructor for TreeViewItemViewModel
        /// </summary>
        protected TreeItemViewModel()
            : this(TreeViewItemStyle.Normal)
        {
        }

        /// <summary>
        /// Finds a command to change the IsChecked of the item, because the implementation for
        /// check boxes differs from checkbox with 3 states, and radio buttons
        /// </summary>
        private void SetChangeCheckBoxCommand()
        {
            // For CheckBox, false becomes true, while true and null (indeterminate) both become
            // false. Any other behaviour can only set the box to true, so a click never unchecks
            // it.
            ChangeCheckBoxCommand = CheckBehavior.Equals(CheckBehaviorType.CheckBox)
                                        ? NewSimpleCommand(
                                            () => IsChecked = IsChecked == false)
                                        : NewSimpleCommand(() => IsChecked = true);
        }

        /// <summary>
        /// Fires on collection changed event for children
        /// </summary>
        private void ChildrenCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Keeps each child's Parent in step with its membership in Children, which in turn
            // triggers the Parent handler.
            switch ( e.Action )
            {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        foreach (TreeItemViewModel addedItem in e.NewItems)
                        {
                            addedItem.Parent = this;
                        }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (TreeItemViewModel removedItem in e.OldItems)
                    {
                        removedItem.Parent = null;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    foreach (TreeItemViewModel addedItem in e.NewItems)
                    {
                        addedItem.Parent = this;
                    }
                    foreach (TreeItemViewModel removedItem in e.OldItems)
                    {
                        removedItem.Parent = null;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // ObservableCollection reports Clear as Reset with no OldItems, so this loop
                    // runs only when the source supplies them.
                    if (e.OldItems != null)
                    {
                        foreach (TreeItemViewModel removedItem in e.OldItems)
                        {
                            removedItem.Parent = null;
                        }
                    }
                    break;
                // A move keeps the same parent, so nothing changes.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                default:
                    // Any other action value throws.
                    throw new InvalidOperationException("CollectionChanged action not reqinsed");
            }
        


        }

        /// <summary>
        /// Option to prevent object from being selected. Defaults to true.
        /// </summary>
        public bool IsSelectable
        {
            [DebuggerStepThrough]
            get { return PropertyBag.GetAuto<bool>(); }
            set { PropertyBag.SetAuto(value); }
        }

        /// <summary>
        /// User-visible reason that node cannot be selected.
        /// </summary>
        [Localizable(true)]
        public string NotSelectableReason
        {
            [DebuggerStepThrough]
            get { return PropertyBag.GetAuto<string>(); }
            set { PropertyBag.SetAuto(value); }
        }

        /// <summary>
        /// If true, the node is expanded.
        /// </summary>
        public bool IsExpanded
        {
            [DebuggerStepThrough]
            get { return PropertyBag.GetAuto<bool>(); }
            set { PropertyBag.SetAuto(value); }
        }

        /// <summary>
        /// If true, the node is expanding.
        /// </summary>
        public bool IsExpanding
        {
            [DebuggerStepThrough]
            get { return PropertyBag.GetAuto<bool>(); }
            // Only StartExpanding and FinishExpanding change this.
            private set { PropertyBag.SetAuto(value); }
        }

        /// <summary>
        /// Current behavior of the check box, which could be a normal checkbox, or a three state
        /// checkbox auto-updating based on child items.
        /// </summary>
        public CheckBehaviorType CheckBehavior
        {
            [DebuggerStepThrough]
            get { return PropertyBag.GetAuto<CheckBehaviorType>(); }
            set { PropertyBag.SetAuto(value); }
        }

        /// <summary>
        /// If true, the checkbox is visible
        /// </summary>
        public Visibility CheckBoxVisibility
        {
            get
            {
                // Collapsed rather than Hidden, so a node without a box takes no space for it.
                return HasCheckBox ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// If true, the checkbox is enabled.  This is false if HasCheckBox is false.  It also
        /// might be false based on other rules (such as if no items can be selected)
        /// </summary>
        public bool CheckBoxEnabled
        {
            [DebuggerStepThrough]
            get { return PropertyBag.GetAuto<bool>(); }
            set { PropertyBag.SetAuto(value); }
        }

        /// <summary>
        /// If true, the checkbox is visible.
        /// </summary>
        public bool HasCheckBox
        {
            [DebuggerStepThrough]
            get { return PropertyBag.GetAuto<bool>(); }
            set { PropertyBag.SetAuto(value); }
        }

        /// <summary>
        /// Gets the command that switches the IsChecked value of this object, used for the
        /// checkbox if applicable
        /// </summary>
        public ICommand ChangeCheckBoxCommand { get; private set; }

        /// <summary>
        /// Gets the parent node.
        /// </summary>
        public TreeItemViewModel Parent
        {
            [DebuggerStepThrough]
            get { return PropertyBag.GetAuto<TreeItemViewModel>(); }
            // Set by ChildrenCollectionChanged when the node is added to or removed from a
            // Children collection.
            internal set { PropertyBag.SetAuto(value); }
        }

        /// <summary>
        /// Gets the list of child nodes.
        /// </summary>
        public ObservableCollection<TreeItemViewModel> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Gets the view of the collection of child nodes.
        /// </summary>
        public ListCollectionView ChildrenView
        {
            get { return _childrenView; }
        }

        /// <summary>
        /// Gets the visibility of the expander.
        /// </summary>
        public Visibility ExpanderVisibility { get; protected set; }

        /// <summary>
        /// The item style
        /// </summary>
        public TreeViewItemStyle ItemStyle { get; private set; }

        /// <summary>
        /// After attachign this, and before the parent is set., set this to false to avoid inheriting
        /// the state when the item is added to the parent.  This is used so that when adding items
        /// to the tree, the tree checkbox doesn't flip.
        /// </summary>
        bool InheritParentCheckedStateOnAdd { get; set; }

        /// <summary>
        /// If true, then this node should be considered for the checked state.
        /// This is important because the logic should not factor in nodes that
        /// are disabled.
        /// </summary>
        bool NodeEnabled { get { return IsEnabled && (!HasCheckBox || CheckBoxEnabled); } }

        /// <summary>
        /// Sets the check state of all children recursively to the indicated value
        /// </summary>
        private static void SetChildrenChecked(TreeItemViewModel parent, bool? value)
        {
            // set the children's checked state, and children's 
            foreach (TreeItemViewModel child in parent.Children.Where(child => child.NodeEnabled))
            {
                // Depth first. A disabled child is skipped together with its whole subtree, so its
                // descendants keep their state.
                child.SetIsChecked(value);
                SetChildrenChecked(child, value);
            }
        }

        /// <summary>
        /// Updates the parent checked state and enabled state to match what
        /// the logic says it should be.
        /// </summary>
        private void UpdateParent()
        {
            // Enabled states go first, because setting a parent's CheckBoxEnabled changes its
            // NodeEnabled, and the grandparent's checked state reads that.
            UpdateParentEnabled();
            UpdateParentChecked();
        }

        /// <summary>
        /// Updates the parent checked state to what it should be based on
        /// this state
        /// </summary>
        private void UpdateParentChecked()
        {
            // update parent's ischecked state
            for (var parent = Parent; parent != null; parent = parent.Parent)
            {
                // Only enabled children count. A null child counts against both "all checked" and
                // "all unchecked".
                bool allChecked =
                    !parent.Children.Any(
                        c => c.NodeEnabled && c.IsChecked != true);
                bool allUnchecked =
                    !parent.Children.Any(
                        c => c.NodeEnabled && (c.IsChecked == true || c.IsChecked == null));

                // Example with enabled children true and false: neither test holds, so the parent
                // is null. With true and true, plus a disabled child at false: true.
                bool? parentsNewState =
                    parent.Children.AnyAndAll(c => c.NodeEnabled == false)
                        ? false
                        : allChecked
                              ? true
                              : allUnchecked
                                    ? (bool?) false
                                    : null;

                // The loop then moves up, so each ancestor is computed from the state just set
                // below it.
                parent.SetIsChecked(parentsNewState);
            }
        }

        /// <summary>
        /// Updates the parent enabled states to reflect the new node status
        /// </summary>
        private void UpdateParentEnabled()
        {
            // go through all the way up hierarchy tree to root updating each nodes enabled state
            for (var parent = Parent; parent != null; parent = parent.Parent)
            {
                // A parent's box stays enabled while at least one child counts; with no children
                // it is disabled.
                parent.CheckBoxEnabled = parent.Children.Any(c => c.NodeEnabled);
            }
        }

        /// <summary>
        /// Expands all parent items, so that this item can be selected programmatically off
        /// the screen
        /// </summary>
        private void ExpandParents()
        {
            // expand all the parents, programmatically
            for (var parent = Parent; parent != null; parent = parent.Parent)
                parent.IsExpanded = true;
        }

        /// <summary>
        /// True only when the placeholder is the single child; a placeholder among other children
        /// does not count.
        /// </summary>
        internal bool HasPlaceholder { get { return (Children.Count == 1 && Children[0] is ExpandingPlaceholder); } }

        /// <summary>
        /// Starts expanding.
        /// </summary>
        public void StartExpanding()
        {
            CheckDisposed();
            IsExpanding = true;
        }

        /// <summary>
        /// Finishes expanding.
        /// </summary>
        public void FinishExpanding()
        {
            CheckDisposed();
            IsExpanding = false;
            // The event is manual-reset and this class never resets it, so once signalled, every
            // later wait returns at once.
            _expansionCompleteEvent.Set();
        }

        /// <summary>
        /// Fires when IsExpanded has changed.
        /// </summary>
        public event EventHandler IsExpandedChanged;

        /// <summary>
        /// Fires when Node has been expanded.
        /// </summary>
        public event EventHandler Expanded;

        /// <summary>
        /// Waits until expanding has completed.
        /// </summary>
        public void WaitForExpandComplete()
        {
            CheckDisposed();
            // Blocks the calling thread until FinishExpanding or Dispose signals. Calling it on
            // the thread that has to run FinishExpanding would block forever.
            _expansionCompleteEvent.WaitOne();
        }

        /// <summary>
        /// Adds the child, but suppresses the inheriting of checked state on the add.
        /// Used when we don't want adding children to change the parents check state,
        /// such as when repopulating child items before expanding
        /// </summary>
        /// <param name="child">The child.</param>
        protected void AddChildWithoutInheritingParentState(TreeItemViewModel child)
        {
            // Throws unless called on the dispatcher thread. Add raises CollectionChanged
            // synchronously, so the Parent handler runs while the flag is false. If Add throws,
            // the flag stays false.
            Dispatcher.VerifyAccess();
            child.InheritParentCheckedStateOnAdd = false;
            Children.Add(child);
            child.InheritParentCheckedStateOnAdd = true;
        }

        /// <summary>
        /// Disposes the object, optionally freeing managed resources as well.
        /// </summary>
        /// <param name="disposing">If true, free managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Signals before closing so threads blocked in WaitForExpandComplete are
                    // released rather than left waiting on a closed handle.
                    _expansionCompleteEvent.Set();
                    _expansionCompleteEvent.Close();
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }
    }

}
