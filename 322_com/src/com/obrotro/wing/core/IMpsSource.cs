/*
 * Extends a source with its server list, a farm and server filter, and leasing status.
 */
using System.Collections.Generic;
using com.obrotro.wi.config;
using com.obrotro.wi.types;

namespace com.obrotro.wing.core {

	/**
	 * @since 3.0
	 */
	public interface IMpsSource: ISource {

		List<string> GetServers();
		Filter FilterFunc{get;set;}

		LeasingStatus LeasingStatus{get;}
	}

}
