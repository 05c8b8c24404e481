using com.obrotro.wing.core;
using com.obrotro.wing.types;

namespace PublicAPI.coreapi
{

	/**
  * This is an interface used to map tokens to claims.
  * Each IAccessConditionParsing will take the information it has been provided from the context and use it to try to find claims, it will then be passed to the next parser.
  * When no more parsers are in the list it will add the claims to the context and set the access.conditions property on the wing context with the most restriced IP address in the access conditions.
  * 
  * @since 3.4.0
  */
	public interface IAccessConditionParsing {

		/**
			* Given a wing context it should parse out the accesss contidions from a token on the wing context and perform any further parsing needed.
			* 
			* @param wingContext
			*/
		void ProcessAccessConditions(Context wingContext);
	}
}
