using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Text
{
	/// <summary>
	/// Custom HeaderLabel3 class is used to set the 
	/// default style for the HeaderLabel3 to link to newly added style in generic.xaml
	/// </summary>
	public class HeaderLabel3 : Label
	{
		/// <summary>
		/// Static constructor to link default style to HeaderLabel3
		/// </summary>
		static HeaderLabel3()
		{
			// Makes WPF look up a theme style keyed by HeaderLabel3 instead of Label's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderLabel3),
				new FrameworkPropertyMetadata(typeof(HeaderLabel3)));
		}
	}
}
