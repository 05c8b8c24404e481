using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Text
{
	/// <summary>
	/// Custom DataTextBlock class is used to set the
	/// default style for the DataTextBlock to link to newly added style in generic.xaml
	/// </summary>
	public class DataTextBlock : TextBlock
	{
		/// <summary>
		/// Static constructor to link default style to DataTextBlock.
		/// </summary>
		static DataTextBlock()
		{
			// Makes WPF look up a theme style keyed by DataTextBlock instead of TextBlock's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DataTextBlock),
				new FrameworkPropertyMetadata(typeof(DataTextBlock)));
		}
	}
}
