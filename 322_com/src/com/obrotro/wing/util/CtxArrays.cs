namespace com.obrotro.wing.util
{
	/// <summary>
	/// Array helpers.
	/// </summary>
	public static class CtxArrays
	{
		/// <summary>
		/// True when both are null, or both hold the same bytes in the same order.
		/// </summary>
		public static bool AreEqual(byte[] a, byte[] b)
		{
			return AreEqual<byte>(a, b);
		}

		public static bool AreEqual(char[] a, char[] b)
		{
			return AreEqual<char>(a, b);
		}

		private static bool AreEqual<T>(T[] a, T[] b) where T : System.IEquatable<T>
		{
			if (a == null || b == null)
			{
				return a == b;
			}
			if (a.Length != b.Length)
			{
				return false;
			}
			for (int i = 0; i < a.Length; i++)
			{
				if (!a[i].Equals(b[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>A shallow copy of the array.</summary>
		public static T[] CreateCopy<T>(T[] source)
		{
			return (T[])source.Clone();
		}
	}
}
