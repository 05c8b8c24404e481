using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A .NET class representing the security behaviour configuration of StoreFront Store.
    /// </summary>
    public class Authentication : IConfigObject
    {
        /// <summary>
        /// Can only be set inside this assembly.
        /// </summary>
        public bool KerberosDelegation { get; internal set; }

        public Authentication Clone()
        {
            var cloned = new Authentication() { KerberosDelegation = KerberosDelegation };
            return cloned;
        }

        public override string ToString()
        {
            return string.Format("Kerberos Delegation:{0}", KerberosDelegation);
        }
    }
}
