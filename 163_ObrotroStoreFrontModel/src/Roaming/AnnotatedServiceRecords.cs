/*
 * List of annotated service records whose Clone adds a separate copy of each record, in the same
 * order, so edits to the copy leave the original alone.
 */
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class AnnotatedServiceRecords : List<AnnotatedServiceRecord>, IConfigObject
    {
        public AnnotatedServiceRecords Clone()
        {
            var clonedAsr = new AnnotatedServiceRecords();
            ForEach((asr) => { clonedAsr.Add(asr.Clone()); });
            
            return clonedAsr;
        }
    }
}
