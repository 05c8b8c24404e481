namespace com.obrotro.wing.rade {

	/// The Remote Application Discovery Service is responsible for checking incoming requests from WingPN receivers
  public interface RadeService {

	  /// <summary>
	  /// Takes a discovery request as XML and returns the reply as XML.
	  /// </summary>
	  string parseRadeRequests(string xml);
	}
}
