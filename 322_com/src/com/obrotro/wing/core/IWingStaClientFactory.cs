namespace com.obrotro.wing.core {

	using PublicAPI.coreapi;

	/// A thin abstraction to the STA publication service.
	public interface IWingStaClientFactory {
		/// <summary>
		/// Builds a client for the given STA group.
		/// </summary>
		IStaClient Create(config.STAGroup staGroup);
	}
}
