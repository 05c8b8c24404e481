using Obrotro.StoreFrontConfiguration.Interfaces;
using System.Collections.Generic;
using System;

namespace Obrotro.StoreFront.Model.TokenManagement
{
    /// <remarks>You may make updates to this class, however any changes will be overwritten whenever the class is generated from the config definition file.</remarks>
    public class RelyingParties : List<RelyingParty>, IConfigObject
    {  
        /// <summary>
        /// SigningId applies to the whole collection, and ToString shows it. The two lifetimes
        /// below default to one hour.
        /// </summary>
        public string SigningId { get ; set ; }
        public TimeSpan DefaultLifetime { get ; set ; }
        public TimeSpan MaxLifetime { get ; set ; }

        /// <summary>
        /// Initialise an instance of the RelyingParties class.
        /// </summary>
        public RelyingParties()
        {
            // These defaults are also used for a collection that is newly cloned, before the
            // values below overwrite them.
            DefaultLifetime = TimeSpan.FromHours ( 1.0 );
            MaxLifetime = TimeSpan.FromHours ( 1.0 );
        }

        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public RelyingParties Clone()
        {
            var clonedParties = new RelyingParties()
            {
            	SigningId = SigningId,                                        
            	DefaultLifetime = DefaultLifetime,                                        
            	MaxLifetime = MaxLifetime                                        
            };

            // Each relying party is deep cloned, and the list order is kept.
            ForEach(rp => clonedParties.Add(rp.Clone()));
            return clonedParties;
        }

        public override string ToString()
        {
            return string.Format( "{0}", SigningId );
        }
    }

    /// <summary>
    /// Id is required at construction. Name is optional, and ToString falls back to Id when Name is
    /// null.
    /// </summary>
    public class RelyingParty : IConfigObject
    {
        // Two Start Configurations
        public string Name  { get ; set ; }
        public string Id { get ; set ; }

        public string EncipherId    { get ; set ; }
        public TimeSpan DefaultLifetime    { get ; set ; }
        public TimeSpan MaxLifetime { get ; set ; }

        /// <summary>
        /// Initialise an instance of the RelyingParty class.
        /// </summary>
        /// <param name="id">The relyingParty Id <remarks>This config requires two initialisation parameters</remarks></param>
        public RelyingParty(string id)
        {
            Id  = id;
            
            // Both lifetimes default to one hour.
            DefaultLifetime = TimeSpan.FromHours ( 1.0 );
            MaxLifetime = TimeSpan.FromHours ( 1.0 );
        }

        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public RelyingParty Clone()
        {
            return new RelyingParty(Id)
            {
                EncipherId = EncipherId,                                        
                DefaultLifetime = DefaultLifetime,                                        
                MaxLifetime = MaxLifetime,                                        
                Name = Name                                        
            };
        }

        public override string ToString()
        {
            // The value is passed to string.Format as the format string, so braces in a name or id
            // cause a FormatException.
            return string.Format(Name ?? Id);
        }
    }
}
