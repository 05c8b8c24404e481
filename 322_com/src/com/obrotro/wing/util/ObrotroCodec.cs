namespace com.obrotro.wing.util
{
	/// <summary>
	/// Text-safe byte encodings used in launch files and identifiers: "A to P" writes each byte as
	/// two letters from 'A' to 'P' (high half first), and XOR masks each byte with a key.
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
	}
}
