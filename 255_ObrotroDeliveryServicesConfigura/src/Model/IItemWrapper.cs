using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    /// <summary>
    /// One item of a drive (the root, a section group, section, element, collection or value): its
    /// children, its settings and the edits the provider passes on to it.
    /// </summary>
    public interface IItemWrapper
    {
        string Name { get; }

        bool IsItemContainer { get; }

        object GetItem();

        bool HasChildItems();

        IItemWrapper GetChildObject(string itemName);

        List<IItemWrapper> GetChildren();

        List<string> GetPSProperties();

        Wrappers.Property GetPSProperty(string propertyName);

        void SetPSProperty(string propertyName, object propertyValue);

        void ClearPSProperty(string propertyName);

        void AddNewItem(string itemName, object value);

        void SetItem(string itemName, object value);

        void Remove(string itemName);

        void ClearItem();
    }
}
