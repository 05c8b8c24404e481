using com.obrotro.wing.types;

namespace com.obrotro.wing {

	/*
	 * A representation of an object that knows how to inform the system and possibly the user what they may be able to do to fix
	 * the system from a given exception.
	 * 
	 * @since 1.6.0
	 */
	public interface ResolvableException {

		/*
		 * @return A ServerResponse.RESOLUTION * array representing the solutions available currently to resolve the exception.
		 * 
		 * @since 1.6.0
		 */
		ErrorResolution[] SuggestedResolutions {get;}

		/*
		 * @param resolution The resolution to query for.  May be ServerResponse.RESOLUTION_NONE to say that this exception does not provide resolutions.
		 * @return true if the given resolution is in the set of suggested resolutions, else false.
		 * 
		 * @since 1.6.0
		 */
		bool HasSuggestedResolution(ErrorResolution resolution);
	}
}
