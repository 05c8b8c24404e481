using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Text
{
	/// <summary>
	/// Custom FieldLabel2 class is used to set the 
	/// default style for the FieldLabel2 to link to newly added style in generic.xaml
	/// </summary>
	public class FieldLabel2 : Label
	{
		/// <summary>
		/// Static constructor to link default style to FieldLabel2
		/// </summary>
		static FieldLabel2()
		{
			// Makes WPF look up a theme style keyed by FieldLabel2 instead of Label's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(FieldLabel2),
				new FrameworkPropertyMetadata(typeof(FieldLabel2)));
		}
	}
}
