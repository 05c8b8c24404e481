/*
 * Lets trace calls made in one application domain run against a provider that lives in another.
 * The outer class is serializable and holds a nested Forwarder, which derives from
 * MarshalByRefObject. A copy of the outer class that arrives in another domain therefore reaches
 * the Forwarder through a proxy, and each call runs in the domain where the Forwarder was built.
 * Each Trace method on the outer class hands a single string to the Forwarder, which passes it to
 * the wrapped provider. Module name and GUID are read through the same path on every access and
 * are never cached.
 */
using System;
using static Obrotro.Diagnostics.Tracing.CdfProvider;
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// When this object is serialized into another domain, the copy still points at the same
    /// Forwarder. Calls made on the copy travel back to the Forwarder's home domain.
    /// </summary>
    [Serializable]
    internal sealed class AppDomainForwarder : ITraceProvider, ITraceProviderInfo
    {
        /// <summary>
        /// Set once by the constructor. Every member reaches the wrapped provider through this
        /// field.
        /// </summary>
        Forwarder m_forwarder;

        public AppDomainForwarder(ITraceProvider provider)
        {
            // The Forwarder is created in whichever domain runs this constructor, and that domain
            // is where trace calls finally execute.
            m_forwarder = new Forwarder(provider);
        }

        /// <summary>
        /// Each read crosses to the Forwarder and on to the provider, so it reflects the provider's
        /// current value.
        /// </summary>
        public string ModuleName { get { return m_forwarder.ModuleName; } }

        public string ModuleGuid { get { return m_forwarder.ModuleGuid; } }

        /// <summary>
        /// As a MarshalByRefObject it is not copied across domains; callers elsewhere hold a proxy
        /// to this single instance.
        /// </summary>
        [Serializable]
        private sealed class Forwarder : MarshalByRefObject
        {
            /// <summary>
            /// Stays in the Forwarder's home domain, so the wrapped provider itself never has to
            /// cross a domain boundary.
            /// </summary>
            ITraceProvider m_provider;

            /// <summary>
            /// The provider is stored as given, with no null check; a null provider only fails once
            /// a member is used.
            /// </summary>
            public Forwarder(ITraceProvider provider)
            {
                m_provider = provider;
            }

            public string ModuleName { get { return m_provider.ModuleName; } }

            public string ModuleGuid { get { return m_provider.ModuleGuid; } }

            /// <summary>
            /// Pure pass-through: no filtering or formatting happens on this side.
            /// </summary>
            public void TraceVerbose(string message)
            {
                m_provider.TraceVerbose(message);
            }

            public void TraceInformation(string message)
            {
                m_provider.TraceInformation(message);
            }

            public void TraceWarning(string message)
            {
                m_provider.TraceWarning(message);
            }

            public void TraceError(string message)
            {
                m_provider.TraceError(message);
            }

            public void TraceEntryExit(string message)
            {
                m_provider.TraceEntryExit(message);
            }

            public void TracePerformance(string message)
            {
                m_provider.TracePerformance(message);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string message)
        {
            m_forwarder.TraceVerbose(message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string format, params object[] args)
        {
            // The string is built here, in the caller's domain, using the caller's current culture
            // because the provider is null. Only the finished string crosses, so the format
            // arguments never need to be serializable or marshalable.
            m_forwarder.TraceVerbose(string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string message)
        {
            m_forwarder.TraceInformation(message);
        }
        
        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string format, params object[] args)
        {
            m_forwarder.TraceInformation(string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string message)
        {
            m_forwarder.TraceWarning(message);
        }
        
        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string format, params object[] args)
        {
            m_forwarder.TraceWarning(string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string message)
        {
            m_forwarder.TraceError(message);
        }
        
        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string format, params object[] args)
        {
            m_forwarder.TraceError(string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string message = "" /* string.Empty does not inline, https://github.com/dotnet/coreclr/pull/2163 */)
        {
            // This overload carries no caller-name attribute, so a call without an argument
            // forwards an empty string.
            m_forwarder.TraceEntryExit(message);
        }
        
        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string format, params object[] args)
        {
            // As with the other format overloads, formatting errors such as a bad placeholder
            // index are thrown here, before anything reaches the Forwarder.
            m_forwarder.TraceEntryExit(string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string message)
        {
            m_forwarder.TracePerformance(message);
        }
        
        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string format, params object[] args)
        {
            m_forwarder.TracePerformance(string.Format(null, format, args));
        }
    }
}
