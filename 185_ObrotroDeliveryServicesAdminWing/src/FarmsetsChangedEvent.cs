/*
 * A Composite Presentation event whose payload is the full list of farmsets, delivered to
 * subscribers as one IList.
 */
using System.Collections.Generic;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    public class FarmsetsChangedEvent : CompositePresentationEvent<IList<Farmset>>
    {
    }
}
