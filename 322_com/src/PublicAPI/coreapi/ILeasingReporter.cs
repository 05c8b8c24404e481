namespace PublicAPI.coreapi
{
	/**
  * Interface for reporting the leasing service address.
  */
	public interface ILeasingReporter {
		/// <summary>
		/// The address of the leasing service in use.
		/// </summary>
		string LeasingServiceAddress {
			get;
		}
	}
}
