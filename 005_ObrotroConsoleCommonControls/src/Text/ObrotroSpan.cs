using System.Windows;
using System.Windows.Documents;

namespace Obrotro.Console.CommonControls.Text
{
	/// <summary>
	/// Helper span to allow us to style spans in XAML
	/// </summary>
	public class ObrotroSpan : Span
	{
		/// <summary>
		/// Static constructor to construct the span
		/// </summary>
		static ObrotroSpan()
		{
			// Makes WPF look up a theme style keyed by ObrotroSpan instead of Span's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ObrotroSpan), new FrameworkPropertyMetadata(typeof(ObrotroSpan)));
		}

		/// <summary>
		/// Contructs the ObrotroSpan
		/// </summary>
		public ObrotroSpan() {}
	}
}
