/*
 * Abstract base for launch results; subclasses inherit a remedy hints list.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public abstract class LaunchResult
    {
        public List<string> RemedyHints { get; set; }
    }
}
