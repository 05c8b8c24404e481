using System.Resources;
using System.Reflection;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCopyright("Copyright © Obrotro Systems, Inc 2012")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]		

[assembly: NeutralResourcesLanguage("en-us")]
[assembly: AssemblyVersion("3.23.0.0")]
