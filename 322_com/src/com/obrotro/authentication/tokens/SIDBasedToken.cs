namespace com.obrotro.authentication.tokens {
	/*
	 * A token that adds SID information to the normal access model.
	 * 
	 * @since 2.4.0
	 */
	public interface SIDBasedToken: AccessToken {
		/// <summary>
		/// Both may be null until an identity lookup fills them in.
		/// </summary>
		string UserSid { get; set; }
		string[] GroupSids { get; set; }
	}
}
