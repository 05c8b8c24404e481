/*
 * Class-level attribute listing related cmdlets as constructor-supplied types, plus an
 * ExternalCmdlets string array set separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.StoreFront.PowerShellHelp.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class CmdletRelatedCmdletsAttribute : Attribute
    {
        public List<Type> RelatedCmdlets { get; set; }
        public string[] ExternalCmdlets { get; set; }

        public CmdletRelatedCmdletsAttribute(params Type[] type)
        {
            // Calling with no arguments gives an empty list.
            RelatedCmdlets = type.ToList();
        }
    }
}
