// The suite's own style sheet of a cloud customer (Obrotro.Web.Proxy.Utilities, which no part holds):
// the customer's colours and logos as CSS rules.
namespace Obrotro.Web.Proxy.Utilities
{
    using System.Text;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public static class CloudUserStyleGenerator
    {
        /// <summary>The rules for the style's set values; empty when none is set.</summary>
        public static string GenerateCss(ICloudUserStyle style)
        {
            var css = new StringBuilder();
            if (style == null)
            {
                return string.Empty;
            }

            AppendRule(css, "body", "background-color", style.BackgroundColor);
            AppendRule(css, "body", "color", style.TextColor);
            AppendRule(css, "a", "color", style.LinkColor);
            AppendRule(css, ".header-logo", "background-image", Url(style.HeaderLogo));
            AppendRule(css, ".logon-logo", "background-image", Url(style.LogonLogo));
            return css.ToString();
        }

        private static string Url(string location)
        {
            return string.IsNullOrEmpty(location) ? null : "url(\"" + location + "\")";
        }

        private static void AppendRule(StringBuilder css, string selector, string property, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                css.Append(selector).Append(" { ").Append(property).Append(": ").Append(value).Append("; }\n");
            }
        }
    }
}
