using System;
using System.Text;
using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
	/// <summary>
	/// String encoding extensions
	/// </summary>

	public static class StringEncoderExtensions
	{
		// Hybrid URL friendly web safe Base64 implementation which includes all
		// elements of url encoding except padding. Padding is removed by default.
		// Our current spec is using a URL friendly implementation which substitutes 
		// '*' for '=', '_' for '/' and '-' for '+'

		/// <summary>
		/// Encodes a Websafe Base64 Encoded string
		/// </summary>
		/// <param name="data">The data to transform</param>
        public static string ToWebsafeBase64(this byte[] data, bool removePadding = true)
		{
			if (data == null)
				return null;
			if (data.Length == 0)
				return "";

            string result = Convert.ToBase64String(data);

            // Remove all padding characters
            if (removePadding)
            {
                result = result.TrimEnd('=');
            }

            StringBuilder builder = new StringBuilder(result);
			builder.Replace('+', '-');
			builder.Replace('/', '_');
			builder.Replace('=', '*');

			return builder.ToString();
		}

        /// <summary>
        /// Encodes a string into a Websafe Base64 Encoded string using UTF-8 encoding
        /// </summary>
        /// <param name="data">The string to transform</param>
        public static string ToWebsafeBase64(this string data, bool removePadding = true)
        {
            if (data == null)
                return null;
            if (data.Length == 0)
                return "";

            return (Encoder.GetBytes(data).ToWebsafeBase64(removePadding));
        }

		/// <summary>
		/// Decodes a Websafe Base64 Encoded string
		/// </summary>
		/// <param name="websafeBase64">The websafe base64 encoded string to decode</param>
		public static byte[] FromWebsafeBase64(this string websafeBase64)
		{
			if (null == websafeBase64)
				return null;
			if (0 == websafeBase64.Length)
				return new byte[0];

			StringBuilder builder = new StringBuilder(websafeBase64);
			builder.Replace('*', '=');
			builder.Replace('_', '/');
			builder.Replace('-', '+');

			var input = builder.ToString();

			int lengthMod4 = ( 3 * input.Length ) % 4;
			switch (lengthMod4)
			{
			case 1:  // Missing a single '='
				builder.Append( '=' );
				break;
			case 2:
				builder.Append( "==" );
				break;
			}

            return Convert.FromBase64String(builder.ToString());
            }

        public static string StringFromWebsafeBase64(this string websafeBase64)
		{
			return Encoder.GetString(FromWebsafeBase64(websafeBase64));
		}

        /// <summary>
        /// Encodes a string into a Base64 Encoded string using UTF-8 encoding
        /// </summary>
        /// <param name="data">The string to transform</param>
        public static string StringToBase64(this string data)
        {
            if (data == null)
                return null;
            if (data.Length == 0)
                return "";

            return (Convert.ToBase64String(Encoder.GetBytes(data)));
        }

        /// <summary>
        /// Decodes a string from base64 Encoded string using UTF-8 encoding
        /// </summary>
        /// <param name="data">The string to decode from the base64 encoded string</param>
        public static string StringFromBase64(this string data)
        {
            if (data == null)
                return null;
            if(data.Length == 0)
                return "";

            return (Encoder.GetString(data.FromBase64()));
        }

        /// <summary>
        /// Encodes a Base64 Encoded string
        /// </summary>
        /// <param name="data">The data to transform</param>
        public static string ToBase64(this byte[] data)
        {
            if (data == null)
                return null;
            if (data.Length == 0)
                return "";

            return (Convert.ToBase64String(data));
        }

        /// <summary>
        /// Decodes a Base64 Encoded string
        /// </summary>
        /// <param name="data">The base64 encoded string to decode</param>
        public static byte[] FromBase64(this string data)
        {
            if (data == null)
                return null;
            else
                return (Convert.FromBase64String(data));
        }

		/// <summary>
		/// Url Safe Encoding
		/// </summary>
		/// <param name="toEncode"></param>
		/// <returns></returns>
        public static string UrlDataEncode(this string toEncode)
		{
			return Uri.EscapeDataString(toEncode);
		}

		/// <summary>
		/// URL data decoding
		/// </summary>
		/// <param name="toDecode"></param>
		/// <returns></returns>
        public static string UrlDataDecode(this string toDecode)
		{
			return Uri.UnescapeDataString(toDecode);
		}

		/// <summary>
		/// Encodes a byte array in to a hexadecimal encoded string
		/// </summary>
		/// <param name="toEncode">The byte array to encode</param>
        public static string ToHex(this byte[] toEncode)
		{
			string result = string.Join(String.Empty, 
				Array.ConvertAll<byte, string>(toEncode, x => x.ToString("X2")));
			return result;
		}

		/// <summary>
		/// Decodes a hexadecimal encoded string into a byte array
		/// </summary>
		/// <param name="hex">The hexadecimal encoded string to decode</param>
        public static byte[] FromHex(this string hex)
		{
            if (hex == null)
				return null;
			if (hex.Length == 0)
				return new byte[0];

			int numChars = hex.Length;
			byte[] bytes = new byte[numChars / 2];
			for (int i = 0; i < numChars; i += 2)
			{
				bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
			}

			return bytes;
		}

		/// <summary>
		/// Single instance is provided publicly for convenience.
		/// </summary>
		public static readonly Encoding Encoder = new UTF8Encoding(false);
	}
}
