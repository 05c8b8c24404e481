/*
 * Gives account records value equality over Name, Domain, Path, Sid and Account, so two separately
 * built instances holding the same five strings compare equal and hash alike.
 */
using System;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class AccountInfo
    {
        public String Name { get; set; }
        public String Domain { get; set; }
        public String Path { get; set; }
        public String Sid { get; set; }
        public String Account { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if(ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact type, so an instance of a derived type never equals an
            // AccountInfo.
            if(obj.GetType() != typeof(AccountInfo))
            {
                return false;
            }
            return Equals((AccountInfo)obj);
        }

        public bool Equals(AccountInfo other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Static object.Equals treats two nulls as equal and compares strings ordinally and
            // case-sensitively.
            return Equals(other.Name, Name) 
                && Equals(other.Domain, Domain) 
                && Equals(other.Path, Path) 
                && Equals(other.Sid, Sid) 
                && Equals(other.Account, Account);
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running value by 397 before the XOR, wrapping on overflow
            // in the default unchecked context, and all-null fields give 0. Changing a property
            // while the instance is a set member or dictionary key leaves it unfindable.
            var hashCode = (Name != null ? Name.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (Domain != null ? Domain.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (Path != null ? Path.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (Sid != null ? Sid.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (Account != null ? Account.GetHashCode() : 0);
            return hashCode;
        }
    }
}
