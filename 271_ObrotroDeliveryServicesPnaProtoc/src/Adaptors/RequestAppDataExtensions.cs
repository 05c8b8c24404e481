using System;
using System.Linq;
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors
{
    /// <summary>
    /// Icon selection for an enumerate request: an icon is sent when it matches one of the request's
    /// DesiredIconData entries (size and bpp, where given); a request asking for none gets none.
    /// </summary>
    internal static class RequestAppDataExtensions
    {
        internal static Func<Icon, bool> CreateIconFilter(this NFuseProtocol.TRequestAppData requestData)
        {
            var desired = requestData?.DesiredIconData ?? new NFuseProtocol.TDesiredIconData[0];
            return icon => desired.Any(d => Matches(d.size, icon.Size) && Matches(d.bpp, icon.ColorDepth));
        }

        private static bool Matches(string wanted, int actual)
        {
            return string.IsNullOrEmpty(wanted) || (int.TryParse(wanted, out var value) && value == actual);
        }
    }
}
