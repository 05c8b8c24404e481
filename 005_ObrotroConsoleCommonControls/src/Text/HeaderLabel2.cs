using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Text
{
	/// <summary>
	/// Custom HeaderLabel2 class is used to set the 
	/// default style for the HeaderLabel2 to link to newly added style in generic.xaml
	/// </summary>
	public class HeaderLabel2 : Label
	{
		/// <summary>
		/// Static constructor to link default style to HeaderLabel2
		/// </summary>
		static HeaderLabel2()
		{
			// Makes WPF look up a theme style keyed by HeaderLabel2 instead of Label's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderLabel2),
				new FrameworkPropertyMetadata(typeof(HeaderLabel2)));
		}
	}
}
