using System.Collections.ObjectModel;
using System.Windows;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// A two-column list of names and values, with optional column titles.
    /// </summary>
    public class KeyValueListViewModel
    {
        public KeyValueListViewModel()
        {
            Items = new ObservableCollection<KeyValueListItem>();
            KeyTitle = string.Empty;
            ValueTitle = string.Empty;
            KeyFontWeight = FontWeights.Normal;
            ValueFontWeight = FontWeights.Normal;
        }

        public ObservableCollection<KeyValueListItem> Items { get; private set; }

        public string KeyTitle { get; set; }

        public string ValueTitle { get; set; }

        public bool ShowColumnTitles { get; set; }

        public FontWeight KeyFontWeight { get; set; }

        public FontWeight ValueFontWeight { get; set; }

        public KeyValueListItem AddItem(string key, string value)
        {
            var item = new KeyValueListItem(key, value);
            Items.Add(item);
            return item;
        }

        public void AddItem(KeyValueListItem item)
        {
            Items.Add(item);
        }

        public void Clear()
        {
            Items.Clear();
        }
    }

    /// <summary>
    /// One row of a <see cref="KeyValueListViewModel"/>.
    /// </summary>
    public class KeyValueListItem
    {
        public KeyValueListItem(string key, string value)
            : this(key, value, false)
        {
        }

        /// <param name="isLink">Whether the value is an address (a URL) the user may open or copy.</param>
        public KeyValueListItem(string key, string value, bool isLink)
        {
            Key = key;
            Value = value;
            IsLink = isLink;
        }

        public string Key { get; private set; }

        public string Value { get; private set; }

        public bool IsLink { get; private set; }
    }
}
