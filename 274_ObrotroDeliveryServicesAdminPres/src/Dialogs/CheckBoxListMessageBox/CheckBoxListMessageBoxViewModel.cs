namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CheckBoxListMessageBox
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Threading;

    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Utils;

    /// <summary>
    /// Provides the logic for the check box list message box.
    /// </summary>
    public class CheckBoxListMessageBoxViewModel : DialogViewModelBase
    {
        private bool selectAll;
        /// <summary>
        /// Set while SelectAll is being brought into line with the items, so that update does not
        /// write its value back onto every item.
        /// </summary>
        private bool dontUpdateOthersSelection;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckBoxListMessageBoxViewModel"/> class.
        /// </summary>
        /// <param name="messageBoxProvider">The message box provider.</param>
        public CheckBoxListMessageBoxViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
           // OK stays disabled until DisplayItemPropertyChanged sees at least one checked item.
           OkButtonEnabled = false;
        }
        
        /// <summary>
        /// Saves the changes made in this dialog.
        /// </summary>
        protected override void SaveChangesInternal()
        {
        }

        private IList<object> items = new List<object>();

        /// <summary>
        /// Gets the items to display.
        /// </summary>
        /// <value>The items.</value>
        public IList<object> Items 
        { 
            get
            {
                return items;
            }
            set
            {
                // This is a reference comparison. Assigning the same list instance again after
                // changing its contents does not rebuild the display items.
                if (items != value)
                {
                    items = value;
                    // The display items and headers are rebuilt before any notification, so the
                    // view's column rebuild on "Items" reads the new headers.
                    this.SetDisplayItems();
                    this.InvokePropertyChanged("ColumnHeaders");
                    this.InvokePropertyChanged("DisplayItems");
                    this.InvokePropertyChanged("Items");
                }
            }
        }

        private readonly List<string> columnHeaders = new List<string>();
        /// <summary>
        /// Gets the column headers.
        /// </summary>
        /// <value>The column headers.</value>
        public List<string> ColumnHeaders { get { return this.columnHeaders; } }

        private readonly List<CheckBoxListItemViewModel> displayItems = new List<CheckBoxListItemViewModel>();
        /// <summary>
        /// Gets the display items.
        /// </summary>
        /// <value>The display items.</value>
        public List<CheckBoxListItemViewModel> DisplayItems { get { return this.displayItems; } }

        /// <summary>
        /// Gets or sets the dispatcher.
        /// </summary>
        /// <value>The dispatcher.</value>
        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the SelectAll checkbox is checked.
        /// </summary>
        public bool SelectAll
        { 
            get
            {
                return this.selectAll;
            }
            set
            {
                if (this.selectAll != value)
                {
                    this.selectAll = value;

                    if (!this.dontUpdateOthersSelection)
                    {
                        foreach (var displayItem in this.DisplayItems)
                        {
                            // Each IsChecked change raises the item's PropertyChanged, which runs
                            // DisplayItemPropertyChanged and recounts the checked items once per
                            // item.
                            displayItem.IsChecked = value;
                        }
                    }

                    this.InvokePropertyChanged("SelectAll");
                }
            }
        }

        /// <summary>
        /// Sets the display items.
        /// </summary>
        private void SetDisplayItems()
        {
            // Unsubscribe the old items before clearing, so discarded items no longer call into
            // this view model.
            foreach (var item in this.DisplayItems)
            {
                item.PropertyChanged -= this.DisplayItemPropertyChanged;
            }

            this.columnHeaders.Clear();
            this.DisplayItems.Clear();

            // An empty list leaves no headers and no rows.
            if (this.items.Count == 0)
            {
                return;
            }
            
            // Headers and properties come from the first item's type only. Every other item is
            // read with the same PropertyInfo list, so an item lacking those properties makes
            // GetValue throw.
            var displayProperties = DisplayNameAttributeHelper.GetDisplayProperties(this.items[0]);

            this.columnHeaders.AddRange(displayProperties.Select(dp => dp.DisplayName));

            var noValueString = string.Empty;

            foreach (var i in this.items)
            {
                var propertyList = new List<string>();
                foreach (var dp in displayProperties)
                {
                    var value = dp.PropertyInfo.GetValue(i, null);
                    // Null values become empty text, so every row keeps one value per header.
                    propertyList.Add(value == null ? 
                                                    noValueString :
                                                    value.ToString());
                }

                var newItem = new CheckBoxListItemViewModel(propertyList);
                
                newItem.PropertyChanged += this.DisplayItemPropertyChanged;

                this.DisplayItems.Add(newItem);
            }
        }

        /// <summary>
        /// Handles a property change of a display item.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void DisplayItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            int countSelected = this.DisplayItems.Where(item => item.IsChecked).Count();

            this.dontUpdateOthersSelection = true;
            // With 3 items, checking the third sets SelectAll to true. Unchecking any one sets it
            // to false without touching the other two.
            this.SelectAll = countSelected == this.DisplayItems.Count;
            this.dontUpdateOthersSelection = false;

            // OK is enabled exactly when at least one item is checked.
            if (countSelected > 0)
            {
                this.OkButtonEnabled = true;
            }
            else
            {
                this.OkButtonEnabled = false;
            }
        }
    }
}
