using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    /// <summary>
    /// A class representing the common elements applicable to one or more AppDataSets in this context being generated.
    /// </summary>
    /// <remarks>
    /// This is an immutable class.
    /// </remarks>
    internal class AppDataSetCommonElements
    {
        private readonly HashSet<com.obrotro.wing.types.ClientCookie> cookies;
        private readonly string radeLicenseType;
        private readonly int hashCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppDataSetCommonElements"/> class.
        /// </summary>
        /// <param name="cookies">The set of cookies with which to associate with the AppDataSet result.</param>
        /// <param name="radeLicenseType">The desktop licensing model by which resources will be drawn
        /// upon when bundled with the AppDataSet results.</param>
        internal AppDataSetCommonElements(IEnumerable<com.obrotro.wing.types.ClientCookie> cookies, string radeLicenseType)
        {
            // A null sequence is rejected; an empty one is allowed and gives an empty cookie set.
            if (cookies == null)
            {
                throw new ArgumentNullException("cookies");
            }

            // Copied into a private set, so later changes to the caller's collection do not reach
            // this instance, and duplicate cookies collapse to one.
            this.cookies = new HashSet<com.obrotro.wing.types.ClientCookie>(cookies);
            this.radeLicenseType = radeLicenseType;
            // Computed once here. This holds only because neither field is assigned after
            // construction.
            this.hashCode = this.GenerateHashCode();
        }

        /// <summary>
        /// Gets the set of cookies to associate with the AppDataSet result.
        /// </summary>
        internal com.obrotro.wing.types.ClientCookie[] Cookies
        {
            // Each call returns a new array, so callers cannot change the set. Element order
            // follows set enumeration, not input order.
            get { return this.cookies.ToArray(); }
        }

        /// <summary>
        /// Gets the desktop licensing model by which resources will be drawn upon when
        /// bundled with the AppDataSet results.
        /// </summary>
        internal string RadeLicenseType
        {
            get { return this.radeLicenseType; }
        }

        /// <summary>
        /// Performs an equality check against the supplied object and this one.
        /// </summary>
        /// <param name="ob">The object to check against.</param>
        /// <returns>true if they're equal; false otherwise.</returns>
        public override bool Equals(object ob)
        {
            AppDataSetCommonElements other = ob as AppDataSetCommonElements;
            if (other == null)
            {
                return false;
            }

            // Cheap early rejection using the cached hashes. Equal instances always have equal
            // hashes, so this never rejects a true match.
            if (this.GetHashCode() != other.GetHashCode())
            {
                return false;
            }

            // object.Equals treats two null license types as equal.
            if (!object.Equals(this.radeLicenseType, other.radeLicenseType))
            {
                return false;
            }

            if (this.cookies.Count != other.cookies.Count)
            {
                return false;
            }

            if (this.cookies.Count != 0 && !this.cookies.SetEquals(other.cookies))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Implementation of the GetHashCode method to provide an integer that can be used to compare
        /// two objects of this type for equality.
        /// </summary>
        /// <returns>A numeric value that is as close to unique as can be given to it's input.</returns>
        public override int GetHashCode()
        {
            return this.hashCode;
        }

        private int GenerateHashCode()
        {
            // XOR ignores order, so the same cookies in any order give the same hash. With seed 37
            // and cookie hashes a and b, the result is 37 ^ a ^ b.
            int hash = this.cookies.Aggregate(37 /*seed*/, (current, cookie) => current ^ cookie.GetHashCode());
            if (this.radeLicenseType != null)
            {
                hash ^= this.radeLicenseType.GetHashCode();
            }

            return hash;
        }
    }
}
