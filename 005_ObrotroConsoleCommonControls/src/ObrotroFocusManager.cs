using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;


namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// This class is used to move the keyboard focus to any user control or framework element
    /// In Panel addtion to Window we need to add ObrotroFocusManager.FocusedElement = True
    /// In UserControl addition to other methods we need to make ObrotroFocusManager.CommonFocusedElement = True
    /// This is for automatic screen reader support.
    /// </summary>
    public static class ObrotroFocusManager
    {
        #region Attached Properties

        /// <summary>
        /// Attached property to handle focus moving only on the context of the Screen Reader
        /// </summary>
        public static readonly DependencyProperty ScreenReaderFocusedElementProperty =
           DependencyProperty.RegisterAttached("ScreenReaderFocusedElement",
            typeof(bool),
            typeof(ObrotroFocusManager),
            new FrameworkPropertyMetadata(false,
            (s, e) =>
            {
                // The new value is never inspected. Any change, including back to false, attaches
                // the handlers again and moves focus.
                FrameworkElement fwe = s as FrameworkElement;
                if (fwe == null)
                {
                    // Thrown from the change callback, so the error surfaces where the property is
                    // set, for example while XAML is loaded.
                    throw new InvalidOperationException("This DependencyProperty must be added to a framework element");
                }
                // ScreenReader.Enabled is read only at the moment the property changes. Turning
                // the screen reader on or off later neither attaches nor removes these handlers.
                if (!ScreenReader.Enabled)
                {
                    //If screen reader is not enabled we don't do anything.
                    return;
                }
                // Focus is taken again each time the element becomes visible, for example when a
                // hidden tab or panel is shown. The handler is never detached.
                fwe.IsVisibleChanged += new DependencyPropertyChangedEventHandler(SetFocus);
                // An element that is not yet loaded cannot take focus, so the attempt waits for
                // its Loaded event.
                if (fwe.IsLoaded)
                {
                    Focus(fwe);
                }
                else
                {
                    fwe.Loaded += new RoutedEventHandler(FrameworkElementLoaded);
                }
            }));

        /// <summary>
        /// Attached property to handle usercontrol focus moving. 
        /// Modification needed to localization FocusManager to conform to base control, Obrotro/Microsoft policy
        /// </summary>
        public static readonly DependencyProperty CommonFocusedElementProperty =
            DependencyProperty.RegisterAttached("CommonFocusedElement",
            typeof(bool),
            typeof(ObrotroFocusManager),
            new FrameworkPropertyMetadata(false,
            (s, e) =>
            {
                FrameworkElement fwe = s as FrameworkElement;
                if (fwe == null)
                {
                    throw new InvalidOperationException("This DependencyProperty must be added to a framework element");
                }
                // There is no screen reader check here, so this property moves focus whether or
                // not a screen reader is on.
                fwe.IsVisibleChanged += new DependencyPropertyChangedEventHandler(SetFocus);
                if (fwe.IsLoaded)
                {
                    Focus(fwe);
                }
                else
                {
                    fwe.Loaded += new RoutedEventHandler(FrameworkElementLoaded);
                }
            }));

        /// <summary>
        /// Attached property to handle focus moving for Windows/Panel
        /// </summary>
        public static readonly DependencyProperty FocusedElementProperty =
             DependencyProperty.RegisterAttached("FocusedElement",
             typeof(bool),
             typeof(ObrotroFocusManager),
             new FrameworkPropertyMetadata(false,
             (s, e) =>
             {
                 FrameworkElement fwe = s as FrameworkElement;
                 if (fwe == null)
                 {
                     throw new InvalidOperationException("This DependencyProperty must be added to a framework element");
                 }
                 // This is the reverse of ScreenReaderFocusedElement. For a given screen reader
                 // state, only one of the two properties acts.
                 if (ScreenReader.Enabled)
                 {
                     //If screen reader is enabled we don't do anything.
                     //Use ScreenReaderFocusedElement if you need keyboard focus moved to element.
                     return;
                 }
                

                 fwe.IsVisibleChanged += new DependencyPropertyChangedEventHandler(SetFocus);
                 if (fwe.IsLoaded)
                 {
                     Focus(fwe);
                 }
                 else
                 {
                     fwe.Loaded += new RoutedEventHandler(FrameworkElementLoaded);
                 }
             }));
        #endregion

        #region Public Methods
        #region Attached Property accessors
        /// <summary>
        /// Get accessor for ScreenReaderFocusedElement
        /// </summary>
        /// <param name="obj">DependencyObject instance</param>
        /// <returns>Flag to indicate whether a framework element is focused element on context of screen reader.</returns>
        public static Boolean GetScreenReaderFocusedElement(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(ScreenReaderFocusedElementProperty);
        }

        /// <summary>
        /// Set accessor for ScreenReaderFocusedElement
        /// </summary>
        /// <param name="obj">DependencyObject instance</param>
        /// <param name="value">Flag to indicate whether a framework element is focused element on context of screen reader ONLY.</param>
        public static void SetScreenReaderFocusedElement(DependencyObject obj, Boolean value)
        {
            obj.SetValue(ScreenReaderFocusedElementProperty, value);
        }
        /// <summary>
        /// Get accessor for CommonFocusedElement
        /// </summary>
        /// <param name="obj">DependencyObject instance</param>
        /// <returns>Flag to indicate whether a framework element is focused element.</returns>
        public static Boolean GetCommonFocusedElement(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(CommonFocusedElementProperty);
        }

        /// <summary>
        /// Set accessor for CommonFocusedElement
        /// </summary>
        /// <param name="obj">DependencyObject instance</param>
        /// <param name="value">Flag to indicate whether a framework element is focused element.</param>
        public static void SetCommonFocusedElement(DependencyObject obj, Boolean value)
        {
            obj.SetValue(CommonFocusedElementProperty, value);
        }
        /// <summary>
        /// Get accessor for FocusedElement
        /// </summary>
        /// <param name="obj">DependencyObject instance</param>
        /// <returns>Flag to indicate whether a framework element is focused element on context other than screen reader.</returns>
        public static Boolean GetFocusedElement(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(FocusedElementProperty);
        }

        /// <summary>
        /// Set accessor for FocusedElement
        /// </summary>
        /// <param name="obj">DependencyObject instance</param>
        /// <param name="value">Flag to indicate whether a framework element is focused element.</param>
        public static void SetFocusedElement(DependencyObject obj, Boolean value)
        {
            obj.SetValue(FocusedElementProperty, value);
        }
        #endregion
        #endregion

        #region Private Definitions

        /// <summary>
        /// function to move the keyboard focus to any framework element.
        /// </summary>
        /// <param name="sender">Dependency Object Instance</param>
        /// <param name="e">Event data</param>
        private static void SetFocus(object sender, DependencyPropertyChangedEventArgs e)
        {
            // We will only perform anything if the value of IsVisible changed to true.
            if ((bool)e.NewValue)
            {
                // The as-cast gives null for a sender that is not a UIElement, and Focus ignores
                // null.
                Focus(sender as UIElement);
            }
        }

        /// <summary>
        /// Loaded event handler for framework elements which are not loaded when attempting to apply focus or
        /// it is possible that multiple items of control hierarchy have attached property ObrotroFocusManager.FocusedElement set to true
        /// </summary>
        /// <param name="sender">FrameworkElement that has loaded event</param>
        /// <param name="e">Routed event args</param>
        private static void FrameworkElementLoaded(object sender, RoutedEventArgs e)
        {
            // Suppress the event if the same event is being handled on the ancestor.
            if (e.OriginalSource != sender) return;
            // We will perform an action which will set the focus on the control.
            Focus(sender as UIElement);
        }

        /// <summary>
        /// Function to set focus
        /// </summary>
        /// <param name="element">UI Element to set focus</param>
        public static void Focus(UIElement element)
        {
            // A null element is ignored. SetFocus and FrameworkElementLoaded pass null when the
            // sender is not a UIElement.
            if (element == null) return;

            // Focus returns false when the element cannot take focus yet. One retry is queued at
            // Input priority, which runs after pending Render and Loaded work.
            if (!element.Focus())
            {
                // Seems like Focus was a failure, try again with Dispatcher.
                element.Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action)(() =>
                {
                    // The result of the retry is not checked, and no further attempt follows.
                    element.Focus();
                }));
            }
            
        }

        #endregion
    }
}
