/*
 * Pairs a normal server address with its translated form; Clone returns a new instance holding the
 * same two strings.
 */
namespace Obrotro.StoreFront.Model.Store
{
    public class ServerAddress : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        public string Normal { get; set; }
        public string Translated { get; set; }

        public ServerAddress Clone()
        {
            return new ServerAddress()
            {
                Translated = this.Translated,
                Normal = this.Normal
            };
        }
    }
}
