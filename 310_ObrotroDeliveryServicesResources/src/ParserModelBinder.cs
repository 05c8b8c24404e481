/*
 * Binds an action parameter by reading the value under the model's name from the value provider
 * and handing it, as a string, to a new parser of the given type; a failed lookup yields null.
 */
using System;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.ResourcesCommon.Parsers
{
    public class ParserModelBinder<TParser, TParsedType> : IModelBinder where TParser : IParser<TParsedType>, new()
    {
        #region Methods

        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            if (controllerContext == null)
            {
                throw new ArgumentNullException("controllerContext");
            }
            if (bindingContext == null)
            {
                throw new ArgumentNullException("bindingContext");
            }
            
            ValueProviderResult value;

            //first try to get the fragment value
            try
            {
                // Any exception here returns null without calling the parser.
                value = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
            }
            catch
            {
                //if that doesn't work, there is nothing to bind.
                return null;
            }

            var parser = new TParser();
            // A missing value, or a raw value that is not a string, reaches Parse as null;
            // XmlEnumParser then returns null.
            return parser.Parse(value != null ? value.RawValue as string : null);
        }

        #endregion Methods
    }
}
