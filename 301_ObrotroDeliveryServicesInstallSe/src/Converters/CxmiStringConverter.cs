using System;
using System.Globalization;
using System.Windows.Data;
using Obrotro.Cxmi.Common;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Converters
{
	/// <summary>
	/// Converts a resource string key to the string it represents in the current culture.
	/// </summary>
	[ValueConversion(typeof(object), typeof(string))]
	public class CxmiStringConverter : IValueConverter
	{
		/// <summary>
		/// The bound value is ignored; the resource key comes from the converter parameter.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return CxmiResourceManager.GetString(parameter as string);
		} 

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Returns the key itself, or an empty string if the key is null or empty, not the
			// original value.
			var key = (string)parameter;

			return !string.IsNullOrEmpty(key) ? key : string.Empty;
		}
	}
}
