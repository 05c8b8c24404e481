/*
 * Drives the visual states of button-like chrome from plain boolean flags rather than from real
 * input, so a template can show pressed, hover, defaulted and selected looks set by its owner.
 * Each of the four Render* properties and IsEnabled feed into UpdateStates, which sets three
 * visual state groups on every call. Changes made while running animate through transitions, but
 * the first pass on Loaded jumps straight to the right states. Subclasses add their own state
 * groups by overriding UpdateStates and calling this version first.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Pressed")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Unfocused")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Focused")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Selected")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Unselected")]
    public abstract class ButtonChromeBase : ContentControl
    {
        /// <summary>
        /// Each Render* flag defaults to false and uses RenderPropertyChanged as its change
        /// callback, so setting any of them re-evaluates every state group.
        /// </summary>
        public static readonly DependencyProperty RenderPressedProperty =
            DependencyProperty.Register(
                "RenderPressed",
                typeof(bool),
                typeof(ButtonChromeBase),
                new UIPropertyMetadata(false, RenderPropertyChanged));

        public static readonly DependencyProperty RenderMouseOverProperty =
            DependencyProperty.Register(
                "RenderMouseOver",
                typeof(bool),
                typeof(ButtonChromeBase),
                new UIPropertyMetadata(false, RenderPropertyChanged));

        public static readonly DependencyProperty RenderDefaultedProperty =
            DependencyProperty.Register(
                "RenderDefaulted",
                typeof(bool),
                typeof(ButtonChromeBase),
                new UIPropertyMetadata(false, RenderPropertyChanged));

        public static readonly DependencyProperty RenderSelectedProperty =
            DependencyProperty.Register(
                "RenderSelected",
                typeof(bool),
                typeof(ButtonChromeBase),
                new UIPropertyMetadata(false, RenderPropertyChanged));

        protected ButtonChromeBase()
        {
            // Not focusable by default, so keyboard focus passes over the chrome.
            Focusable = false;
            IsEnabledChanged += (s, e) =>
            {
                UpdateStates(true);
            };

            // Runs without transitions so the control shows its correct states at once instead of
            // animating into them when first shown.
            Loaded += (s, e) =>
            {
                UpdateStates(false);
            };
        }

        public bool RenderPressed
        {
            get
            {
                return (bool)GetValue(RenderPressedProperty);
            }
            set
            {
                SetValue(RenderPressedProperty, value);
            }
        }

        public bool RenderMouseOver
        {
            get
            {
                return (bool)GetValue(RenderMouseOverProperty);
            }
            set
            {
                SetValue(RenderMouseOverProperty, value);
            }
        }

        public bool RenderDefaulted
        {
            get
            {
                return (bool)GetValue(RenderDefaultedProperty);
            }
            set
            {
                SetValue(RenderDefaultedProperty, value);
            }
        }

        /// <summary>
        /// The shared change callback is protected so subclasses can register their own properties
        /// with it; the cast requires the owner to derive from ButtonChromeBase.
        /// </summary>
        protected static void RenderPropertyChanged(DependencyObject thisDependencyObject,
                                                    DependencyPropertyChangedEventArgs e)
        {
            var chrome = (ButtonChromeBase)thisDependencyObject;
            chrome.UpdateStates(true);
        }

        public bool RenderSelected
        {
            get
            {
                return (bool)GetValue(RenderSelectedProperty);
            }
            set
            {
                SetValue(RenderSelectedProperty, value);
            }
        }

        /// <summary>
        /// CommonStates uses this priority: disabled, then pressed, then mouse over, then normal.
        /// With IsEnabled true, RenderPressed true and RenderMouseOver true, the result is Pressed.
        /// </summary>
        protected virtual void UpdateStates(bool useTransitions)
        {
						if (!IsEnabled)
            {
                // Snaps to Normal without transitions first, so the Disabled transition starts
                // from Normal whatever state was current.
                VisualStateManager.GoToState(this, "Normal", false);
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
            else if (RenderPressed)
            {
                VisualStateManager.GoToState(this, "Pressed", useTransitions);
            }
            else if (RenderMouseOver)
            {
                VisualStateManager.GoToState(this, "MouseOver", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", useTransitions);
            }

            // The Focused state follows RenderDefaulted, not keyboard focus, and a disabled
            // control shows Unfocused.
            if (IsEnabled && RenderDefaulted)
            {
                VisualStateManager.GoToState(this, "Focused", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unfocused", useTransitions);
            }

            // Selection is set whether or not the control is enabled, so a disabled chrome can
            // still show Selected.
            if (RenderSelected)
            {
                VisualStateManager.GoToState(this, "Selected", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unselected", useTransitions);
            }
        }
    }
}
