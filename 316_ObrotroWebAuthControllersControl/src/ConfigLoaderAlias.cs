// The controllers name the web front end's configuration loader (179's Obrotro.Web.DeliveryServicesProxy.ConfigLoader
// namespace) as ConfigLoader from outside that namespace.
global using ConfigLoader = Obrotro.Web.DeliveryServicesProxy.ConfigLoader;
