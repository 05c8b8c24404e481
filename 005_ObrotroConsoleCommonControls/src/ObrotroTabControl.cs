/*
 * Lets a tab control be filled from a bound list and lets a validator veto tab changes. When
 * DirectTabItems is set and the control has loaded, a CollectionSynchronizer mirrors that list
 * into Items, wrapping each object in a TabItem from CreateTabItem. Each selection change after
 * load is first reverted, then passed to TabValidator on the dispatcher, and reapplied only if the
 * validator accepts it. Changes to the Items collection and to each tab's IsEnabled trigger a
 * recount into EnabledItemsCount. Dispose releases the synchronizer.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Obrotro.Console.CommonControls.ListSynchronizer;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// Implements IDisposable so the CollectionSynchronizer created for DirectTabItems can be
    /// released by Dispose.
    /// </summary>
    public class ObrotroTabControl : TabControl, IDisposable
    {
        #region Variables
        /// <summary>
        /// Null until the control has loaded with DirectTabItems set. It is stopped and cleared
        /// whenever DirectTabItems changes.
        /// </summary>
        private CollectionSynchronizer _collectionSynchronizer = null;

        /// <summary>
        /// True while the code itself assigns SelectedIndex, so OnSelectionChanged does not start
        /// another validation round for those assignments.
        /// </summary>
        private bool _updatingSelection;

        /// <summary>
        /// Index of the last tab the validator accepted; it starts at 0 and changes only when
        /// ValidateTab returns true.
        /// </summary>
        private int _currentTab;

        /// <summary>
        /// Set by the first Loaded event. Until then DirectTabItemsChanged does not build a
        /// synchronizer and leaves that to ObrotroTabControlLoaded.
        /// </summary>
        private bool _tabControlLoaded = false;

        private bool _disposed = false;

        /// <summary>
        /// Re-entrancy guard for UpdateTabEnabledItemsCount, so a count started while another is
        /// running returns at once.
        /// </summary>
        private bool _countingEnableVisableTabs;
        #endregion

        #region DependencyProperties
        /// <summary>
        /// Registered with Inherits, so a value set on the tab control flows down to elements
        /// inside it unless they set their own.
        /// </summary>
        public static readonly DependencyProperty ShowSplitterProperty =
            DependencyProperty.RegisterAttached("ShowSplitter", typeof(bool), typeof(ObrotroTabControl),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty DirectTabItemsProperty =
            DependencyProperty.Register("DirectTabItems", typeof(IList), typeof(ObrotroTabControl),
            new UIPropertyMetadata(null, (d, e) =>
            {
                ObrotroTabControl tabControl = d as ObrotroTabControl;
                if (tabControl == null)
                {
                    throw new ArgumentException("d has to be of type ObrotroTabControl", "d");
                }

                // Forwards to the instance method, which rebuilds Items for the new list.
                tabControl.DirectTabItemsChanged(e);
            }));

        /// <summary>
        /// Filled by UpdateTabEnabledItemsCount with the number of items whose Visibility is not
        /// Collapsed; IsEnabled is not part of the count.
        /// </summary>
        public static readonly DependencyProperty EnabledItemsCountProperty =
            DependencyProperty.Register("EnabledItemsCount", typeof(int), typeof(ObrotroTabControl),
            new UIPropertyMetadata(0));

        public static readonly DependencyProperty BindsToIsEnabledProperty =
            DependencyProperty.Register("BindsToIsEnabled", typeof(bool), typeof(ObrotroTabControl),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty HideHeaderPanelIfOneTabProperty =
            DependencyProperty.Register("HideHeaderPanelIfOneTab", typeof(bool), typeof(ObrotroTabControl),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty EnabledVisibleTabCountProperty =
            DependencyProperty.Register("EnabledVisibleTabCount", typeof(int), typeof(ObrotroTabControl),
             new UIPropertyMetadata(0));

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.RegisterAttached("Header", typeof (object), typeof (ObrotroTabControl),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty TabStripBackgroundProperty =
            DependencyProperty.RegisterAttached("TabStripBackground", typeof (FrameworkElement), typeof (ObrotroTabControl),
            new UIPropertyMetadata(null));

        /// <summary>
        /// When null, OnSelectionChanged skips validation and every selection change stands.
        /// </summary>
        public static readonly DependencyProperty TabValidatorProperty =
            DependencyProperty.Register("TabValidator", typeof(ITabValidator), typeof(ObrotroTabControl),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty CurrentTabViewProperty =
            DependencyProperty.Register("CurrentTabView",
                typeof(object),
                typeof(ObrotroTabControl),
                new PropertyMetadata(null));
        #endregion

        #region Functions

        /// <summary>
        /// Initializes a new instance of the <see cref="ObrotroTabControl"/> class.
        /// </summary>
        public ObrotroTabControl() 
        {
            Loaded += ObrotroTabControlLoaded;
            // Hooks the Items collection here so tab items added later get their IsEnabledChanged
            // handler and trigger a recount.
            ListenToItemChanges();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Controls.Primitives.Selector.SelectionChanged"/> event.
        /// </summary>
        /// <param name="e">Arguments associated with the <see cref="E:System.Windows.Controls.Primitives.Selector.SelectionChanged"/> routed event.</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // The base call runs first, so SelectionChanged is raised for the new tab before any
            // revert happens.
            base.OnSelectionChanged(e);

            // Selection changes before load are neither validated nor recorded in _currentTab.
            if (!IsLoaded) return;
                
            if (!_updatingSelection && TabValidator != null)
            {
                int newTab = SelectedIndex;
                // For example, with _currentTab 0 and the user clicking the third tab, newTab is 2
                // and validation of 0 to 2 is queued.
                if (newTab != _currentTab)
                {
                    ResetSelectedTabAndValidate(newTab);
                }
            }
        }

        /// <summary>
        /// Resets the selected tab and validate.
        /// </summary>
        private void ResetSelectedTabAndValidate(int newTab)
        {
            // Queued on the dispatcher instead of being run inside the current selection change.
            Dispatcher.BeginInvoke((Action) (() =>
            {
                _updatingSelection = true;
                // The old tab is put back before the validator runs. The flag around the
                // assignment keeps OnSelectionChanged from validating this revert.
                SelectedIndex = _currentTab;
                _updatingSelection = false;

                // The validator gets the old and new indexes. If it returns false for 0 to 2, tab
                // 0 stays selected and _currentTab stays 0.
                if (TabValidator.ValidateTab(this, new TabValidationEventArgs(_currentTab, newTab)))
                {
                    _currentTab = newTab;

                    _updatingSelection = true;
                    SelectedIndex = newTab;
                    _updatingSelection = false;
                }
            }));
        }

        public static bool GetShowSplitter(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowSplitterProperty);
        }

        public static void SetShowSplitter(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowSplitterProperty, value);
        }

        /// <summary>
        /// Get/set tab items directly.
        /// This exists because the TabControl has been made read only for .NET 4 
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Need to be writable for binding")]
        public System.Collections.IList DirectTabItems 
        { 
            get { return (IList)GetValue(DirectTabItemsProperty); } 
            set { SetValue(DirectTabItemsProperty, value); }
        }

        public int EnabledItemsCount
        {
            get
            {
                return (int)GetValue(EnabledItemsCountProperty);
            }
            set
            {
                SetValue(EnabledItemsCountProperty, value);
            }
        }

        public bool BindsToIsEnabled
        {
            get
            {
                return (bool) GetValue(BindsToIsEnabledProperty);
            }
            set
            {
                SetValue(BindsToIsEnabledProperty, value);
            }
        }

        /// <summary>
        /// Hides the header panel if one tab.
        /// </summary>
        public bool HideHeaderPanelIfOneTab
        {
            get
            {
                return (bool) GetValue(HideHeaderPanelIfOneTabProperty);
            }
            set
            {
                SetValue(HideHeaderPanelIfOneTabProperty, value);
            }
        }

        public static object GetHeader(DependencyObject obj)
        {
            return obj.GetValue(HeaderProperty);
        }

        public static void SetHeader(DependencyObject obj, object value)
        {
            obj.SetValue(HeaderProperty, value);
        }

        public static FrameworkElement GetTabStripBackground(DependencyObject obj)
        {
            return (FrameworkElement)obj.GetValue(TabStripBackgroundProperty);
        }

        public static void SetTabStripBackground(DependencyObject obj, FrameworkElement value)
        {
            obj.SetValue(TabStripBackgroundProperty, value);
        }

        /// <summary>
        /// Tabs the validator.
        /// </summary>
        public ITabValidator TabValidator
        {
            get
            {
                return (ITabValidator)GetValue(TabValidatorProperty);
            }
            set
            {
                SetValue(TabValidatorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the current tab view.
        /// </summary>
        /// <value>The current tab view.</value>
        public object CurrentTabView
        {
            get
            {
                return GetValue(CurrentTabViewProperty);
            }
            
            set
            {
                SetValue(CurrentTabViewProperty, value);
            }
        }

        private void DirectTabItemsChanged(DependencyPropertyChangedEventArgs e)
        {
            // Old tabs are removed before the new list is attached, so items from two lists are
            // never mixed.
            Items.Clear();

            //Had to monitor changes on items to update EnabledItemsCount
            if (e.OldValue != null)
            {
                // Stopping the old synchronizer keeps the previous list from pushing further
                // changes into Items.
                if(_collectionSynchronizer != null)
                {
                    _collectionSynchronizer.Stop();   
                    _collectionSynchronizer = null;
                }
            }

            // Before the first load only the old state is cleared; ObrotroTabControlLoaded creates
            // the synchronizer later.
            if (e.NewValue != null && _tabControlLoaded)
            {
                CreateCollectionSynchronizer();
            }
        }

        private void ListenToItemChanges()
        {
            // Each item is cast to TabItem, so an item of any other type makes this loop throw
            // InvalidCastException.
            foreach (TabItem tabItem in Items)
            {
                tabItem.IsEnabledChanged += TabItemChanged;
            }

            INotifyCollectionChanged collectionChanged = Items;

            if (collectionChanged != null)
            {
                collectionChanged.CollectionChanged += ItemsCollectionChanged;
            }
        }

        private void CreateCollectionSynchronizer()
        {
            // Items is passed first and DirectTabItems second. The third delegate throws with a
            // message pointing callers to DirectTabItems, and the fourth wraps each list object in
            // a new TabItem.
            _collectionSynchronizer = new CollectionSynchronizer(
                Items,
                DirectTabItems,
                delegate(object o) { throw new InvalidOperationException("Items is readonly, use DirectTabItems instead"); },
                o => CreateTabItem(this, o),
                false);
        }

        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Handlers move from removed tabs to added ones, so a removed tab no longer triggers
            // recounts here.
            if (e.OldItems != null)
            {
                foreach (TabItem tabItem in e.OldItems)
                {
                    tabItem.IsEnabledChanged -= TabItemChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (TabItem tabItem in e.NewItems)
                {
                    tabItem.IsEnabledChanged += TabItemChanged;
                }
            }

            UpdateTabEnabledItemsCount();
        }

        /// <summary>
        /// Tabs the item changed.
        /// </summary>
        private void TabItemChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any IsEnabled change triggers a recount, though the count itself is based on
            // Visibility.
            UpdateTabEnabledItemsCount();
        }

        void ObrotroTabControlLoaded(object sender, RoutedEventArgs e)
        {
            // Only the first Loaded event does work. A control that is unloaded and loaded again
            // keeps its existing synchronizer.
            if (!_tabControlLoaded)
            {
                _tabControlLoaded = true;
                if (DirectTabItems != null)
                {
                    CreateCollectionSynchronizer();

                    // If a bound list is present and nothing is selected, the first tab is
                    // selected.
                    if (SelectedIndex == -1)
                    {
                        SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the tab item.
        /// </summary>
        /// <param name="tabControl">The tab control.</param>
        /// <param name="o">The o.</param>
        private static TabItem CreateTabItem(ObrotroTabControl tabControl, object o)
        {
            // The container comes from the control's own GetContainerForItemOverride and is cast
            // to TabItem.
            TabItem tabItem = (TabItem)tabControl.GetContainerForItemOverride();

            tabItem.Content = o;
            // Content and DataContext both hold the list object, so bindings inside the tab
            // resolve against that object.
            tabItem.DataContext = o;

            return tabItem;
        }

        private void UpdateTabEnabledItemsCount()
        {
            if (_countingEnableVisableTabs)
            {
                return;
            }

            _countingEnableVisableTabs = true;

            // Hidden tabs are counted and only Collapsed ones are skipped. With three tabs, one
            // Collapsed and one Hidden, the count is 2.
            EnabledItemsCount = (from tabItem in Items.Cast<TabItem>() select tabItem).Count(tabItem => tabItem.Visibility != Visibility.Collapsed);

            _countingEnableVisableTabs = false;
        }

        public int EnabledVisibleTabCount
        {
            get { return (int)GetValue(EnabledVisibleTabCountProperty); }
            set { SetValue(EnabledVisibleTabCountProperty, value); }
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because the synchronizer has already been released.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The synchronizer is disposed only on an explicit Dispose call. The finalizer
                // path passes false and touches no other managed objects.
                if (disposing && _collectionSynchronizer != null)
                {
                    _collectionSynchronizer.Dispose();
                }

                // Later calls to Dispose or the finalizer do nothing once this flag is set.
                _disposed = true;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ObrotroTabControl"/> class.
        /// </summary>
        ~ObrotroTabControl()
        {
            // Runs only if Dispose was never called and only marks the instance as disposed.
            Dispose(false);
        }

        #endregion
    }
}
