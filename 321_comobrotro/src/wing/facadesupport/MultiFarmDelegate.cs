/*
 * Checks an AccessToken and returns its AccessTokenValidity.
 */
using com.obrotro.authentication.tokens;

namespace com.obrotro.wing.facadesupport
{
    public delegate AccessTokenValidity MultiFarmDelegate(AccessToken token);
}
