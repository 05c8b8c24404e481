/*
 * A name/value pair from configuration, with the value kept as an unparsed string, as for the
 * Anonymous flag.
 */
namespace Obrotro.DeliveryServices.AccountsService
{
    public class SDProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
