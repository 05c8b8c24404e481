/*
 * Collection of STA URLs that, on insertion, rewrites a bare absolute URL so that it points at the
 * STA script path.
 */
using System;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class SecureTicketAuthorityUrls : Collection<SecureTicketAuthorityUrl>
    {
        private const string StaPostfix = "scripts/ctxsta.dll";

        protected override void InsertItem(int index, SecureTicketAuthorityUrl item)
        {
            Uri uri;
            Uri newUri;
            // The rewrite happens only when StaUrl is absolute, its path is exactly "/", and the
            // URL does not already contain the postfix. A URL with any other path, a relative
            // value or a null item is stored as given. The rewrite changes the inserted item
            // object itself.
            if (item != null && Uri.TryCreate(item.StaUrl, UriKind.Absolute, out uri) && !uri.AbsoluteUri.ToLower().Contains(StaPostfix.ToLower()) && uri.AbsolutePath.Equals("/") && Uri.TryCreate(uri, StaPostfix, out newUri))
            {
                item.StaUrl = newUri.AbsoluteUri;
            }
            base.InsertItem(index, item);
        }
        public SecureTicketAuthorityUrls Clone()
        {
            var c = new SecureTicketAuthorityUrls();
            Items.ForEach(c.Add);
            return c;
        }
    }
}
