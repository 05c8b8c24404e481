using System.Runtime.CompilerServices;

// The authentication service's configuration (107) reads and writes a protocol choice's internal
// RelativeUrl and Path.
[assembly: InternalsVisibleTo("Obrotro.DeliveryServices.Authentication.Services.Configuration")]

// The web front end's configuration (122) copies the client URLs that only this assembly sets.
[assembly: InternalsVisibleTo("Obrotro.Web.DeliveryServicesProxy.Config")]

// The subscriptions section (302) sets a subscription store's internal ConnectionString (its key).
[assembly: InternalsVisibleTo("Obrotro.DeliveryServices.DazzleResources.Subscription")]

// The roaming records section (063) links each service record's gateway references to their gateways.
[assembly: InternalsVisibleTo("Obrotro.DeliveryServices.RoamingRecords.Configuration")]

// The StoreFront cmdlets (254) rename a token service's audiences when the host base URL changes.
[assembly: InternalsVisibleTo("Obrotro.StoreFront")]

// The store cmdlets (280) turn Kerberos delegation on and off (Set-STFStoreService -KerberosDelegation).
[assembly: InternalsVisibleTo("Obrotro.StoreFront.Stores")]

// The web receiver cmdlets (198) set a site's DefaultIISSite (Set-STFWebReceiverService) and a new site's
// receiver configuration DownloadUrl (Add-STFWebReceiverService).
[assembly: InternalsVisibleTo("Obrotro.StoreFront.WebReceiver")]
