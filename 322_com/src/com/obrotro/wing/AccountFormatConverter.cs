using System.Collections.Generic;
using com.obrotro.wing.types;

namespace com.obrotro.wing {
	/**
	 * An interface representing the ability to convert accounts from various formats.
	 * 
	 * @since 3.0.0
	 */
	public interface AccountFormatConverter {

		/**
		 * Given a list of accounts in the internal format of the source, provide a map mapping them to respective Domain/User/SID combos.
		 * 
		 * If the id's can be mapped for some but not all of them, it should return successfully and not map those it cannot map.
		 * 
		 * @param accountInfos The collection of account to retrieve full detailt of
		 * @return the a map of objects with found full info
		 */

		Dictionary<AccountInformation, FullAccountInfo> getFullAccountInfo(IEnumerable<AccountInformation> accountInfos);
	}

}
