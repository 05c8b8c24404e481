namespace Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Presentation.Properties;

    /// <summary>
    /// One row of a details column: a name with one value, or with several values shown on one
    /// line (joined by the list separator) or one per line.
    /// </summary>
    public class DetailPanelItemViewModel
    {
        public DetailPanelItemViewModel(string key, string value)
            : this(key, new[] { value }, false)
        {
        }

        public DetailPanelItemViewModel(string key, IEnumerable<string> values, bool multiline)
        {
            Key = key;
            Values = values == null ? new List<string>() : values.ToList();
            IsMultiline = multiline;
        }

        public string Key { get; private set; }

        public IList<string> Values { get; private set; }

        public bool IsMultiline { get; private set; }

        public string Value
        {
            get { return string.Join(IsMultiline ? "\n" : Resources.ListStringItemSeparator, Values); }
        }
    }
}
