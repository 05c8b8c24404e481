using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using Obrotro.Console.Common;

namespace Obrotro.Console.CommonControls.Text
{
	/// <summary>
	/// Simple hyperlink which handles text being bound to it.  Note that you cannot
	/// assign to the inline collection directly (because that breaks bindings in WPF,
	/// I suppose by design)
	/// </summary>
	public class ObrotroHyperlink : Hyperlink
	{
		/// <summary>
		/// Static constructor to construct the link
		/// </summary>
		static ObrotroHyperlink()
		{
			// Makes WPF look up the theme style keyed by this type instead of Hyperlink's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ObrotroHyperlink), new FrameworkPropertyMetadata(typeof(ObrotroHyperlink)));
		}
		/// <summary>
		/// The text dependency property
		/// </summary>
		public static readonly DependencyProperty TextProperty = 
			DependencyProperty.Register("Text", typeof(String), typeof(ObrotroHyperlink), 
			new UIPropertyMetadata(string.Empty, TextChanged, CoerceTextProperty));

		/// <summary>
		/// Constructs the hyperlink
		/// </summary>
		public ObrotroHyperlink()
		{
			// Starts with one empty run so the link has an inline before any text arrives.
			this.Inlines.Add(string.Empty);
		}

		/// <summary>
		/// The text
		/// </summary>
		public String Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// Forces the text to not be null
		/// </summary>
		/// <param name="d">this</param>
		/// <param name="basevalue">the value</param>
		/// <returns>The string</returns>
		private static object CoerceTextProperty(DependencyObject d, object basevalue)
		{	 
			// Null becomes empty, so Text never returns null.
			return basevalue == null ? string.Empty : basevalue;     
		}

		/// <summary>
		/// The text changed dependency property handler
		/// </summary>
		/// <param name="d">this</param>
		/// <param name="dependencyPropertyChangedEventArgs">event object</param>
		private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			((ObrotroHyperlink)d).TextChanged();
		}

		/// <summary>
		/// The updated the text logic
		/// </summary>
		private void TextChanged()
		{
			// Deferred to Loaded priority. If the link is still not loaded when this runs, the
			// inlines keep their previous content.
			Dispatcher.BeginInvoke(new System.Action(UpdateText), DispatcherPriority.Loaded);
		}

		/// <summary>
		/// Updates the inlines collection with the text property value
		/// </summary>
		private void UpdateText()
		{
			if (IsLoaded)
			{
				// Replaces all inlines with a single run, which drops any content added inline.
				this.Inlines.Clear();
				this.Inlines.Add(this.Text ?? string.Empty);
			}
		}
	}
}
