/*
 * Content control for a wizard page with a HelpText string dependency property that defaults to
 * null. The static constructor registers that property and points the default style key at
 * CustomPage, so a theme style keyed on this type applies.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Install.ServerSetup
{
	public class CustomPage : ContentControl 
	{
		public string HelpText
		{
			get { return (string) GetValue(HelpTextProperty); }
			set { SetValue(HelpTextProperty, value); }
		}

		public static readonly DependencyProperty HelpTextProperty;

        static CustomPage()
        {
            HelpTextProperty= DependencyProperty.Register(
                "HelpText", typeof(string), typeof(CustomPage), new FrameworkPropertyMetadata(null));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomPage), new FrameworkPropertyMetadata(typeof(CustomPage)));
        }
	}
}
