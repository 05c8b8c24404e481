using System.Web;

namespace Obrotro.DeliveryServicesClients.Utilities
{
    public class RequestLanguages
    {
        public static string GetUserLanguages()
        {
            var languages = new[] { "en" }; // Default to "en".  This is semantically the same
                                            // as sending no UserLanguages.
            try
            {
                if (HttpContext.Current != null)
                {   // UserLanguages is only available if we are running in an ASP.net pipeline.
                    languages = HttpContext.Current.Request.UserLanguages;
                }
            }
            catch (HttpException)
            {}
            // For example, {"fr-FR","en;q=0.8"} becomes "fr-FR,en;q=0.8".
            var anotherUserLanguage = languages != null && languages.Length > 0 ? string.Join(",", languages) : "en";
            return anotherUserLanguage;
        }
    }
}
