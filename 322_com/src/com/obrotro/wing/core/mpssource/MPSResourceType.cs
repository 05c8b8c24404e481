namespace com.obrotro.wing.core.mpssource {

	/// An enumeration-like class for the types of provider the MPS provider can contain.
	public static class MPSResourceType {

		/// <summary>
		/// Types of resource that an MPS provider can hold.
		/// </summary>
		public const string APPLICATION = "Obrotro.MPS.Application";

		public const string DOCUMENT = "Obrotro.MPS.Document";

		public const string SESSION = "Obrotro.MPS.Session";
		
		public const string CURRENT_SESSIONS = "Obrotro.MPS.CurrentSessions";
		
		public const string DESKTOP = "Obrotro.MPS.Desktop";
	}
}
