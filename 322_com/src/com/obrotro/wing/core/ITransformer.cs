namespace com.obrotro.wing.core {
	/// The interface to use to transform content from one type of provider to another.
	/// A transformer objects takes the resources of the raw source it is contained in and "transforms" them into the resources
	/// the "transform" provider defines.
	/// @since 1.0.0

	public interface ITransformer: IProvider {

		/// <summary>
		/// The provider this transformer takes resources from; it may be another transformer.
		/// </summary>
		IProvider Source {get;}
	}
}
