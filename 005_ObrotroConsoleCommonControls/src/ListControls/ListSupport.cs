using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Obrotro.Console.CommonControls.ListControls
{
    /// <summary>
    /// The check-box logic shared by ObrotroListBox and ObrotroListView. Rows are view models
    /// (ViewModelBase) whose IsChecked is the row's check box. The control's CheckedItems list
    /// holds the checked rows, and its header check box is true when every enabled row is
    /// checked, false when none is, and null in between; setting the header checks or unchecks
    /// every enabled row. BoundSelectedItems, where the control has it, follows the selection.
    /// </summary>
    public class ListSupport
    {
        private readonly IObrotroListControl _control;
        private readonly List<ViewModelBase> _rows = new List<ViewModelBase>();
        private INotifyCollectionChanged _source;
        private IList _boundSelectedItems;
        private bool _updating;

        public ListSupport(IObrotroListControl control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            _control = control;
            var selector = control as Selector;
            if (selector != null)
            {
                selector.SelectionChanged += SelectionChanged;
            }
        }

        /// <summary>
        /// Checks every enabled row of the selection, or unchecks them all when all of them are
        /// checked already.
        /// </summary>
        public static void ToggleSelectedItemsCheckedState(IList selectedItems)
        {
            if (selectedItems == null)
            {
                return;
            }

            var rows = selectedItems.OfType<ViewModelBase>().Where(row => row.IsEnabled).ToList();
            var newState = rows.Any(row => row.IsChecked != true);
            foreach (var row in rows)
            {
                row.IsChecked = newState;
            }
        }

        public void OnItemsSourceChangedWorker(IEnumerable oldValue, IEnumerable newValue)
        {
            if (_source != null)
            {
                _source.CollectionChanged -= SourceCollectionChanged;
            }

            _source = newValue as INotifyCollectionChanged;
            if (_source != null)
            {
                _source.CollectionChanged += SourceCollectionChanged;
            }

            TrackRows(newValue);
        }

        public void OnCheckedItemsCollectionChanged(DependencyPropertyChangedEventArgs e)
        {
            // Rows already in the new list are checked, then the list is filled with every
            // checked row.
            var list = e.NewValue as IList;
            if (list != null)
            {
                Update(() =>
                {
                    foreach (var row in _rows.Where(list.Contains))
                    {
                        row.IsChecked = true;
                    }
                });
            }

            Refresh();
        }

        public void OnHeaderCheckedChanged()
        {
            var isChecked = _control.IsHeaderChecked;
            if (_updating || isChecked == null)
            {
                return;
            }

            Update(() =>
            {
                foreach (var row in _rows.Where(row => row.IsEnabled))
                {
                    row.IsChecked = isChecked;
                }
            });
            Refresh();
        }

        public void OnSelectedItemChanged(DependencyPropertyChangedEventArgs e)
        {
            _boundSelectedItems = e.NewValue as IList;
            if (_boundSelectedItems == null)
            {
                return;
            }

            var selected = _boundSelectedItems.Cast<object>().Where(_control.Items.Contains).ToList();
            Update(() =>
            {
                _control.SelectedItems.Clear();
                foreach (var item in selected)
                {
                    _control.SelectedItems.Add(item);
                }
            });
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_updating || _boundSelectedItems == null)
            {
                return;
            }

            foreach (var item in e.RemovedItems)
            {
                _boundSelectedItems.Remove(item);
            }

            foreach (var item in e.AddedItems)
            {
                if (!_boundSelectedItems.Contains(item))
                {
                    _boundSelectedItems.Add(item);
                }
            }
        }

        private void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            TrackRows((IEnumerable)sender);
        }

        private void TrackRows(IEnumerable items)
        {
            foreach (var row in _rows)
            {
                row.IsCheckedChanged -= RowCheckedChanged;
            }

            _rows.Clear();
            if (items != null)
            {
                _rows.AddRange(items.OfType<ViewModelBase>());
            }

            foreach (var row in _rows)
            {
                row.IsCheckedChanged += RowCheckedChanged;
            }

            Refresh();
        }

        private void RowCheckedChanged(object sender, EventArgs e)
        {
            if (!_updating)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Brings CheckedItems and the header check box in line with the rows.
        /// </summary>
        private void Refresh()
        {
            var enabled = _rows.Where(row => row.IsEnabled).ToList();
            bool? header = enabled.Count > 0 && enabled.All(row => row.IsChecked == true)
                               ? true
                               : enabled.Any(row => row.IsChecked != false) ? (bool?)null : false;

            Update(() =>
            {
                var checkedItems = _control.CheckedItems;
                if (checkedItems != null)
                {
                    var isChecked = _rows.Where(row => row.IsChecked == true).ToList();
                    foreach (var item in checkedItems.Cast<object>().ToList())
                    {
                        if (!isChecked.Contains(item as ViewModelBase))
                        {
                            checkedItems.Remove(item);
                        }
                    }

                    foreach (var row in isChecked.Where(row => !checkedItems.Contains(row)))
                    {
                        checkedItems.Add(row);
                    }
                }

                _control.IsHeaderChecked = header;
            });
        }

        private void Update(Action action)
        {
            var wasUpdating = _updating;
            _updating = true;
            try
            {
                action();
            }
            finally
            {
                _updating = wasUpdating;
            }
        }
    }
}
