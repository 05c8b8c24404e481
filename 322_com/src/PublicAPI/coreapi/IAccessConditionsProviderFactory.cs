namespace PublicAPI.coreapi
{

	/**
  * This is an interface used to create objects of IAccessConditionParsing type.
  * 
  * @since 3.4.0
  */
	public interface IAccessConditionsProviderFactory {

		/**
			*This function will create an instance of IAccessConditionParsing type.
			* 
			* @return
			*/
		IAccessConditionParsing Create();
	}
}
