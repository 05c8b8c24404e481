namespace com.obrotro.wing.config {
	using com.obrotro.wing.types;

	/// <summary>
	/// Accepts client addresses inside a subnet, given as an address and a mask
	/// ("10.0.0.0/255.0.0.0").
	/// </summary>
	public class AddressMaskCondition : AddressCondition {

		private readonly IPv4Address address;
		private readonly IPv4Address mask;

		public AddressMaskCondition(IPv4Address address, IPv4Address mask) {
			this.address = address;
			this.mask = mask;
		}

		/// <summary>
		/// An address that isn't an IPv4 address (or null) is not accepted.
		/// </summary>
		public bool test(string clientAddress) {
			uint value;
			if (!IPv4Address.TryParse(clientAddress, out value)) {
				return false;
			}
			return (value & mask.Value) == (address.Value & mask.Value);
		}
	}
}
