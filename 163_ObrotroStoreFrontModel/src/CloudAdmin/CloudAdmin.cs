/*
 * Configuration object carrying one string setting, Bar, which Clone copies into a new instance.
 */
namespace Obrotro.StoreFront.Model.CloudAdmin
{
    public class CloudAdmin : Obrotro.StoreFrontConfiguration.Interfaces.IConfigObject
    {
        /// <summary>
        /// Bar stays null until set.
        /// </summary>
        public CloudAdmin()
        {

        }

        public string Bar { get; set; }

        public CloudAdmin Clone()
        {
            return new CloudAdmin()
                       {
                           Bar = Bar
                       };
        }
    }

}
