/*
 * Clone builds a new list that holds a clone of each validator, in the same order.
 */
using System.Collections.Generic;

namespace Obrotro.StoreFront.Model.Authentication
{
  public class TokenValidators : List<TokenValidator>, StoreFrontConfiguration.Interfaces.IConfigObject
  {
    public TokenValidators Clone()
    {
      TokenValidators clonedTVSs = new TokenValidators();
      this.ForEach(tvs => clonedTVSs.Add(tvs.Clone()));
      return clonedTVSs;
    }
  }
}
