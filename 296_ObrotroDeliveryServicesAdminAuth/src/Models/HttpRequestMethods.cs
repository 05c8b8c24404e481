/*
 * Two lowercase enum values naming HTTP request methods: post and redirect.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models
{
    public enum HttpRequestMethods
    {
        post,
        redirect
    }
}
