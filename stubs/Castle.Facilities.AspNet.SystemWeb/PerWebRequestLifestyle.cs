// Stand-in for the per-web-request lifestyle of Castle Windsor 3/4 (Castle.MicroKernel.Lifestyle), which
// Windsor 6 left to the Castle.Facilities.AspNet.SystemWeb package that no registry serves: one lifetime
// scope for each HTTP request, kept in the request's items and disposed when the request ends, on the
// served Castle.Windsor 6.0.0 scoped lifestyle.
namespace Castle.MicroKernel.Lifestyle
{
    using System;
    using System.Web;

    using Castle.MicroKernel.Context;
    using Castle.MicroKernel.Lifestyle.Scoped;

    /// <summary>
    /// Ends each request's scope; the application registers it (web.config modules) before
    /// per-web-request components can be resolved.
    /// </summary>
    public class PerWebRequestLifestyleModule : IHttpModule
    {
        private const string ScopeKey = "Castle.MicroKernel.Lifestyle.PerWebRequestLifestyleModule.Scope";

        private static bool initialized;

        public void Init(HttpApplication context)
        {
            initialized = true;
            context.EndRequest += (sender, e) => EndScope(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }

        internal static ILifetimeScope GetScope(HttpContext context)
        {
            if (!initialized)
            {
                throw new InvalidOperationException(
                    "The per-web-request lifestyle needs the PerWebRequestLifestyleModule registered in the application's modules.");
            }

            if (context == null)
            {
                throw new InvalidOperationException("The per-web-request lifestyle is only available during an HTTP request.");
            }

            var scope = (ILifetimeScope)context.Items[ScopeKey];
            if (scope == null)
            {
                scope = new DefaultLifetimeScope();
                context.Items[ScopeKey] = scope;
            }

            return scope;
        }

        internal static void EndScope(HttpContext context)
        {
            var scope = context == null ? null : context.Items[ScopeKey] as ILifetimeScope;
            if (scope != null)
            {
                context.Items.Remove(ScopeKey);
                scope.Dispose();
            }
        }
    }

    /// <summary>
    /// Hands out the scope of the current HTTP request.
    /// </summary>
    public class WebRequestScopeAccessor : IScopeAccessor
    {
        public ILifetimeScope GetScope(CreationContext context)
        {
            return PerWebRequestLifestyleModule.GetScope(HttpContext.Current);
        }

        public void Dispose()
        {
            PerWebRequestLifestyleModule.EndScope(HttpContext.Current);
        }
    }
}

namespace Castle.MicroKernel.Registration
{
    using Castle.MicroKernel.Lifestyle;
    using Castle.MicroKernel.Registration.Lifestyle;

    /// <summary>
    /// The per-web-request registration forms: LifeStyle.PerWebRequest and LifestylePerWebRequest().
    /// </summary>
    public static class PerWebRequestRegistrationExtensions
    {
        extension<T>(LifestyleGroup<T> group) where T : class
        {
            public ComponentRegistration<T> PerWebRequest
            {
                get { return group.Scoped<WebRequestScopeAccessor>(); }
            }
        }

        public static ComponentRegistration<T> LifestylePerWebRequest<T>(this ComponentRegistration<T> registration)
            where T : class
        {
            return registration.LifestyleScoped<WebRequestScopeAccessor>();
        }
    }
}
