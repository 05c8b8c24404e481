using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Text
{
	/// <summary>
	/// Custom HeaderLabel class is used to set the 
	/// default style for the HeaderLabel to link to newly added style in generic.xaml
	/// </summary>
	public class HeaderLabel : Label
	{
		/// <summary>
		/// Static constructor to link default style to HeaderLabel
		/// </summary>
		static HeaderLabel()
		{
			// Makes WPF look up a theme style keyed by HeaderLabel instead of Label's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderLabel),
				new FrameworkPropertyMetadata(typeof(HeaderLabel)));
		}
	}
}
