using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Obrotro.DeliveryServices.Install.Tools.Shared.Resources;
using Forms = System.Windows.Forms;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.Controls
{
    /// <summary>
    ///     Interaction logic for HelpIcon.xaml
    /// </summary>
    public partial class HelpIcon
    {
        /// <summary>
        /// F12 opens the tooltip and F1 opens the help file. Both keys are handled on key-up from
        /// the target control.
        /// </summary>
        private const Key s_toolTipKey = Key.F12;
        private const Key s_helpKey = Key.F1;
        /// <summary>
        /// Names the HelpIcon that the host control finds with FindName. Setting it hooks the key
        /// handler on that control.
        /// </summary>
        public static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached("Target",
            typeof (String), typeof (HelpIcon), new FrameworkPropertyMetadata(String.Empty, OnTargetChanged));

        /// <summary>
        /// Inherited lookup: the help file is searched up the visual tree from the icon.
        /// </summary>
        public static readonly DependencyProperty FilenameProperty = DependencyProperty.RegisterAttached("Filename",
            typeof (String), typeof (HelpIcon));

        public static readonly DependencyProperty KeywordProperty = DependencyProperty.Register("Keyword",
            typeof (String), typeof (HelpIcon));

        // when we show with key hints they are opened by a multiple levels of heirarchy 
        // so an individual helpicon can't track whether it is currently open or not
        // however when we show it using the Show ToolTip event it does track this. 
        // The problem is we have to open it manually for key hint activation, so we 
        // instruct the helpicon to do any subsequent activations with this flag so the
        // tooltip doesn't take on any of the special attributes that normal mouse-overs rely on

        private bool _isOpenedByToolTipService;

        // this keeps track of the most recently opened tooltip in this app domain so we can close
        // if it is opened via key hint and then we pop up another
        private static ToolTip s_curTooltip;

        public HelpIcon()
        {
            InitializeComponent();
            // Zero delay and the largest duration make a hover show at once and stay open.
            ToolTipService.SetInitialShowDelay(this, 0);
            ToolTipService.SetShowDuration(this, Int32.MaxValue);
        }

        public String Keyword
        {
            get { return (String) GetValue(KeywordProperty); }
            set { SetValue(KeywordProperty, value); }
        }

        private void ShowtToolTip()
        {
            if (_isOpenedByToolTipService)
            {
                // as there is an early exit for checking special keystrokes with the
                // tooltip showing, we should never get here. this is just a safety check
                // in case we ever add key events to the tooltip as well
                return;
            }

            // Reuses a ToolTip that was set directly. Any other content is wrapped in a new
            // ToolTip each time.
            ToolTip tooltip = ToolTip as ToolTip;

            if (tooltip == null)
            {
                tooltip = new ToolTip();
                tooltip.Content = ToolTip;
            }

            // Remembered statically so that Escape, or the next tooltip opening, can close it.
            s_curTooltip = tooltip;
            SetPlacement(s_curTooltip, this);

            s_curTooltip.IsOpen = true;
        }

        private void ShowHelp()
        {
            String filename = FindFilename(this);

            if (String.IsNullOrEmpty(filename))
            {
                return;
            }

            if (!String.IsNullOrEmpty(Keyword))
            {
                // With a keyword the matching topic id is opened. Without one the file opens at
                // its default page.
                Forms.Help.ShowHelp(null, filename, Forms.HelpNavigator.TopicId, Keyword);
            }
            else
            {
                Forms.Help.ShowHelp(null, filename);
            }
        }

        private static HelpIcon GetHelpIcon(FrameworkElement control)
        {
            String himname = GetTarget(control);
            // Returns null when no HelpIcon by that name is in scope. The cast throws if the named
            // element is not a HelpIcon.
            return (HelpIcon) control.FindName(himname);
        }

        private static String FindFilename(DependencyObject o)
        {
            if (o != null)
            {
                String filename = GetFilename(o);

                if (String.IsNullOrEmpty(filename))
                {
                    // Recurses up the visual tree. Returns null at the root if no ancestor sets a
                    // filename.
                    return FindFilename(VisualTreeHelper.GetParent(o));
                }

                return filename;
            }

            return null;
        }

        public static String GetTarget(DependencyObject obj)
        {
            return (String) obj.GetValue(TargetProperty);
        }

        public static void SetTarget(DependencyObject obj, String value)
        {
            obj.SetValue(TargetProperty, value);
        }

        public static String GetFilename(DependencyObject obj)
        {
            return (String) obj.GetValue(FilenameProperty);
        }

        public static void SetFilename(DependencyObject obj, String value)
        {
            obj.SetValue(FilenameProperty, value);
        }

        private static void SetPlacement(DependencyObject tooltip, UIElement helpIcon)
        {
            ToolTipService.SetPlacement(tooltip, System.Windows.Controls.Primitives.PlacementMode.Relative);
            ToolTipService.SetPlacementTarget(tooltip, helpIcon);
            // Places the tooltip 30 units to the right of the icon.
            ToolTipService.SetHorizontalOffset(tooltip, 30);
        }

        private static void OnTargetChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            if (!(o is FrameworkElement))
            {
                throw new InvalidOperationException("Invalid object type, must derive from FrameworkElement");
            }

            // this is not very efficient for a propertygrid because all the elements in the grid have multiple 
            // attached properties of this type, and this signal will fire multiple times for each element.
            // In order to optimize it we need to to be able to detect where the currently focused element
            // is located and route the events to it, or just add the event handler to each property in the grid
            // and not use bubbling. this is only run when the target property attached 
            // property is registered and it would be overkill unless we write a method to keep track
            // of the currently focused element and only add/removed the event handler when we change to a
            // different property
            ((FrameworkElement) o).PreviewKeyUp += ControlOnPreviewKeyUp;
        }

        protected override void OnToolTipOpening(ToolTipEventArgs e)
        {
            // this keeps the last tooltip from displaying erroneously 
            // between the point where we do a PreviewKeyDown, and the handler fires
            if (s_curTooltip != null)
            {
                s_curTooltip.IsOpen = false;
            }

            SetPlacement(this, this);

            // tooltip service is meant to working in conjuction with UI framework
            // so we have to use the extra parameter in ToolTipService.ShowToolTip
            // to tell us in OnWhatever events that we want to do anything different.
            // we need to have this because we want to give a detached appearance when
            // shown via key hints
            _isOpenedByToolTipService = true;

            base.OnToolTipOpening(e);
        }

        protected override void OnToolTipClosing(ToolTipEventArgs e)
        {
            base.OnToolTipClosing(e);
            // Cleared after the base call so the flag stays set while the close runs.
            _isOpenedByToolTipService = false;
        }

        private static void ControlOnPreviewKeyUp(Object sender, KeyEventArgs args)
        {
            if (args.Key == s_toolTipKey)
            {
                HelpIcon helpIcon = GetHelpIcon((FrameworkElement) sender);

                if (helpIcon != null)
                {
                    helpIcon.ShowtToolTip();
                }

                // F12 is marked handled even when no icon is found. F1 is marked handled only when
                // an icon exists.
                args.Handled = true;
            }
            else if (args.Key == Key.Escape)
            {
                // in some cases where we call OnPreviewKeyUp manually for the boss key
                // so we don't want to always depend on shortcut handling by wpf to close 
                // the tooltip either. this happens when we already have an open tooltip
                // and we close it and call keyup manually for Escape to close the proppane
                if (s_curTooltip != null)
                {
                    s_curTooltip.IsOpen = false;
                    s_curTooltip = null;
                    args.Handled = true;
                }
            }
            else if (args.Key == s_helpKey)
            {
                HelpIcon helpIcon = GetHelpIcon((FrameworkElement) sender);

                if (helpIcon != null)
                {
                    helpIcon.ShowHelp();
                    args.Handled = true;
                }
            }
        }
    }
}
