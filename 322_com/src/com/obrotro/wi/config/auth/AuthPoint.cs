/*
 * Base for authentication points: subclasses report whether they are federated and whether they
 * have an identity, and equality and hashing combine those two flags with the runtime type.
 */
using System;

namespace com.obrotro.wi.config.auth
{
    public abstract class AuthPoint
    {
        public abstract bool IsFederated
        {
            get;
        }

        public abstract bool HasIdentity
        {
            get;
        }

        public override bool Equals(Object o)
        {
            AuthPoint p = o as AuthPoint;
            if (p == null)
            {
                return false;
            }
            // The GetType check keeps two different subclasses with the same flags from comparing
            // equal.
            return IsFederated == p.IsFederated &&
                    HasIdentity == p.HasIdentity &&
                    GetType().Equals(p.GetType());
        }

        public override int GetHashCode()
        {
            return IsFederated.GetHashCode() ^ HasIdentity.GetHashCode() ^ GetType().GetHashCode();
        }
    }
}
