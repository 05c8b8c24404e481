using System;

namespace com.obrotro.wing.util
{
	/// <summary>
	/// Standard base64 of bytes.
	/// </summary>
	public static class Base64Codec
	{
		public static string encode(byte[] data)
		{
			return Convert.ToBase64String(data);
		}
	}
}
