// The suite's own FAS client helpers: the named evidence items sent with an identity to a FAS server.
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Fas
{
    public partial class LogonEvidence : List<KeyValuePair<string, byte[]>>
    {
    }
}
