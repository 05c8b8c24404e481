using com.obrotro.wing.util;
using System;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
   /// <summary>
   /// Class adding useful XenMobile community functionality to assist the PnaResources Plugin ability to 
   /// authenticate users with Smart Access.
   /// </summary>
   public static class CredentialsExtensions
   {
      /// <summary>
      /// <para>
      /// Convert the credentials primitive from the Nfuse API entity to the XenMobile entity
      /// </para>
      /// </summary>
      /// <param name="nfuseCredentials">Nfuse credentials being converted to XenMobile credentials entity</param>
      /// <exception cref="System.InvalidCastException">The cast of a string value failed.</exception>
      public static Credentials ToCredentials(this NFuseProtocol.TCredentials nfuseCredentials)
      {
         // Any AnonymousUser element makes the result anonymous and discards the name, domain and
         // password sent alongside it.
         if (nfuseCredentials.AnonymousUser != null)
         {
            return new Credentials
            {
               IsAnonymous = true
            };
         }

         // A named user must carry Domain and Password elements, because both are read without
         // checks.
         return new Credentials
         {
            Username = nfuseCredentials.UserName,
            Domain = nfuseCredentials.Domain.Domain,
            Password = DecodePassword(nfuseCredentials.Password.Password, nfuseCredentials.Password.encoding)
         };
      }

      /// <summary>
      /// <para>
      /// Convert the credentials primitive from the PNAgent API entity to the XenMobile entity
      /// </para>
      /// </summary>
      /// <param name="pnaCredentials">PNAgent credentials being converted to XenMobile credentials entity</param>
      /// <exception cref="System.InvalidCastException">The cast of a string value failed.</exception>
      public static Credentials ToCredentials(this PNAgentProtocol.TCredentials pnaCredentials)
      {
         // Same rules as the NFuse overload.
         if (pnaCredentials.AnonymousUser != null)
         {
            return new Credentials
            {
               IsAnonymous = true
            };
         }

         return new Credentials
         {
            Username = pnaCredentials.UserName,
            Domain = pnaCredentials.Domain.Domain,
            Password = DecodePassword(pnaCredentials.Password.Password, pnaCredentials.Password.encoding)
         };
      }

      /// <summary>
      /// <para>
      /// Convert the credentials primitive from the MachineControl API entity to the XenMobile entity
      /// </para>
      /// </summary>
      /// <param name="mcCredentials">MachineControl credentials being converted to XenMobile credentials entity</param>
      /// <exception cref="System.InvalidCastException">The cast of a string value failed.</exception>
      public static Credentials ToCredentials(this MachineControlProtocol.TCredentials mcCredentials)
      {
         // Same rules as the NFuse overload.
         if (mcCredentials.AnonymousUser != null)
         {
            return new Credentials
            {
               IsAnonymous = true
            };
         }

         return new Credentials
         {
            Username = mcCredentials.UserName,
            Domain = mcCredentials.Domain.Domain,
            Password = DecodePassword(mcCredentials.Password.Password, mcCredentials.Password.encoding)
         };
      }

      #region Private-Helpers

      private static string DecodePassword(string encodedPassword, string encoding)
      {
         // Only the exact, case-sensitive name "ctx1" is unscrambled. Any other encoding passes
         // the password through unchanged.
         return encoding.Equals("ctx1", StringComparison.Ordinal) ? UnscramblePassword(encodedPassword) : encodedPassword;
      }

      /// <summary>
      /// <para>
      /// Decode the provided password string
      /// </para>
      /// </summary>
      /// <param name="password">Password received from WING</param>
      private static string UnscramblePassword(string password)
      {
         // Null or empty input yields an empty string, not null.
         if (string.IsNullOrEmpty(password))
         {
            return string.Empty;
         }

         // decodeAtoP first turns the text into bytes, then decodeXOR is applied with 165. The
         // bytes are read as UTF-16LE, two bytes per character.
         var intermediate = ObrotroCodec.decodeXOR(ObrotroCodec.decodeAtoP(password), 165);
         var unscrambledPassword = System.Text.Encoding.Unicode.GetString(intermediate);

         return unscrambledPassword;
      }

      #endregion
   }
}
