/*
 * Holds an editable view of a user farm mapping: its name, group members and equivalent farm sets,
 * copied from the store model. GetEditableCopy makes a new dictionary and a list of cloned farm
 * sets, so editing the copy's collections does not change this instance.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFront.Model.Store;

namespace Obrotro.DeliveryServices.Admin.Stores.Model.UserFarmMapping
{
    public class UserFarmMappingViewModel
    {
        public UserFarmMappingViewModel(StoreFront.Model.Store.UserFarmMapping mapping)
        {
            Name = mapping.Name;
            GroupMembers = new Dictionary<string, string>(mapping.GroupMembers);
            FarmSets = mapping.FarmSets.ToList();
        }

        /// <summary>
        /// Used only by GetEditableCopy, which fills in every property through an object
        /// initializer.
        /// </summary>
        private UserFarmMappingViewModel()
        {   //used for editing purposes
        }

        public string Name { get; set; }

        public Dictionary<string, string> GroupMembers { get; set; }

        public List<string> AssignedControllers
        {
            get
            {
                // Flattens the PrimaryFarms of each farm set into one new list, keeping farm set
                // order.
                return FarmSets.SelectMany(efs => efs.PrimaryFarms).ToList();
            }
        }

        public List<EquivalentFarmSet> FarmSets { get; set; }

        public bool IsEveryoneMapping
        {
            get
            {
                // True only when there is exactly one entry and its value is exactly "everyone",
                // compared case-sensitively. Two entries give false even if one of them is
                // "everyone".
                if (GroupMembers.Count == 1)
                {
                    return GroupMembers.First().Value == "everyone";
                }

                return false;
            }
        }

        public UserFarmMappingViewModel GetEditableCopy()
        {
            var uiViewModelCopy = new UserFarmMappingViewModel
                                      {
                                          Name = Name,
                                          GroupMembers = new Dictionary<string, string>(GroupMembers),
                                          FarmSets = new List<EquivalentFarmSet>(FarmSets.Select(fs => fs.Clone()))
                                      };

            return uiViewModelCopy;
        }

        public override string ToString()
        {
            if ((GroupMembers == null) || (GroupMembers.Keys == null))
            {
                return "";
            }

            // Joins the group member keys with commas, for example keys A and B give "A,B". A null
            // dictionary gives an empty string.
            return string.Join(",", GroupMembers.Keys.ToArray());
        }
    }
}
