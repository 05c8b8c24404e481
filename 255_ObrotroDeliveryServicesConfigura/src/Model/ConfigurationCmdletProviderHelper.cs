/*
 * Translates provider calls into operations on the item wrapper tree, resolving each path through
 * the drive's GetObject and acting on the IItemWrapper found. Creating, removing and replacing an
 * item split the path into a parent path and a last segment and act on the parent. Property, clear
 * and listing operations act on the item at the path itself. Values arriving as PSObject are
 * unwrapped to their base object before they reach a wrapper. Every method is static and keeps no
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    public class ConfigurationCmdletProviderHelper
    {
        /// <summary>
        /// Name of the note property added to each listed child, holding the list of that child's
        /// property names.
        /// </summary>
        private const string PropertiesPropertyName = "Property";

        public static PSObject GetProperties(IDriveWrapper drive, string path, Collection<string> providerPropertyNames, out IList<string> warnings)
        {
            var itemWrapper = drive.GetObject(path);
            warnings = new List<string>();
            Collection<string> finalPropertyNames;
            // An empty pick list selects every property name the item reports.
            if (providerPropertyNames.Count == 0)
            {
                // get all properties
                var propertyNames = itemWrapper.GetPSProperties();
                finalPropertyNames = new Collection<string>(propertyNames);
            }
            else
            {
                finalPropertyNames = providerPropertyNames;
            }

            var psObject = new PSObject();
            foreach (var name in finalPropertyNames)
            {
                Wrappers.Property psProperty = itemWrapper.GetPSProperty(name);
                if (psProperty != null)
                {
                    psObject.Properties.Add(new PSNoteProperty(psProperty.Name, psProperty.Value));
                }
                else
                {
                    psObject.Properties.Add(new PSNoteProperty(name, null));
                    warnings.Add(string.Format("Property name '{0}' doesn't exist for the item at path '{1}'", name, path));
                }
            }

            return psObject;
        }

        public static void SetProperties(IDriveWrapper drive, string path, PSObject propertyValue)
        {
            var itemWrapper = drive.GetObject(path);
            foreach (var property in propertyValue.Properties)
            {
                SetPropertyValue(itemWrapper, property);
            }
        }

        private static void SetPropertyValue(IItemWrapper itemWrapper, PSPropertyInfo propertyInfo)
        {
            object value;
            // A value wrapped in a PSObject is passed to the wrapper as its base object, for
            // example the int rather than a PSObject around it.
            var psObject = propertyInfo.Value as PSObject;
            if (psObject != null)
            {
                value = psObject.BaseObject;
            }
            else
            {
                value = propertyInfo.Value;
            }
            Trace.WriteLine(string.Format("Setting property : {0} to {1}", propertyInfo.Name, value));
            itemWrapper.SetPSProperty(propertyInfo.Name, value);
        }

        public static void ClearProperties(IDriveWrapper drive, string path, Collection<string> propertyToClear)
        {
            var itemWrapper = drive.GetObject(path);
            // Names are cleared in order, and an exception on one name stops the names after it.
            foreach (var property in propertyToClear)
            {
                Trace.WriteLine(string.Format("Clearing property : {0} ", property));
                itemWrapper.ClearPSProperty(property);
            }
        }

        /// <summary>
        /// Child paths join the requested path with each child's Name. For example, DS:\ and
        /// ConnectionStrings give DS:\ConnectionStrings.
        /// </summary>
        public static IList<PSWriteableObject> GetChildItems(IDriveWrapper drive, string path)
        {
            var output = new List<PSWriteableObject>();

            var itemWrapper = drive.GetObject(path);
            var items = itemWrapper.GetChildren();

            foreach (var itemWrap in items)
            {
                var psObject = GetWriteablePSObject(itemWrap, Helpers.MakePath(path, itemWrap.Name));
                output.Add(psObject);
            }
            return output;
        }

        /// <summary>
        /// Name-only listing: the written object is the name string, and every entry is marked as a
        /// non-container.
        /// </summary>
        public static IList<PSWriteableObject> GetChildItemNames(IDriveWrapper drive, string path)
        {
            var output = new List<PSWriteableObject>();

            var itemWrapper = drive.GetObject(path);
            var items = itemWrapper.GetChildren();

            foreach (var itemWrap in items)
            {
                var psObject = new PSWriteableObject{
                                Object = itemWrap.Name, 
                                Path = Helpers.MakePath(path, itemWrap.Name), 
                                IsContainer = false
                            };
                output.Add(psObject);
            }
            return output;
        }

        /// <summary>
        /// When the underlying item is enumerable, the wrapper itself becomes the base object
        /// instead of the item. Either way the Property note is added.
        /// </summary>
        public static PSWriteableObject GetWriteablePSObject(IItemWrapper itemWrapper, string path)
        {
            PSObject psObject;
            if (itemWrapper.GetItem() is IEnumerable)
            {
                psObject = new PSObject(itemWrapper);
            }
            else
            {
                psObject = new PSObject(itemWrapper.GetItem());
            }
            SetupPSObjectProperties(psObject, itemWrapper);

            return new PSWriteableObject{Object = psObject, Path = path, IsContainer = itemWrapper.IsItemContainer};
        }

        private static void SetupPSObjectProperties(PSObject psObject, IItemWrapper itemWrapper)
        {
            psObject.Properties.Add(new PSNoteProperty(PropertiesPropertyName, itemWrapper.GetPSProperties())); 
        }

        /// <summary>
        /// Example: DS:\DeliveryServices\newItem resolves to parent DS:\DeliveryServices and child
        /// name newItem. The parent wrapper then creates the child from the unwrapped value.
        /// </summary>
        public static void AddChildItem(IDriveWrapper drive, string path, object newItemValue)
        {
            var parent = Helpers.GetParentPath(path, drive.Root);
            var childName = Helpers.GetChildName(path);

            Trace.WriteLine(string.Format("Parent Path: {0}, Child Name: {1}", parent, childName));

            var parentWrapper = drive.GetObject(parent);

            newItemValue = UnwrapIfPSObject(newItemValue);

            parentWrapper.AddNewItem(childName, newItemValue);
        }

        /// <summary>
        /// Removal is handed to the parent wrapper, which drops the child by name.
        /// </summary>
        public static void RemoveItem(IDriveWrapper drive, string path, bool recurse)
        {
            var parent = Helpers.GetParentPath(path, drive.Root);
            var childName = Helpers.GetChildName(path);

            var parentWrapper = drive.GetObject(parent);
            parentWrapper.Remove(childName);
        }

        public static void ClearItem(IDriveWrapper drive, string path)
        {
            var itemWrapper = drive.GetObject(path);
            itemWrapper.ClearItem();
        }

        /// <summary>
        /// As in AddChildItem, the parent wrapper replaces the named child with the unwrapped
        /// value.
        /// </summary>
        public static void SetItem(IDriveWrapper drive, string path, object value)
        {
            var parent = Helpers.GetParentPath(path, drive.Root);
            var childName = Helpers.GetChildName(path);

            var parentWrapper = drive.GetObject(parent);
            value = UnwrapIfPSObject(value);

            parentWrapper.SetItem(childName, value);
        }

        private static object UnwrapIfPSObject(object value)
        {
            if (value is PSObject)
            {
                value = ((PSObject)value).BaseObject;
            }
            return value;
        }
    }
}
