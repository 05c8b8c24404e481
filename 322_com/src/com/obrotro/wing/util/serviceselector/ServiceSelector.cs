namespace com.obrotro.wing.util.serviceselector {
	
	/// @since 1.5.0

	public interface ServiceSelector<TService> where TService : class {
		///  clients of this class call this method to get a net node to interact with
		/// @return TService object
		TService getService(bool reduceBypassDuration = true);

		/// implementing classes should report whether the service is marked as failed
		/// @param TService service object
		bool isFailed(TService service);

		/// implementing classes should add the failed service to a runtime hashmap
		/// @param TService service object
		void markFailed(TService service);
	}
}
