/*
 * Wraps one item of a RadioButtonList so that a radio button can bind IsChecked and a caption.
 * Checking the item writes its OriginalItem into the list's SelectedItem before PropertyChanged is
 * raised; unchecking leaves SelectedItem as it is. RadioButtonName derives the caption from the
 * item.
 */
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    public class WrappedRadioButtonListItem : INotifyPropertyChanged
    {
        private readonly RadioButtonList list;
        private bool isChecked;

        public WrappedRadioButtonListItem(RadioButtonList list, object itemToWrap)
        {
            this.list = list;
            this.OriginalItem = itemToWrap;
        }

        public object OriginalItem { get; private set; }

        public bool IsChecked
        {
            get { return this.isChecked; }
            set
            {
                // Assigning the value it already has does nothing, so no selection write and no
                // notification happen.
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    if (this.isChecked)
                    {
                        this.list.SelectedItem = this.OriginalItem;
                    }

                    this.OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// A string item is its own name; otherwise the value of a public Caption property,
        /// converted with ToString, is used. An item without Caption gives an empty string. Any
        /// exception, such as from a null item or a null Caption value, is swallowed and also gives
        /// an empty string.
        /// </summary>
        public string RadioButtonName
        {
            get
            {
                try
                {
                    if (this.OriginalItem is string)
                    {
                        return this.OriginalItem as string;
                    }
                    System.Reflection.PropertyInfo captionPropertyInfo = this.OriginalItem.GetType().GetProperty("Caption");
                    if (captionPropertyInfo != null)
                    {
                        return captionPropertyInfo.GetValue(this.OriginalItem, null).ToString();
                    }
                }
                catch
                {
                    // ignored
                }

                return string.Empty;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
