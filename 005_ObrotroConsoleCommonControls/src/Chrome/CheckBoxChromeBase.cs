/*
 * Adds a three-way check state group on top of the button chrome states, driven by the nullable
 * RenderChecked flag.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    [TemplateVisualState(GroupName = "CheckStates", Name = "Checked")]
    [TemplateVisualState(GroupName = "CheckStates", Name = "Unchecked")]
    [TemplateVisualState(GroupName = "CheckStates", Name = "Indeterminate")]
    public abstract class CheckBoxChromeBase : ButtonChromeBase
    {
        /// <summary>
        /// Defaults to false and reuses the base change callback, so a change reruns every state
        /// group; null selects Indeterminate.
        /// </summary>
        public static readonly DependencyProperty RenderCheckedProperty =
            DependencyProperty.Register(
                "RenderChecked",
                typeof(bool?),
                typeof(CheckBoxChromeBase),
                new UIPropertyMetadata(false, RenderPropertyChanged));

        public bool? RenderChecked
        {
            get
            {
                return (bool?)GetValue(RenderCheckedProperty);
            }
            set
            {
                SetValue(RenderCheckedProperty, value);
            }
        }

        protected override void UpdateStates(bool useTransitions)
        {
            base.UpdateStates(useTransitions);
            if (RenderChecked == true)
            {
                // Snaps to Unchecked without transitions so the Checked transition starts from
                // Unchecked, even when coming from Indeterminate.
                VisualStateManager.GoToState(this, "Unchecked", false);
                VisualStateManager.GoToState(this, "Checked", useTransitions);
            }
            else if (RenderChecked == false)
            {
                VisualStateManager.GoToState(this, "Unchecked", useTransitions);
            }
            else
            {
                // Reached only when RenderChecked is null.
                VisualStateManager.GoToState(this, "Indeterminate", useTransitions);
            }
        }
    }
}
