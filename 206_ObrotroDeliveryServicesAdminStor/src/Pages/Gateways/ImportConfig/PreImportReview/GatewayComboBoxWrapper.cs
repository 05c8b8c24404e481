/*
 * Wraps an optional roaming gateway as a combo box entry for the import preview page.
 * WrapperContains records whether the entry is a real gateway, a create-new option or an empty
 * placeholder. DisplayValue turns that state into the text shown: the gateway's name, the
 * create-new message or the placeholder message passed to the base constructor.
 */
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.StoreFront.Model.Roaming;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.PreImportReview
{
    /// <summary>
    /// ComboBoxWrapper implementation to wrap RoamingGateway objects
    /// to put in the ComboBox for the "Preview" page
    /// </summary>
    public class GatewayComboBoxWrapper : ComboBoxWrapper<RoamingGateway>
    {
        public GatewayComboBoxWrapper(RoamingGateway gateway = null, bool createNew = false)
            : base(gateway, Resources.GatewayImportPreview_Preview_Gateway_Placeholder, Resources.GatewayImportPreview_Preview_Gateway_CreateNew)
        {
            // createNew takes precedence over any gateway passed in. That gateway is discarded, so
            // the entry holds no object.
            if (createNew)
            {
                WrapperContains = WrapperContains.NewItem;
                WrappedObject = null;
            }
            else
            {
                WrappedObject = gateway;
                WrapperContains = WrappedObject != null ? WrapperContains.Object : WrapperContains.Placeholder;
            }
        }
        public override string DisplayValue
        {
            get
            {
                switch (WrapperContains)
                {
                    case WrapperContains.Object:
                        // A gateway with a null name shows as an empty string rather than null.
                        return WrappedObject.Name ?? "";

                    case WrapperContains.NewItem:
                        return NewItemMessage;

                    case WrapperContains.Placeholder:
                    default:
                        return PlaceholderMessage;
                }
            }
        }
    }
}
