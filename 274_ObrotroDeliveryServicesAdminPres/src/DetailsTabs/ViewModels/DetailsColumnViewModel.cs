namespace Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using Obrotro.Console.CommonControls;
    using Obrotro.DeliveryServices.Admin.Presentation.Properties;

    /// <summary>
    /// Model-View for one column within a DetailPanel.
    /// </summary>
    public sealed class DetailsColumnViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DetailsColumnViewModel"/> class.
        /// </summary>
        public DetailsColumnViewModel()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DetailsColumnViewModel"/> class.
        /// </summary>
        /// <param name="header">The header.</param>
        public DetailsColumnViewModel([Localizable(true)]string header)
        {
            // Null is rejected. The parameterless constructor passes an empty string, so an empty
            // header is allowed.
            if (header == null)
            {
                throw new ArgumentNullException("header");
            }
            // An ObservableCollection behind an IList, so views bound to DetailsItems get add
            // notifications.
            this.DetailsItems = new ObservableCollection<DetailPanelItemViewModel>();
            
            this.Header = header;          
        }

        /// <summary>
        /// Display the Multi Column details tab control title
        /// </summary>
        [Localizable(true)]
        public string Header { get; set; }

        /// <summary>
        /// List of Details Items
        /// </summary>
        public IList<DetailPanelItemViewModel> DetailsItems { get; private set; }

        /// <summary>
        /// Add a new item into the details panel
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="values">The value.</param>
        /// <param name="multiline">if set to <c>true</c> [multiline].</param>
        /// <returns>Returns the item that was added so that further configuration can made.</returns>
        public DetailPanelItemViewModel AddItem([Localizable(true)] string key, IEnumerable<string> values, bool multiline)
        {
            // Multi-value items are stored as given. No empty-field substitution happens here,
            // unlike the single-value overload.
            var newitem = new DetailPanelItemViewModel(key, values, multiline);
            this.AddItem(newitem);
            return newitem;
        }
        
        /// <summary>
        /// Add a new item into the details panel
        /// </summary>
        /// <param name="key">The key to display</param>
        /// <param name="value">The value to display, empty will be represented as Empty string</param>
        /// <returns>
        /// Returns the item that was added so that further configuration can made.
        /// </returns>
        public DetailPanelItemViewModel AddItem([Localizable(true)] string key, [Localizable(true)] string value)
        {
            // A null or empty value is shown as the EmptyField resource text.
            var newitem = new DetailPanelItemViewModel(key, ValueOrEmptyField(value));
            this.AddItem(newitem);
            return newitem;
        }
    
        /// <summary>
        /// Add the provided <see cref="DetailPanelItemViewModel"/> into the details panel.
        /// </summary>
        /// <param name="item">The item.</param>
        public void AddItem(DetailPanelItemViewModel item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            
            this.DetailsItems.Add(item);
            // Raised after each add, on top of the collection's own notification.
            this.OnPropertyChanged(() => this.DetailsItems);
        }

        /// <summary>
        /// Add a new item into the details panel, allows the value to be null.
        /// </summary>
        /// <param name="key">The key to display</param>
        /// <param name="value">The value to display, empty will be represented as Empty string</param>
        /// <returns>
        /// Returns the item that was added so that further configuration can made.
        /// </returns>
        public DetailPanelItemViewModel AddItemAllowNullValue([Localizable(true)] string key, [Localizable(true)] string value)
        {
            // Null becomes an empty string rather than the EmptyField text, so the row shows a
            // blank value. Adds directly instead of going through AddItem(item), with the same
            // result.
            var newitem = new DetailPanelItemViewModel(key, value ?? string.Empty);
            this.DetailsItems.Add(newitem);
            this.OnPropertyChanged(() => this.DetailsItems);
            return newitem;
        }    
    
        /// <summary>
        /// Adds a blank line into the details panel.
        /// </summary>
        /// <returns>Returns the item that was added so that further configuration can made.</returns>
        public DetailPanelItemViewModel AddBlankLine()
        {
            // A blank line is an empty key with an empty value. It bypasses ValueOrEmptyField, so
            // the value stays blank rather than showing the EmptyField text.
            var newitem = new DetailPanelItemViewModel(string.Empty, string.Empty);
            this.DetailsItems.Add(newitem);
            this.OnPropertyChanged(() => this.DetailsItems);
            return newitem;
        }

        private static string ValueOrEmptyField(string value)
        {
            // Both null and "" map to EmptyField. A value such as " " is kept as it is.
            return string.IsNullOrEmpty(value) ? Resources.EmptyField : value;
        }
    }
}
