using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Text
{
	/// <summary>
	/// Custom FieldLabel1 class is used to set the 
	/// default style for the FieldLabel1 to link to newly added style in generic.xaml
	/// </summary>
	public class FieldLabel1 : Label
	{
		/// <summary>
		/// Static constructor to link default style to FieldLabel1
		/// </summary>
		static FieldLabel1()
		{
			// Makes WPF look up a theme style keyed by FieldLabel1 instead of Label's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(FieldLabel1),
				new FrameworkPropertyMetadata(typeof(FieldLabel1)));
		}
	}
}
