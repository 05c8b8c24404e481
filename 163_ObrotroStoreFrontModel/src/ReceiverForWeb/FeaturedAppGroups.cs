/*
 * Keeps an ordered collection of featured app groups whose titles are unique regardless of case,
 * and checks each group as it is inserted. Add and Insert on Collection both route through the
 * overridden InsertItem, so those entry points enforce the rules. Lookup and removal match titles
 * in the same case-insensitive way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class FeaturedAppGroups : Collection<FeaturedAppGroup>, IConfigObject
    {
        public FeaturedAppGroups Clone()
        {
            var c = new FeaturedAppGroups();
            // Each group is cloned, so the copy can be edited without touching this collection's
            // groups.
            c.AddRange(Items.Select(itm => itm.Clone()));

            return c;
        }

        public void RemoveByTitle(string title)
        {
            // Removes every group whose title matches ignoring case, which is at most one while
            // titles stay unique.
            Items.RemoveAll(itm => itm.Title.Equals(title, StringComparison.OrdinalIgnoreCase));
        }

        public FeaturedAppGroup GetByTitle(string title)
        {
            // Returns null when no title matches.
            return Items.FirstOrDefault(itm => itm.Title.Equals(title, StringComparison.OrdinalIgnoreCase));
        }

        protected override void InsertItem(int index, FeaturedAppGroup item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // The duplicate check ignores case, so a title of 'Sales' is rejected when 'SALES' is
            // already present.
            if (Items.Any(itm => itm.Title.Equals(item.Title, StringComparison.OrdinalIgnoreCase)))
            {
                throw new Exception(string.Format("Featured application group '{0}' already exists", item.Title));
            }
            // A group must have at least one content entry. Groups of any content type other than
            // AppName may have only one, so a Keyword group with two entries is rejected.
            if (item.Contents.Count == 0)
            {
                throw new Exception("Featured application group content required");
            }
            // Currently there must be a single content item for categories and keywords
            if (item.ContentType != FeaturedAppContentType.AppName && item.Contents.Count > 1)
            {
                throw new Exception("Feature application groups for Keyword or Category should have a single content");
            }

            base.InsertItem(index, item);
        }
    }
}
