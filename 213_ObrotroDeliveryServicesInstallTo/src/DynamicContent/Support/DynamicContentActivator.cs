/*
 * Holds the shared static DynamicContentInstanceCreator that wraps plain document elements. The
 * creator is built lazily on the first CreateInstance from the registered type, which defaults to
 * DynamicContentInstanceCreator and needs a public parameterless constructor, so
 * SetActivator(Type) takes effect only before that first call, while SetActivator with an instance
 * replaces the creator at any time.
 */
using System;
using System.Windows;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent.Support
{
    internal static class DynamicContentActivator
    {
        private static Type s_activatorType;
        private static DynamicContentInstanceCreator s_instanceCreator;

        static DynamicContentActivator()
        {
            s_activatorType = typeof (DynamicContentInstanceCreator);
        }

        public static void SetActivator(DynamicContentInstanceCreator instanceCreator)
        {
            s_instanceCreator = instanceCreator;
        }

        public static void SetActivator(Type activatorType)
        {
            // A null type also fails this check and throws.
            if (!typeof (DynamicContentInstanceCreator).IsAssignableFrom(activatorType))
            {
                throw new InvalidCastException("activatorType is not derived from DynamicContentInstanceCreator");
            }

            s_activatorType = activatorType;
        }

        public static TDynamicElement CreateInstance<TDynamicElement, TElement>(TElement innerElement)
            where TDynamicElement : DependencyObject, ISupportVisiblity
        {
            if (s_instanceCreator == null)
            {
                s_instanceCreator = (DynamicContentInstanceCreator) Activator.CreateInstance(s_activatorType);
            }

            return s_instanceCreator.CreateInstance<TDynamicElement, TElement>(innerElement);
        }
    }
}
