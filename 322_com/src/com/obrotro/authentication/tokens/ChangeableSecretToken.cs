/*
 * Token interface that adds a way to set a new secret value.
 */
namespace com.obrotro.authentication.tokens {
	using System;

	public interface ChangeableSecretToken: AccessToken{
		void setSecret(String value);
	}
}
