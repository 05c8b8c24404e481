/*
 * Names an audience that has an optional URI. After construction, Name can only be set from inside
 * the assembly. Clone copies both values and shares the same Uri instance.
 */
using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WebServices
{
    public class Audience : IConfigObject
    {
        public string Name { get; internal set; }
        public Uri AudienceUri { get; set; }

        public Audience(string name)
        {
            Name = name;
        }

        public Audience Clone()
        {
            var c = new Audience(Name) { AudienceUri = AudienceUri };
            return c;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
