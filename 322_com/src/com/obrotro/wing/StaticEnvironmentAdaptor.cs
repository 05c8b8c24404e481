using System.IO;

namespace com.obrotro.wing {

	/// Represents access to the static environment that is shared across users,
	/// such as the requesting application and its resources.
	public interface StaticEnvironmentAdaptor {

		string RequestingApplication {
			get;
		}

		/// <summary>
		/// Lists the entries under path, resolved against root.
		/// </summary>
		string[] listResourcePath(string root, string path);

		/// <summary>
		/// Opens a stream on a static resource; the caller must close it.
		/// </summary>
		Stream getResourceStream(string root, string path);
	}
}
