/*
 * Declares the client device's name, identifier, detected and supplied addresses and display size,
 * with string setters for both addresses, an address lookup that depends on trusting the client,
 * and copying.
 */
using com.obrotro.wing.types;

namespace com.obrotro.wing {
	/**
  * Holds information about the client's device.
  * @since 1.0.0
  * @version 2.6
  */
	public interface DeviceInfo {
		string ClientName {
			get;
			set;
		}
		string DeviceId {
			get;
			set;
		}
		bool NeedRandomId {
			get;
			set;
		}
		Address DetectedAddress {
			get;
			set;
		}

		void setDetectedAddress(string value);

		Address SuppliedAddress {
			get;
			set;
		}

		void setSuppliedAddress(string value);

		Address getAddress(bool trustClient);

		long DisplayWidth {
			get;
			set;
		}
		long DisplayHeight {
			get;
			set;
		}

		DeviceInfo Copy();
	}
}
