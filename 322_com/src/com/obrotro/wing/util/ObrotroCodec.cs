namespace com.obrotro.wing.util
{
	/// <summary>
	/// Text-safe byte encodings used in launch files and identifiers: "A to P" writes each byte as
	/// two letters from 'A' to 'P' (high half first), XOR masks each byte with a key, and base64.
	/// </summary>
	public static class ObrotroCodec
	{
		public static string encodeAtoP(byte[] data)
		{
			var chars = new char[data.Length * 2];
			for (int i = 0; i < data.Length; i++)
			{
				chars[2 * i] = (char)('A' + (data[i] >> 4));
				chars[2 * i + 1] = (char)('A' + (data[i] & 0x0F));
			}
			return new string(chars);
		}

		public static byte[] encodeXOR(byte[] data, byte key)
		{
			var result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				result[i] = (byte)(data[i] ^ key);
			}
			return result;
		}

		/// <summary>The inverse of encodeAtoP.</summary>
		public static byte[] decodeAtoP(string data)
		{
			var result = new byte[data.Length / 2];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (byte)(((data[2 * i] - 'A') << 4) | (data[2 * i + 1] - 'A'));
			}
			return result;
		}

		/// <summary>XOR is its own inverse.</summary>
		public static byte[] decodeXOR(byte[] data, byte key)
		{
			return encodeXOR(data, key);
		}

		public static char[] b64Encode(byte[] data)
		{
			return System.Convert.ToBase64String(data).ToCharArray();
		}

		public static byte[] base64Decode(char[] data)
		{
			return System.Convert.FromBase64CharArray(data, 0, data.Length);
		}
	}
}
