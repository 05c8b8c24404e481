namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CheckBoxListMessageBox
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Wraps the display values of an item so that a checkbox can be used to determine whether it is checked.
    /// </summary>
    
    public class CheckBoxListItemViewModel : INotifyPropertyChanged
    {
        private bool isChecked;
        private readonly List<string> displayPropertyValues = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckBoxListItemViewModel"/> class.
        /// </summary>
        /// <param name="displayPropertyValues">The display property values.</param>
        internal CheckBoxListItemViewModel(IEnumerable<string> displayPropertyValues)
        {
            // The values are copied into this item's own list, so later changes to the caller's
            // sequence do not show here. A null sequence throws.
            this.displayPropertyValues.AddRange(displayPropertyValues);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the model item is checked.
        /// </summary>
        /// <value><c>true</c> if this instance is checked; otherwise, <c>false</c>.</value>
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }
            set
            {
                // Raises PropertyChanged only on a real change. The owning dialog view model
                // recounts every item on each notification, so extra raises would repeat that
                // work.
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    this.InvokePropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Gets the display property values.
        /// </summary>
        /// <value>The display property values.</value>
        public List<string> DisplayPropertyValues
        {
            get { return this.displayPropertyValues; }
        }
        
        /// <summary>
        /// Gets the last property value.
        /// </summary>
        /// <value>The last property value.</value>
        public string LastPropertyValue
        {
            get
            {
                // Throws when the list is empty. For ["A", "B", "C"] this returns "C", and for a
                // single value it returns the same value as index 0.
                return this.displayPropertyValues[this.displayPropertyValues.Count - 1];
            }
        }
        
        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void InvokePropertyChanged([Localizable(false)]string propertyName)
        {
            // Reading the handler into a local first means a subscriber removed between the null
            // check and the call cannot cause a null reference.
            var eh = this.PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [Localizable(false)]
        public override string ToString()
        {
            // Shows only the first value, so an item with no values throws here.
            return String.Format("{0} (IsChecked={1})", DisplayPropertyValues[0], IsChecked);
        }
    }
}
