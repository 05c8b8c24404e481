namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
   /// <summary>
   /// <para>Models the credentials to be populated by the XenMobile community library</para>
   /// <para>Component: XML Service WING Native Provider</para>
   /// </summary>
   public class Credentials
   {
      /// <summary>
      /// <para>
      /// If the user is anonymous or guest.
      /// </para>
      /// <para>Property: Defaults to false</para>
      /// <para>Type: System.Boolean</para>
      /// <para>Mutability: Read and Write</para>
      /// <para>Nullability: Not possible</para>
      /// </summary>
      public bool IsAnonymous
      {
        // The converters set only this when the user is anonymous. Username, Domain and Password
        // then stay null.
        get;
        set;
      }

      /// <summary>
      /// <para>
      /// Username to be authenticated.
      /// </para>
      /// <para>Property: Username</para>
      /// <para>Type: System.String</para>
      /// <para>Mutability: Read and Write</para>
      /// <para>Nullability: Possible</para>
      /// </summary>
      public string Username
      {
        get;
        set;
      }

      /// <summary>
      /// <para>
      /// Active Directory domian of the user.
      /// </para>
      /// <para>Property: Domain</para>
      /// <para>Type: System.String</para>
      /// <para>Mutability: Read and Write</para>
      /// <para>Nullability: Possible</para>
      /// </summary>
      public string Domain
      {
        get;
        set;
      }

      /// <summary>
      /// <para>
      /// Password of the user active directory account.
      /// </para>
      /// <para>Property: Password</para>
      /// <para>Type: System.String</para>
      /// <para>Mutability: Read and Write</para>
      /// <para>Nullability: Possible</para>
      /// </summary>
      public string Password
      {
        // Holds plain text after conversion. A "ctx1" value is unscrambled before it is stored
        // here.
        get;
        set;
      }
   }
}
