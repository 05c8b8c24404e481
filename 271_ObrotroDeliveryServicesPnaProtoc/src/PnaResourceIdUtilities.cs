using System;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
   /// <summary>
   /// Class providing utilities to help with PNA resource identifiers and migrating from legacy StoreFront resource ID format to the WI format
   /// that includes a desktop public key.
   /// </summary>
   public static class PnaResourceIdUtilities
   {
      /// <summary>
      /// Converts a legacy PNA resource ID to a resource ID that is safe to use in a StoreFront URL.
      /// </summary>
      /// <param name="pnaId">The legacy PNA app or desktop ID to be converted.</param>
      /// <returns>A resource ID that is safe to use in a StoreFront URL as a resource ID.</returns>
      public static string GetStoreFrontResourceId(string pnaId)
      {
         var storeFrontAppId = ReplaceFirstOccurence(pnaId, ':', '.');
         return storeFrontAppId;
      }

      /// <summary>
      /// Converts a StoreFront resource ID back to the format used for PNA app and desktop IDs.
      /// </summary>
      /// <param name="sfResourceId">The StoreFront resource ID for an app or desktop.</param>
      /// <returns>An app or desktop ID in legacy PNA format.</returns>
      public static string GetPnaResourceId(string sfResourceId)
      {
         var pnaAppId = ReplaceFirstOccurence(sfResourceId, '.', ':');
         return pnaAppId;
      }

      #region Private-Methods

      /// <summary>
      /// Only the first occurrence is replaced, so a round trip restores the ID only if no '.'
      /// precedes its first ':'. Example: "F:A.1" becomes "F.A.1" and returns as "F:A.1". "A.b:c"
      /// becomes "A.b.c" and returns as "A:b.c".
      /// </summary>
      private static string ReplaceFirstOccurence(string value, char target, char replacement)
      {
         // Null and empty are returned as given.
         if (string.IsNullOrEmpty(value))
         {
            return value;
         }

         var indexOfFirstOccurence = value.IndexOf(target);
         if (indexOfFirstOccurence < 0)
         {
            return value;
         }

         // A target at either end leaves an empty side. Example: ":x" becomes ".x".
         var beforeText = indexOfFirstOccurence > 0;
         var afterText = indexOfFirstOccurence < value.Length - 1;
         var updateString =
            String.Concat(
               beforeText ? value.Substring(0, indexOfFirstOccurence) : "",
               replacement.ToString(),
               afterText ? value.Substring(indexOfFirstOccurence + 1) : ""
         );
         return updateString;
      }
      #endregion
   }
}
