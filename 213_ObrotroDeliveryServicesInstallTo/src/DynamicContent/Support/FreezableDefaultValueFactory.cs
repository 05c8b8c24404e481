/*
 * Lazily creates one empty, frozen TextDecorationCollection and gives the same instance to every
 * caller; freezing makes it read-only, so one user of this shared default cannot change it for
 * another.
 */
using System.Windows;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent.Support
{
    internal static class FreezableDefaultValueFactory
    {
        private static TextDecorationCollection s_emptyTextDecorationCollection;

        public static TextDecorationCollection EmptyTextDecorationCollection
        {
            get
            {
                if (s_emptyTextDecorationCollection == null)
                {
                    var textDecorationCollection = new TextDecorationCollection();
                    textDecorationCollection.Freeze();
                    s_emptyTextDecorationCollection = textDecorationCollection;
                }

                return s_emptyTextDecorationCollection;
            }
        }
    }
}
