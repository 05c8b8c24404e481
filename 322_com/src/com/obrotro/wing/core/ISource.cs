namespace com.obrotro.wing.core {
	/**
	 * An interface to control sources of any information. (i.e. XML, XenApp QDB etc...)
	 * 
	 * @since 1.6.0
	 */
	public interface ISource: IProvider, PasswordChanger, AccessTokenValidator, AccountFormatConverter, IdentityInfoRequester {

		/**
		 * @return The name of this source.
		 * @since 2.0.0
		 */
		string Name {get;}

		/**
		 * @return does the aggregator need to have authenication information to search
		 */
		bool RequiresAuthentication {get;}

		/**
		 * @return if  the aggregations required to continute successfully find resources.
		 */
		bool IsRequired {get;}
	}
}
