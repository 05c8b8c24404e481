using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;

namespace Obrotro.Console.CommonControls.Text
{
    /// <summary>
    /// A textblock which supports styling etc.
    /// </summary>
    public partial class ObrotroTextBlock : TextBlock
    {
        /// <summary>
        /// Created once in the static constructor and shared by all instances to convert the
        /// attributes of a Run tag.
        /// </summary>
        static readonly FontWeightConverter _fontWeightConverter;
        static readonly FontSizeConverter _fontSizeConverter;
        static readonly FontStyleConverter _fontStyleConverter;

        /// <summary>
        /// Helper to allow easy construction from XAML. Support custom markup in the text
        /// that supports italic, bold, underline etc. Supported markup examples:
        /// 
        /// &lt;Run FontWeight="bold"&gt;Bold text&lt;/Run&gt;
        /// &lt;Italic&gt;Italic text&lt;/Italic&gt;
        /// 
        /// Any non supported markup will result in an InvalidOperationException
        /// </summary>
        public static readonly DependencyProperty TextMarkupProperty =
            DependencyProperty.Register("TextMarkup", typeof(String), typeof(ObrotroTextBlock),
             new UIPropertyMetadata(null, new PropertyChangedCallback(TextMarkupChanged)));

        /// <summary>
        /// Delegate triggered when a link is clicked in TextMarkup. This delegate 
        /// receives LinkCommandParameter as the parameter when triggered.
        /// 
        /// LinkCommand only works if the text contains links. To make a link in the text
        /// use markup like this: &lt;HyperLink&gt;Clickable link&lt;/HyperLink&gt;. To pass
        /// a parameter to the LinkCommand, you can write: &lt;HyperLink Link="MyParameter"&gt;
        /// Another link&lt;/HyperLink&gt;.
        /// </summary>
        public static readonly DependencyProperty LinkCommandProperty = DependencyProperty.Register("LinkCommand", typeof(ICommand), typeof(ObrotroTextBlock), new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// The markup is wrapped in these tags before parsing so the XML has a single root element.
        /// </summary>
        const String OpenRunTag = "<Run>";
        const String CloseRunTag = "</Run>";
        const String RunTag = "Run";
        const String FontWeightAttribute = "FontWeight";
        const String FontSizeAttribute = "FontSize";
        const String FontStyleAttribute = "FontStyle";
        const String TextStyleTag = "TextStyle";
        const String StyleAttribute = "Style";
        const String LinkTag = "HyperLink";
        const String LinkAttribute = "Link";
        const String BoldTag = "Bold";
        const String ItalicTag = "Italic";

        /// <summary>
        /// Set when UpdateText ran before the control was loaded, so the Loaded handler knows to
        /// run it again.
        /// </summary>
        bool _skippedUpdate;

        // Public interface

        /// <summary>
        /// Initializes a new instance of the <see cref="ObrotroTextBlock"/> class.
        /// </summary>
        public ObrotroTextBlock()
        {
            Loaded += (sender, args) =>
                          {
                              // Only replay a skipped update when TextMarkup has a local value,
                              // set directly or through a binding. A value that comes only from a
                              // style does not pass this check.
                              bool needsUpdate = _skippedUpdate && ReadLocalValue(TextMarkupProperty) != DependencyProperty.UnsetValue;
                              if (needsUpdate)
                              {
                                  UpdateText();
                                  _skippedUpdate = false;
                              }
                          };
        }

        static ObrotroTextBlock()
        {
            _fontWeightConverter = new FontWeightConverter();
            _fontSizeConverter = new FontSizeConverter();
            _fontStyleConverter = new FontStyleConverter();

            // Makes a default style keyed on this type apply instead of the one for TextBlock.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ObrotroTextBlock), new FrameworkPropertyMetadata(typeof(ObrotroTextBlock)));
        }

        /// <summary>
        /// Gets or sets the text markup.
        /// </summary>
        /// <value>The text markup.</value>
        public string TextMarkup
        {
            get { return (String)GetValue(TextMarkupProperty); }
            set { SetValue(TextMarkupProperty, value); }
        }

        /// <summary>
        /// Gets or sets the link command.
        /// </summary>
        /// <value>The link command.</value>
        public ICommand LinkCommand
        {
            get { return (ICommand)GetValue(LinkCommandProperty); }
            set { SetValue(LinkCommandProperty, value); }
        }

        private static void TextMarkupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ObrotroTextBlock)d).TextMarkupChanged();
        }

        void TextMarkupChanged()
        {
            // Deferred to Loaded priority so a value set while XAML is still being built is
            // applied once the tree is ready. Every queued call rebuilds from the current value,
            // so repeated changes end in the latest markup.
            Dispatcher.BeginInvoke(new Action(UpdateText), DispatcherPriority.Loaded);
        }

        void UpdateText()
        {
            // Inlines are never built before load; the Loaded handler in the constructor replays
            // this call.
            if (IsLoaded == false)
            {
                _skippedUpdate = true;
                return;
            }
            _skippedUpdate = false;
            // Clearing first means a null or empty TextMarkup leaves the block empty and any
            // earlier content is replaced.
            Inlines.Clear();
            String text = TextMarkup;
            if (String.IsNullOrEmpty(text) == false)
            {
                Inlines.Add(Parse(text));
            }
        }

        Span Parse(string textMarkup)
        {
            // Plain text outside tags, as in "a <Bold>b</Bold>", becomes text of this root Run,
            // which has no attributes. The returned span therefore holds one plain Span containing
            // the user content.
            textMarkup = OpenRunTag + textMarkup + CloseRunTag;
            StringReader stringReader = new StringReader(textMarkup);
            Span span = new Span();
            using (XmlReader ser = XmlReader.Create(stringReader))
            {
                return Parse(span, ser);
            }
        }

        private Span Parse(Span s, XmlReader ser)
        {

            // Recursive descent: each call consumes nodes up to and including its own EndElement,
            // so the caller resumes at the next sibling. XmlReader rejects mismatched or unclosed
            // tags with an XmlException before they reach this switch.
            while (ser.Read())
            {
                switch (ser.NodeType)
                {
                    case XmlNodeType.Element:
                        s.Inlines.Add(Parse(CreateSpan(ser), ser));
                        break;

                    case XmlNodeType.EndElement:
                        return s;

                    case XmlNodeType.Text:
                        s.Inlines.Add(ser.Value);
                        break;

                    case XmlNodeType.Comment:
                        break;

                    default:
                        // Any other node kind ends parsing with this exception, for example CDATA
                        // or whitespace-only text between two tags, which is reported as
                        // Whitespace rather than Text.
                        throw new InvalidOperationException("Unexpected XML format");
                };
            }

            return s;
        }

        private Span CreateSpan(XmlReader ser)
        {
            // Tag names are matched case-sensitively, so the link tag must be written HyperLink.
            switch (ser.Name)
            {
                case TextStyleTag:
                    return StyleToSpan(ser.GetAttribute(StyleAttribute));

                case RunTag:
                    Span span = new Span();
                    SetFontWeight(span, ser.GetAttribute(FontWeightAttribute));
                    SetFontSize(span, ser.GetAttribute(FontSizeAttribute));
                    SetFontStyle(span, ser.GetAttribute(FontStyleAttribute));
                    return span;

                case BoldTag:
                    return new Span { FontWeight = FontWeights.Bold };
                case ItalicTag:
                    return new Span { FontStyle = FontStyles.Italic };

                case LinkTag:
                    ObrotroHyperlink span3 = new ObrotroHyperlink();
                    // Each link loads this dictionary from the pack URI again, and the style is
                    // looked up by the key ObrotroHyperlinkStyle.
                    ResourceDictionary dictionary = new ResourceDictionary
                    {
                        Source = new Uri("pack://application:,,,/Obrotro.Console.CommonControls;Component/ControlStyles/TextStyles.xaml")
                    };
                    span3.Style = (Style)dictionary["ObrotroHyperlinkStyle"];
                    String attribute = ser.GetAttribute(LinkAttribute);
                    // Without a Link attribute the command receives a null parameter.
                    if (attribute != null)
                    {
                        span3.CommandParameter = attribute;
                    }

                    // Bound rather than copied, so a later change to LinkCommand reaches links
                    // already built without parsing the markup again.
                    Binding binding = new Binding
                    {
                        Path = new PropertyPath(LinkCommandProperty),
                        Source = this
                    };
                    span3.SetBinding(Hyperlink.CommandProperty, binding);

                    return span3;

                default:
                    throw new InvalidOperationException("Unknown tag");
            }
        }

        private static Span StyleToSpan(string style)
        {
            if (style == null)
            {
                throw new ArgumentNullException("style", "Style attribute is required on TextStyle tag");
            }

            Span span = new ObrotroSpan();
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
            // ObrotroTextStyle member. The property inherits, so nested tags take this style
            // unless they set their own.
            span.SetValue(TextStyleProperty, Enum.Parse(typeof(ObrotroTextStyle), style));
            return span;
        }

        static void SetFontSize(TextElement span, string size)
        {
            // A missing attribute leaves the size inherited from the enclosing element.
            if (size == null)
            {
                return;
            }

            // Accepts a number with an optional unit and returns device-independent pixels, so
            // "12pt" becomes 16 (12 × 96 / 72). Text it cannot parse throws.
            object val = _fontSizeConverter.ConvertFrom(size);
            if (val == null)
            {
                return;
            }
            span.FontSize = (double)val;
        }

        static void SetFontWeight(TextElement span, string weight)
        {
            // A missing attribute leaves the weight inherited from the enclosing element.
            if (weight == null)
            {
                return;
            }

            // Accepts named weights such as Bold as well as numeric weights; text it cannot parse
            // throws.
            object val = _fontWeightConverter.ConvertFrom(weight);
            if (val == null)
            {
                return;
            }
            span.FontWeight = (FontWeight)val;
        }

        static void SetFontStyle(TextElement span, string style)
        {
            // A missing attribute leaves the style inherited from the enclosing element.
            if (style == null)
            {
                return;
            }

            object val = _fontStyleConverter.ConvertFrom(style);
            if (val == null)
            {
                return;
            }
            span.FontStyle = (FontStyle)val;
        }
    }
}
