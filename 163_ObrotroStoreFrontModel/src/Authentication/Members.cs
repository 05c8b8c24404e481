namespace Obrotro.StoreFront.Model.Authentication
{
    using System.Collections.Generic;

    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The gateway member collection.
    /// </summary>
    public class Members : List<Member>, IConfigObject
    {
        #region IConfigObject Members

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>A Duplicate of this object</returns>
        public Members Clone()
        {
            var members = new Members();
            // Each member is cloned, including its trust certificates, so the copy and this list
            // share no Member instances.
            ForEach(mem => members.Add(mem.Clone()));
            return members;
        }

        #endregion
    }
}
