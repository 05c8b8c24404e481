/*
 * Holds the resource type string constant used for folders.
 */
namespace com.obrotro.wing.core {

	public static class ResourceType {

		public const string FOLDER = "Obrotro.Folder";
	}
}
