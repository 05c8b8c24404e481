/*
 * Validates at construction that the assembly can create an instance of the named type, then hands
 * out new template instances on demand, each given the shared image map. Each call to
 * CreateFormsTemplate returns a separate object, so every template gets its own buffer and values.
 */
namespace Obrotro.DeliveryServices.Authentication.Forms.Template
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public class FormsTemplateFactory
    {
        public FormsTemplateFactory(Assembly assembly, string formTypeName, IDictionary<string, string> images)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

            if (string.IsNullOrEmpty(formTypeName))
            {
                throw new ArgumentNullException("formTypeName");
            }

            // A throwaway instance is created only to prove the type exists and has a public
            // parameterless constructor. Whether it derives from FormsTemplateBase is not checked
            // here.
            if (assembly.CreateInstance(formTypeName) == null)
            {
                throw new ArgumentOutOfRangeException("formTypeName");
            }

            this.Assembly = assembly;
            this.TypeName = formTypeName;
            this.Images = images;
        }

        public Assembly Assembly { get; private set; }

        public string TypeName { get; private set; }

        public IDictionary<string, string> Images { get; private set; }

        public FormsTemplateBase CreateFormsTemplate()
        {
            // A type that does not derive from FormsTemplateBase passes construction but yields
            // null here.
            var templateType = this.Assembly.CreateInstance(this.TypeName) as FormsTemplateBase;
            if (templateType == null)
            {
                return null;
            }

            // Every template receives the same dictionary object, not a copy.
            templateType.Images = this.Images;

            return templateType;
        }
    }
}
