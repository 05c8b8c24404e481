/*
 * A named group of farms together with one shared FarmsetSettings object. The farms list is
 * created once and filled in place through the Farms getter.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    public class Farmset
    {
        private readonly List<FarmSettings> farms;

        public Farmset()
        {
            farms = new List<FarmSettings>();
            // A new farmset always starts with a non-null settings object, but the public setter
            // can still replace or clear it.
            FarmsetSettings = new FarmsetSettings();
        }

        public FarmsetSettings FarmsetSettings { get; set; }
        public string Name { get; set; }

        public List<FarmSettings> Farms
        {
            get { return farms; }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Unlike the other model types, the `as` cast here also accepts subclass instances as
            // candidates for equality.
            var other = obj as Farmset;
            if (other == null)
            {
                return false;
            }

            return Equals(other.farms, farms) && Equals(other.Name, Name);
        }

        public override int GetHashCode()
        {
            return ((farms != null ? farms.GetHashCode() : 0) * 397) ^ (Name != null ? Name.GetHashCode() : 0);
        }

        [Localizable(false)]
        public override string ToString()
        {
            return string.Format("Name: {0}", Name);
        }
    }
}
