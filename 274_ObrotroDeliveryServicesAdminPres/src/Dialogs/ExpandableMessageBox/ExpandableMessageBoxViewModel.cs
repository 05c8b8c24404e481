/*
 * Turns a content object into two key/value lists for the expandable message box: rows always
 * shown and rows shown only when details are expanded. Assigning Content rebuilds both lists from
 * the property names the content declares, reading each caption and value by reflection, then
 * raises change notifications for the flags and lists. For the expandable section it also measures
 * the text and keeps the widest key and value as a one-row placeholder list.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Obrotro.Console.CommonControls;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox
{
    public class ExpandableMessageBoxViewModel : DialogViewModelBase
    {
        private ExpandableMessageBoxContentViewModelBase content;

        public ExpandableMessageBoxViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            // Both lists exist from construction and are only cleared and refilled later, so
            // bindings keep the same instances.
            HasFixedContent = false;
            HasExpandableContent = false;

            FixedContent = new KeyValueListViewModel();
            ExpandableContent = new KeyValueListViewModel();
        }

        public ExpandableMessageBoxContentViewModelBase Content
        {
            get { return content; }
            set
            {
                // Reassigning the same object does nothing. A new object, or null, rebuilds the
                // rows before the notifications go out, so listeners read the new state.
                if (content != value)
                {
                    content = value;
                    SetDisplayContent();

                    InvokePropertyChanged("HasFixedContent");
                    InvokePropertyChanged("HasExpandableContent");
                    InvokePropertyChanged("FixedContent");
                    InvokePropertyChanged("ExpandableContent");
                }
            }
        }

        public bool HasFixedContent { get; private set; }
        public KeyValueListViewModel FixedContent { get; private set; }
        public bool HasExpandableContent { get; private set; }
        public KeyValueListViewModel ExpandableContent { get; private set; }

        public KeyValueListViewModel ExpandableContentPlaceholder { get; private set; }

        private void SetDisplayContent()
        {
            // Clearing first means a new Content replaces the rows instead of appending to them.
            // With null content both flags end false and the lists stay empty.
            FixedContent.Clear();
            ExpandableContent.Clear();

            if (content == null)
            {
                HasFixedContent = false;
                HasExpandableContent = false;
                return;
            }

            // A null or empty name list sets the flag false and leaves that section's titles
            // untouched.
            HasFixedContent = (content.FixedContentPropertyNames != null) && (content.FixedContentPropertyNames.Count > 0);
            if (HasFixedContent)
            {
                // Rows follow the list order, duplicates included. A name with no matching
                // property yields its own text as key and an empty value, so an empty-string entry
                // makes a blank row.
                foreach (string propertyName in content.FixedContentPropertyNames)
                {
                    string displayName = GetDisplayName(propertyName);
                    string displayValue = GetDisplayValue(propertyName);
                            
                    FixedContent.AddItem(displayName, displayValue);
                }

                FixedContent.ShowColumnTitles = content.ShowFixedContentTitles;
                FixedContent.KeyTitle = content.FixedContentKeyTitle;
                FixedContent.ValueTitle = content.FixedContentValueTitle;
            }

            HasExpandableContent = (content.ExpandableContentPropertyNames != null) && (content.ExpandableContentPropertyNames.Count > 0);
            if (HasExpandableContent)
            {
                foreach (string propertyName in content.ExpandableContentPropertyNames)
                {
                    string displayName = GetDisplayName(propertyName);
                    string displayValue = GetDisplayValue(propertyName);
                    
                    ExpandableContent.AddItem(displayName, displayValue);
                }
                ExpandableContent.ShowColumnTitles = content.ShowExpandableContentTitles;
                ExpandableContent.KeyTitle = content.ExpandableContentKeyTitle;
                ExpandableContent.ValueTitle = content.ExpandableContentValueTitle;

                // Runs only when there is expandable content, and after the titles are set,
                // because the measurement reads ShowColumnTitles and the titles.
                SetExpandableContentPlaceholder();
            }
        }

        private string GetDisplayName(string propertyName)
        {
            // Looks up a public property on the runtime type of content. The first
            // DisplayNameAttribute found, inherited ones included, supplies the caption; otherwise
            // the property name is used.
            PropertyInfo pi = content.GetType().GetProperty(propertyName);
            if (pi != null)
            {
                var customAttibutes = pi.GetCustomAttributes(true);
                foreach (var customAttribute in customAttibutes)
                {
                    if (customAttribute is DisplayNameAttribute)
                    {
                        return ((DisplayNameAttribute) customAttribute).DisplayName;
                    }
                }
            }
            return propertyName;
        }

        private string GetDisplayValue(string propertyName)
        {
            string displayValue = string.Empty;
            // A missing property or a null value yields an empty string. Anything else uses its
            // ToString, so a DateTime is formatted by the current culture.
            PropertyInfo pi = content.GetType().GetProperty(propertyName);
            if (pi != null)
            {
                object value = pi.GetValue(content, null);
                if (value != null)
                {
                    return value.ToString();
                }
                return displayValue;
            }
            return displayValue;
        }

        private void SetExpandableContentPlaceholder()
        {
            // Measures every key and value, plus the column titles when shown, at size 11 in the
            // base UI font with the key font weight. For each column it keeps the string with the
            // largest measured width. The strict greater-than test keeps the earlier string on a
            // tie.
            double maxKeyWidth = 0, maxValueWidth = 0;
            string keyMaxWidthMeasure = string.Empty, valueMaxWidthMeasure = string.Empty;
            CultureInfo us = CultureInfo.CurrentUICulture;
            Typeface typeface = new Typeface(UIFonts.BaseFont, FontStyles.Normal, ExpandableContent.KeyFontWeight, FontStretches.Normal);
            if (ExpandableContent.ShowColumnTitles)
            {
                FormattedText keyTitle = new FormattedText(ExpandableContent.KeyTitle, us, FlowDirection.LeftToRight,
                                                           typeface, 11, Brushes.Black);
                maxKeyWidth = keyTitle.Width;
                keyMaxWidthMeasure = ExpandableContent.KeyTitle;
                FormattedText valueTitle = new FormattedText(ExpandableContent.ValueTitle, us, FlowDirection.LeftToRight,
                                                             typeface, 11, Brushes.Black);
                maxValueWidth = valueTitle.Width;
                valueMaxWidthMeasure = ExpandableContent.ValueTitle;
            }

            foreach (var kvi in ExpandableContent.Items)
            {
                FormattedText keyText = new FormattedText(kvi.Key, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                                                          typeface, 11, Brushes.Black);
                if (keyText.Width > maxKeyWidth)
                {
                    maxKeyWidth = keyText.Width;
                    keyMaxWidthMeasure = kvi.Key;
                }

                FormattedText valueText = new FormattedText(kvi.Value, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                                                            typeface, 11, Brushes.Black);
                if (valueText.Width > maxValueWidth)
                {
                    maxValueWidth = valueText.Width;
                    valueMaxWidthMeasure = kvi.Value;
                }
            }

            // The placeholder copies the widest key and value into both its titles and its single
            // row, so it holds the same widest text as the real list whether titles are shown or
            // not.
            var placeholder = new KeyValueListViewModel()
                                  {
                                      KeyTitle = keyMaxWidthMeasure,
                                      ValueTitle = valueMaxWidthMeasure,
                                      ShowColumnTitles = ExpandableContent.ShowColumnTitles,
                                  };
            placeholder.AddItem(keyMaxWidthMeasure, valueMaxWidthMeasure);

            ExpandableContentPlaceholder = placeholder;
        }

        /// <summary>
        /// Display only, so there is nothing to save.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            // nothing to save
        }
    }
}
