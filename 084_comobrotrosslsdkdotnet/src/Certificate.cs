using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using Obrotro.TrustFabric.ClientSDK;
using Obrotro.Diagnostics.Tracing;

namespace com.obrotro.sslsdk.dotnet
{
	/// <summary>
	/// Implements the additional checks on top of the .NET framework.
	/// </summary>
  internal sealed class Certificate
  {
    enum NetscapeCertificateFlags
    {
      ServerAuthentication = 0x40,
      ClientAuthentication = 0x80,
      CertificateAuthority = 4,
      SignCACertificate = 1
    }

    /// <summary>
    /// Indicates the role this certificate is expected to perform.
    /// </summary>
    public enum SSLcerttype
    {
      SSLcerttype_ident = 0,
      SSLcerttype_intermediate = 1,
      SSLcerttype_ca = 2
    }

    private const string id_ce_cRLDistributionPoints = "2.5.29.31";
    private const string id_kp_serverAuth             = "1.3.6.1.5.5.7.3.1"; /** TLS Web server authentication */
    private const string id_kp_clientAuth             = "1.3.6.1.5.5.7.3.2"; /** TLS Web client authentication */
    private const string id_kp_anyExtendedKeyUsage    = "1.3.6.1.5.5.7.3.0"; /** anyExtendedKeyUsage */
    private const string sz_oid_applicationCertPolicies = "1.3.6.1.4.1.311.21.10"; /** MS extension that only has one any policy for OpenSSL policy mapping */
    private const string subjectAltNameOid = "2.5.29.17"; // subjectAltName
    private const string certificatePoliciesOid = "2.5.29.32"; // certificate policy
    private const string algorithmMD5RSA = "1.2.840.113549.1.1.4"; // MD5 with RSA
    private const string algorithmSHARSA = "1.2.840.113549.1.1.5"; // SHA-1 with RSA
    private const string algorithmSHA256RSA = "1.2.840.113549.1.1.11"; // 256 with RSA
    private const string algorithmSHA384RSA = "1.2.840.113549.1.1.12"; // 384 with RSA
    private const string algorithmSHA512RSA = "1.2.840.113549.1.1.13"; // 512 with RSA
    private const string algorithmSHARSALegacy = "1.3.14.3.2.29";  // 514 legacy SHA
    private const string netscapeExtensionOID = "2.16.840.1.113730.1.1"; // Netscape flag 

    private const int MINIMUM_KEY_LENGTH = 512;

    private static string basicConstraintsExtensionOid = new X509BasicConstraintsExtension ().Oid.Value;
    private static string keyUsageExtensionOid = new X509KeyUsageExtension ().Oid.Value;
    private static string enchancedKeyUsageExtensionOid = new X509EnhancedKeyUsageExtension ().Oid.Value;

    public static readonly IEqualityComparer<Certificate> EqualityComparer = new EqualityComparerImpl ();

    private sealed class EqualityComparerImpl : IEqualityComparer<Certificate>
    {
      public bool Equals (Certificate x, Certificate y)
      {
        return Certificate.Equals (x, y);
      }

      public int GetHashCode (Certificate obj)
      {
        return obj.certificate.GetHashCode ();
      }
    }

    private X509Certificate2 certificate;
    private CertificateChainPolicy policy;
    private SSLcerttype role;
    private int positionInChain;
    private string allNames;

    /// <summary>
    /// Compares two X509Certificate2 instances for equality.
    /// This overload of the System.Security.Cryptography.X509Certificates.X509Certificate2.Equals method
    /// accepts an X509Certificate2 object as the certificate parameter.
    /// </summary>
    /// <param name="x">The first certificate to compare.</param>
    /// <param name="y">The second certificate to compare.</param>
    /// <returns>True if the objects are the same, otherwise false.</returns>
    /// <remarks>
    /// Result of the comparison:
    /// 
    /// If obj's certificate bits are the same as the certificate, true is returned; otherwise, false.
    /// </remarks>
    public static bool Equals(X509Certificate2 x, X509Certificate2 y)
    {
      if (object.ReferenceEquals (x, y))
      {
        return true;
      }

      if (x == null || y == null)
      {
        return false;
      }

      return x.GetRawCertData ().SequenceEqual (y.GetRawCertData ());
    }

    /// <summary>
    /// Compares two X509Certificate2 instances for equality.
    /// This overload of the System.Security.Cryptography.X509Certificates.X509Certificate2.Equals method
    /// accepts an X509Certificate2 object as the certificate parameter.
    /// </summary>
    /// <param name="right">The certificate to compare.</param>
    /// <returns>True if the objects are the same, otherwise false.</returns>
    /// <remarks>
    /// Result of the comparison:
    /// 
    /// If obj's certificate bits are the same as the certificate, true is returned; otherwise, false.
    /// </remarks>
    public bool Equals (X509Certificate2 right)
    {
      return Equals (X509Certificate2, right);
    }

    /// <summary>
    /// Compares two Certificates for equality.
    /// This overload of the System.Security.Cryptography.X509Certificates.X509Certificate2.Equals method
    /// accepts an Certificate object as the certificate parameter.
    /// </summary>
    /// <param name="x">The certificate to compare.</param>
    /// <param name="y">The certificate to compare.</param>
    /// <returns>True if the objects are the same, otherwise false.</returns>
    /// <remarks>
    /// Result of the comparison:
    /// 
    /// If obj's certificate bits are the same as the certificate, true is returned; otherwise, false.
    /// </remarks>
    public static bool Equals(Certificate x, Certificate y)
    {
      if (object.ReferenceEquals (x, y))
      {
        return true;
      }

      if (x == null || y == null)
      {
        return false;
      }

      return Equals (x.X509Certificate2, y.X509Certificate2);
    }


    /// <summary>
    /// Compares two Certificates for equality.
    /// This overload of the System.Security.Cryptography.X509Certificates.X509Certificate2.Equals method
    /// accepts an Certificate object as the certificate parameter.
    /// </summary>
    /// <param name="right">The certificate to compare.</param>
    /// <returns>True if the objects are the same, otherwise false.</returns>
    /// <remarks>
    /// Result of the comparison:
    /// 
    /// If obj's certificate bits are the same as the certificate, true is returned; otherwise, false.
    /// </remarks>
    public bool Equals (Certificate right)
    {
      return Equals (this, right);
    }

    /// <summary>
    /// Compares two Certificates for equality.
    /// This overload of the System.Security.Cryptography.X509Certificates.X509Certificate2.Equals method
    /// accepts an Object as the certificate parameter.
    /// </summary>
    /// <param name="obj">The object to compare.</param>
    /// <returns>True if the objects are the same, otherwise false.</returns>
    /// <remarks>
    /// Result of the comparison:
    /// 
    /// If obj's certificate bits are the same as the certificate, true is returned; otherwise, false.
    /// </remarks>
    [System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Usage", "CA2218:OverrideGetHashCodeOnOverridingEquals", Justification = "Delegating to the underlying objects")]
    public sealed override bool Equals(Object obj)
    {
      return Equals (this, obj as Certificate);
    }

    /// <summary>
    /// Returns a unique identifier for the certificate.
    /// </summary>
    /// <returns>A unique identifier.</returns>
    public sealed override int GetHashCode()
    {
      return certificate.GetHashCode();
    }

    /// <summary>
    /// Initializes a new instance of the Certificate class, using the specified certificate.
    /// </summary>
    /// <param name="certificate">The certificate to look for</param>
    public Certificate(X509Certificate2 certificate)
    {
      if (certificate == null) {
        throw new ArgumentNullException("certificate");
      }
      this.certificate = certificate;
    }

    /// <summary>
    /// Gets the X509Certificate2 object associated with this Certificate.
    /// </summary>
    public X509Certificate2 X509Certificate2
    {
      get
      {
        return certificate;
      }
    }

    /// <summary>
    /// Gets the maximum chain path length for this certificate.
    /// </summary>
    public int CertificateMaximumPathLength
    {
      get
      {
        X509BasicConstraintsExtension con = (X509BasicConstraintsExtension) FindCertificateExtension (basicConstraintsExtensionOid);

        if (con == null)
        {
          TraceModules.Core.TraceInformation ("CertificateMaximumPathLength get no BasicConstraints extension");

          return -1;
        }

        if (!con.CertificateAuthority)
        {
          return 0;
        }

        if (!con.HasPathLengthConstraint)
        {
          return -1;
        }

        TraceModules.Core.TraceInformation ("CertificateMaximumPathLength get returning {0}", con.PathLengthConstraint + 1);

        return con.PathLengthConstraint + 1;
      }
    }

    /// <summary>
    /// Get the keylength of the certificate.
    /// </summary>
    public int CertificateKeyLength
    {
      get
      {
        return certificate.PublicKey.Key.KeySize;
      }
    }

    /// <summary>
    /// Gets the OID of the certificate extension that is unrecognized (assumed handled) but is marked critical.
    /// </summary>
    public string CertificateUnrecognisedCriticalExtensionOID
    {
      get
      {
        X509ExtensionEnumerator enumerator;

        for (enumerator = certificate.Extensions.GetEnumerator(); enumerator.MoveNext(); )
        {
          X509Extension ext = enumerator.Current;

          //
          // we handle netscape and CRL extensions, but simply ignore them
          //
          //
          // unrecognised critical
          //
          if (ext.Critical && 
            !ext.Oid.Value.Equals(new X509BasicConstraintsExtension ().Oid.Value) &&
            !ext.Oid.Value.Equals (new X509EnhancedKeyUsageExtension ().Oid.Value) &&
            !ext.Oid.Value.Equals (new X509KeyUsageExtension ().Oid.Value) && 
            !ext.Oid.Value.Equals (id_ce_cRLDistributionPoints) && 
            !ext.Oid.Value.Equals (netscapeExtensionOID) && 
            !ext.Oid.Value.Equals (subjectAltNameOid) &&
            !ext.Oid.Value.Equals (certificatePoliciesOid)
            )
          {
            return ext.Oid.Value.ToString();
          }
        }

        return null;
      }
    }

    /// <summary>
    /// Return a string containing all the names in the certificate, in important-to-least-important order.
    /// </summary>
    public string AllNames
    {
      get
      {
        if (allNames == null)
        {
          StringBuilder allNames = new StringBuilder();
          bool seperatorRequired = false;

          if (certificate.SubjectName != null)
          {
            allNames.Append(new DistinguishedName(certificate.SubjectName).PrintableName);
            seperatorRequired = true;
          }

          foreach (AlternateName a in EnumerateAlternateNames())
          {
            if (seperatorRequired)
            {
              allNames.Append(", ");
            }

            allNames.Append(a.Printable);
            seperatorRequired = true;
          }

          this.allNames = allNames.ToString();

        }

        return allNames;
      }
    }


    /// <summary>
    /// Checks the a common name search value against a certificate's contents.
    /// </summary>
    /// <param name="expectedCommonname">The search name. See remarks.</param>
    /// <remarks>
    /// The common name is checked against:
    /// X500DistinguishedName.CommonName of the subject.
    /// The dNSName and directory names of the subjectAltName extension.
    /// matching is case insensitive
    /// 
    /// A wild card can only occur as * forming the whole of the leftmost label of a certificate name,
    /// where it matches exactly one label of the search name.
    /// Punycode certificate names never match.
    /// </remarks>
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation(System.String,System.Object[])", Justification = "Not localised")]
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError(System.String,System.Object[])", Justification = "Not localised")]
    public void CheckCommonName(string expectedCommonname)
    {
      TraceModules.Core.TraceInformation("CheckCommonName start with {0}", expectedCommonname);

      ObrotroCertificateException cause = new ObrotroCertificateException (ObrotroException.ErrorCode.SSL_STATUS_INVALID_COMMON_NAME, AllNames, expectedCommonname);

      //
      // Canonicalize the name and check if the name is OK
      //
      string expected = CannonicalizeCommonname(expectedCommonname);

      if (expected.Equals("<invalid>", StringComparison.OrdinalIgnoreCase))
      {
        TraceModules.Core.TraceError("CheckCommonName expected common name {0} invalid", expected);

        throw cause;
      }

      string toCompare = new DistinguishedName(certificate.SubjectName).CommonName;
      if (toCompare != null)
      {

        toCompare = CannonicalizeCommonname(toCompare);

        if (!toCompare.Equals("<invalid>", StringComparison.OrdinalIgnoreCase) && NameMatches(toCompare, expected))
        {
          TraceModules.Core.TraceInformation("CheckCommonName match with CN");

          return;
        }

        TraceModules.Core.TraceInformation("CheckCommonName no Subject CN match");
      }

      TraceModules.Core.TraceInformation("CheckCommonName checking SAN extension");

      foreach (AlternateName an in EnumerateAlternateNames())
      {
        string name = an.Comparable;
        if (name == null)
        {
          TraceModules.Core.TraceInformation("CheckCommonName skipping empty SAN name");

          continue;
        }

        toCompare = CannonicalizeCommonname(name);

        if (toCompare.Equals("<invalid>", StringComparison.OrdinalIgnoreCase))
        {
          TraceModules.Core.TraceWarning("CheckCommonName skipping invalid SAN name");

          continue;
        }
        if (NameMatches(toCompare, expected))
        {
          TraceModules.Core.TraceInformation("CheckCommonName match with SAN name");

          return;
        }
      }

      throw cause;
    }

    private string CannonicalizeCommonname(string commonname)
    {
      string[] pieces = commonname.ToLowerInvariant().Trim().Split(new char[] { ' ', '\t' });

      //
      // We could StringBuilder here but it's a very small string
      string rebuild = "";

      foreach (string piece in pieces)
      {
        rebuild += piece + " ";
      }

      return rebuild.TrimEnd();
    }

    /// <summary>
    /// Verifies that the certificate purpose is sane and basically trusts the issuing CA
    /// </summary>
    /// <param name="policy">The policy to enforce against</param>
    /// <param name="role">The role to assert this certificate is fit for</param>
    /// <param name="positionInChain">The position within the chain (leaf is 0)</param>
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation(System.String,System.Object[])", Justification = "Not localised")]
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError(System.String,System.Object[])", Justification = "Not localised")]    
    internal void CheckCertificateUsage(CertificateChainPolicy policy, SSLcerttype role, int positionInChain)
    {

      TraceModules.Core.TraceInformation("CheckCertificateUsage start for {0}", certificate.GetNameInfo(X509NameType.DnsName, false));

      this.role = role;
      this.policy = policy;
      this.positionInChain = positionInChain;

      if (!CheckCertificateBasicConstraints())
      {
        TraceModules.Core.TraceError("BasicConstraints check failed");

        throw new ObrotroCertificateException (ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_USAGE_BASIC_CONSTRAINTS, AllNames);
      }

      int m = CertificateMaximumPathLength;
      if (m >= 0 && m < positionInChain)
      {
        TraceModules.Core.TraceError("BasicConstraints path length check failed");

        throw new ObrotroCertificateException (ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_USAGE_PATH_LENGTH, AllNames, m);
      }

      if (!CheckCertificateKeyUsage())
      {
        TraceModules.Core.TraceError("KeyUsage check failed");

        throw new ObrotroCertificateException (ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_KEY_USAGE, AllNames);
      }

      if (!CheckCertificateEnhancedKeyUsage())
      {
        TraceModules.Core.TraceError("EKU check failed");

        throw new ObrotroCertificateException (ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_ENHANCED_KEY_USAGE, AllNames);
      }

      if (CertificateKeyLength < MINIMUM_KEY_LENGTH)
      {
        TraceModules.Core.TraceError("KeyLength check failed");

        throw new ObrotroCertificateException (ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_KEY_LENGTH, AllNames, CertificateKeyLength);
      }

      if (!CheckCertificateNetscapeType())
      {
        TraceModules.Core.TraceError("CheckCertificateNetscapeType failed");

        throw new ObrotroCertificateException (ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_USAGE_NETSCAPE, AllNames);
      }

      if (!CheckCertificatePolicies())
      {
        TraceModules.Core.TraceError("CheckCertificatePolicies failed");

        throw new ObrotroCertificateException (ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_USAGE_CERTIFICATE_POLICIES, AllNames);
      }

      if (CertificateUnrecognisedCriticalExtensionOID != null)
      {
        TraceModules.Core.TraceError("Unrecognised critical extension check failed");

        throw new ObrotroCertificateException (ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_UNKNOWN_CRITICAL_EXTENSION, AllNames, CertificateUnrecognisedCriticalExtensionOID);
      }
    }


    /// <summary>
    /// Checks the basic constraints for the connection conform to the role
    /// </summary>
    /// <returns>True or false</returns>
    private bool CheckCertificateBasicConstraints()
    {
      X509BasicConstraintsExtension con = (X509BasicConstraintsExtension) FindCertificateExtension (basicConstraintsExtensionOid);

      if (con == null)
      {
        return role != SSLcerttype.SSLcerttype_intermediate; // End certificates can't be CA's, pre V3 certificates don't have them though
      }
      else
      {
        return con.CertificateAuthority || (role != SSLcerttype.SSLcerttype_intermediate && role != SSLcerttype.SSLcerttype_ca);
      }
    }

    /// <summary>
    /// Checks the keyusage for the connection conform to the role
    /// </summary>
    /// <returns>True or false</returns>
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation(System.String,System.Object[])", Justification = "Not localised")]

    private bool CheckCertificateKeyUsage()
    {
      X509KeyUsageExtension con = (X509KeyUsageExtension) FindCertificateExtension (keyUsageExtensionOid);

      if (con == null)
      {
        return role != SSLcerttype.SSLcerttype_intermediate; // Intermediates must have key usages 
      }

      X509KeyUsageFlags expected;

      switch (role)
      {
        case SSLcerttype.SSLcerttype_ident:
          expected = X509KeyUsageFlags.None;

          if (policy.CertificatePurpose.Contains(CertificateRole.ServerAuthentication))
          {
            TraceModules.Core.TraceInformation("KU Check require key encipherment");
            expected |= X509KeyUsageFlags.KeyEncipherment;
          }

          if (policy.CertificatePurpose.Contains(CertificateRole.ClientAuthentication))
          {
            TraceModules.Core.TraceInformation("KU Check require digital sign");
            expected |= X509KeyUsageFlags.DigitalSignature;
          }

          if (policy.CertificatePurpose.Contains(CertificateRole.CertificateAuthority))
          {
            TraceModules.Core.TraceInformation("KU Check require digital sign");
            expected |= X509KeyUsageFlags.DigitalSignature;
          }

          if (policy.CertificatePurpose.Contains(CertificateRole.RegistrationAuthority))
          {
            TraceModules.Core.TraceInformation("KU Check require digital sign");
            expected |= X509KeyUsageFlags.DigitalSignature;
          }

          break;
        case SSLcerttype.SSLcerttype_intermediate:
        case SSLcerttype.SSLcerttype_ca:
          TraceModules.Core.TraceInformation("KU Check require cert sign");
          expected = X509KeyUsageFlags.KeyCertSign;
          break;
        default:
          return false;
      }

      return (con.KeyUsages & expected) == expected;
    }

    /// <summary>
    /// Checks the extended keyusage for the connection conform to the role
    /// </summary>
    /// <returns>True or false</returns>
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation(System.String,System.Object[])", Justification = "Not localised")]
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError(System.String,System.Object[])", Justification = "Not localised")]
    private bool CheckCertificateEnhancedKeyUsage()
    {
      X509EnhancedKeyUsageExtension con = (X509EnhancedKeyUsageExtension) FindCertificateExtension (enchancedKeyUsageExtensionOid);

      switch (role)
      {
        case SSLcerttype.SSLcerttype_ident:
          foreach (CertificateRole r in policy.CertificatePurpose)
          {
            Boolean requiredExplicitly = !r.Equals (CertificateRole.ClientAuthentication) && !r.Equals (CertificateRole.ServerAuthentication);

            if (!AssertEku(con, r, requiredExplicitly))
            {
              TraceModules.Core.TraceError("EKU Check invalid identity EKU for role");

              return false;
            }
          }

          return true;

        case SSLcerttype.SSLcerttype_intermediate:
        case SSLcerttype.SSLcerttype_ca:

          if (con == null)
          {
            TraceModules.Core.TraceInformation("EKU Check no EKU");

            return true;
          }

          foreach (CertificateRole r in policy.CertificatePurpose)
          {
            Boolean requiredExplicitly = !r.Equals (CertificateRole.ClientAuthentication) && !r.Equals (CertificateRole.ServerAuthentication);

            if (((con.Critical) | (requiredExplicitly)) && !AssertEku(con, r, false))
            {
              TraceModules.Core.TraceError("EKU Check invalid intermediate CA EKU for role");

              return false;
            }
          }

          return true;
        default:
          TraceModules.Core.TraceError("EKU Check default check failure");

          return false;
      }
    }

    /// <summary>
    /// Checks a single EKU for a certificate to see if we can use it.
    /// </summary>
    /// <param name="enhancedKeyUsage">enhanced key usage for the certificate.</param>
    /// <param name="expectedOid">Role that is requested</param>
    /// <param name="requiredExplicitly">Whether the OID requires to be explicit.</param>
    /// <returns>Valid for the usage</returns>
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation(System.String,System.Object[])", Justification = "Not localised")]
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError(System.String,System.Object[])", Justification = "Not localised")]
    
    private bool AssertEku(X509EnhancedKeyUsageExtension enhancedKeyUsage, CertificateRole expectedOid, bool requiredExplicitly)
    {
      TraceModules.Core.TraceInformation("AssertEKU with {0}", expectedOid.ObjectId.Value);
     
      if (enhancedKeyUsage == null)
      {
        return !requiredExplicitly;
      }

      OidEnumerator oids = enhancedKeyUsage.EnhancedKeyUsages.GetEnumerator ();
      
      while(oids.MoveNext())
      {
        Oid o = oids.Current;

        // We get a free pass because the any key is asserted
        if (!requiredExplicitly && o.Value.Equals(id_kp_anyExtendedKeyUsage))
        {
          return true;
        }

        // We're a winner
        if (o.Value.Equals(expectedOid.ObjectId.Value))
        {
          return true;
        }
      }

      TraceModules.Core.TraceError("AssertEKU OID not found");

      return false;
    }

    /// <summary>
    /// Whether the certificate already has any policy in because only one is allowed,
    /// else we just log as not allowing to policy map.
    /// </summary>
    /// <returns></returns>
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation(System.String,System.Object[])", Justification = "Not localised")]
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError(System.String,System.Object[])", Justification = "Not localised")]
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "This is instance scoped")]
    private bool CheckCertificatePolicies()
    {
      X509Extension policyExtension = null;
      X509ExtensionEnumerator enumerator;

      for (enumerator = certificate.Extensions.GetEnumerator(); enumerator.MoveNext(); ) {
        X509Extension ext = enumerator.Current;
        if (ext.Oid.Value.Equals (certificatePoliciesOid)) {
          policyExtension = ext;
        }
      }

      if (policyExtension == null || !policyExtension.Critical) {
          return true;
      }

      DERIterator i = new DERIterator(policyExtension.RawData);
      DERInfo info = i.iterate();

      if (info.Tag != DERInfo.Tags.Sequence)
      {
        TraceModules.Core.TraceError("CheckCertificatePolicies DER malformed (expecting PolicyInfo sequence)");

        return false;
      }

      DERIterator di = new DERIterator(info.Contents);

      info = di.iterate();

      if (info.Tag != DERInfo.Tags.Sequence)
      {
        TraceModules.Core.TraceError("CheckCertificatePolicies DER malformed (expecting embedded Sequence)");

        return false;
      }

      DERIterator ii = new DERIterator(info.Contents);

      info = ii.iterate();

      if (info.Tag != DERInfo.Tags.Oid)
      {
        TraceModules.Core.TraceError("CheckCertificatePolicies DER malformed (expecting OID)");

        return false;
      }

      return info.Contents.SequenceEqual(anyPolicyOid);
    }

    private static readonly byte[] anyPolicyOid = new byte[] { 85, 29, 32, 0 }; // OID for anyPolicy

    /// <summary>
    /// Depending on done role we check for SSL server, client, intermediate or CA. This filters the
    /// certificate purpose for identity certificates, and sets the role to begin with for intermediates.
    /// </summary>
    /// <returns>True if paranoid certificate purposes validated OK</returns>
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError(System.String,System.Object[])", Justification = "Not localised")]
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation(System.String,System.Object[])", Justification = "Not localised")]
    private bool CheckCertificateNetscapeType()
    {
      X509Extension ext = FindCertificateExtension (netscapeExtensionOID);

      if (ext == null)
      {
        return true;
      }

      DERIterator it = new DERIterator (ext.RawData);
      DERInfo info = it.iterate ();

      if (info.Tag != DERInfo.Tags.Bitstring)
      {
        TraceModules.Core.TraceError("CheckCertificateNetscapeType DER malformed");

        return false;
      }

      byte[] data = info.Contents;
      int expected = 0;

      switch (role)
      {
        case SSLcerttype.SSLcerttype_ident:
          if (policy.CertificatePurpose.Contains (CertificateRole.ServerAuthentication))
          {
            expected = (int) NetscapeCertificateFlags.ServerAuthentication;
          }
          if (policy.CertificatePurpose.Contains (CertificateRole.ClientAuthentication))
          {
            expected |= (int) NetscapeCertificateFlags.ClientAuthentication;
          }
          break;

        case SSLcerttype.SSLcerttype_intermediate:
        case SSLcerttype.SSLcerttype_ca:
          expected = (int) NetscapeCertificateFlags.CertificateAuthority;
          break;
        default:
          return false;
      }

      if (positionInChain >= 2)
      {
        expected |= (int) NetscapeCertificateFlags.SignCACertificate;
      }

      TraceModules.Core.TraceInformation("CheckCertificateNetscapeType require bits {0} for type {1}", expected, (int) role);

      return (data[1] & expected) == expected;
    }

    private X509Extension FindCertificateExtension(string oidFriendlyName)
    {
      return certificate.Extensions [oidFriendlyName];
    }

    /// <summary>
    /// Gets a value indicating whether the certificate is self-signed.
    /// </summary>
    public bool CertificateSelfSigned
    {
      get
      {
        return TrustedBy (this);
      }
    }

    /// <summary>
    /// Determines whether this certificate is an update certificate or not by checking if the issuer name and the subject name are same
    /// and checking if the certificate is not self signed.
    /// </summary>
    public bool IsUpdateCertificate
    {
      get
      {
        if (!this.certificate.IssuerName.Name.Equals (this.certificate.SubjectName.Name))
        {
          return false;
        }

        return !this.CertificateSelfSigned;
      }
    }

    /// <summary>
    /// Determines whether this certificate and the given certificate form an update-certificate pair.
    /// A given pair of certs is said to be update certificate pair, if:
    /// (1) Both are update certificates
    /// (2) They have the same subject
    /// (3) They mutually trust each other.
    /// </summary>
    /// <param name="other">The certificate to check if it forms an update certificate pair with this certificate.</param>
    /// <returns>True if the given certs form an update certificate pair.</returns>
    public bool IsUpdateCertificatePair (Certificate other)
    {
      if (!this.IsUpdateCertificate || !other.IsUpdateCertificate)
      {
        return false;
      }

      if (!this.certificate.SubjectName.Name.Equals (other.X509Certificate2.SubjectName.Name))
      {
        return false;
      }

      return this.TrustedBy (other) && other.TrustedBy (this);
    }

    /// <summary>
    /// Determines wether a certificate trusts another one by key signature
    /// </summary>
    /// <param name="issuer">The certificate that we think trusts.</param>
    /// <returns>True if the signature of the target certificate is verified as having been signed by the public key within the target certificate</returns>
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceWarning(System.String,System.Object[])", Justification = "Not localised")]
    [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError(System.String,System.Object[])", Justification = "Not localised")]
    [SuppressMessage ("Microsoft.Security", "CA5354:SHA1CannotBeUsed", Justification = "SHA1 needed for legacy certificates")]
    public bool TrustedBy(Certificate issuer)
    {
      if (!certificate.IssuerName.Name.Equals(issuer.X509Certificate2.SubjectName.Name))
      {
        TraceModules.Core.TraceWarning("TrustedBy issuer name mismatch");

        return false;
      }

      DERInfo info = new DERInfo(certificate.RawData);
      DERIterator di = new DERIterator(info.Contents);
      DERInfo acert = di.iterate();

      di.iterate(); // Hash type

      DERInfo ci = di.iterate();
      byte[] data = ci.Contents;
      byte[] signature = new byte[data.Length - 1];

      for (int i = 0; i < signature.Length; ++i)
      {
        signature[i] = data[i + 1];
      }

      HashAlgorithm algorithm;
      RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter ();

      if (certificate.SignatureAlgorithm.Value.Equals(algorithmMD5RSA))
      {
        algorithm = new MD5CryptoServiceProvider();

        deformatter.SetHashAlgorithm("MD5");
      }
      else if (certificate.SignatureAlgorithm.Value.Equals(algorithmSHARSA))
      {
        algorithm = new SHA1CryptoServiceProvider();

        deformatter.SetHashAlgorithm("SHA");
      }
      else if (certificate.SignatureAlgorithm.Value.Equals(algorithmSHARSALegacy))
      {
        algorithm = new SHA1CryptoServiceProvider();

        deformatter.SetHashAlgorithm("SHA");
      }
      else if (certificate.SignatureAlgorithm.Value.Equals(algorithmSHA256RSA))
      {
        algorithm = new SHA256CryptoServiceProvider();

        deformatter.SetHashAlgorithm("SHA256");
      }
      else if (certificate.SignatureAlgorithm.Value.Equals(algorithmSHA384RSA))
      {
        algorithm = new SHA384CryptoServiceProvider();

        deformatter.SetHashAlgorithm("SHA384");
      }
      else if (certificate.SignatureAlgorithm.Value.Equals(algorithmSHA512RSA))
      {
        algorithm = new SHA512CryptoServiceProvider();

        deformatter.SetHashAlgorithm("SHA512");
      }
      else
      {
        TraceModules.Core.TraceError("TrustedBy unknown signature type {0}", certificate.SignatureAlgorithm.Value);

        return false;
      }

      try
      {
        deformatter.SetKey(issuer.X509Certificate2.PublicKey.Key);
      }
      catch (NotSupportedException e)
      {
        TraceModules.Core.TraceError("Can't set issuer key, type = {0}, exception = {1}", 
          issuer.X509Certificate2.PublicKey.Oid.FriendlyName, e.ToString());

        return false;
      }

      return deformatter.VerifySignature(algorithm.ComputeHash(acert.RawData), signature);
    }

    /// <summary>
    /// Gets an enumerable of the otherNames or dNames in the subjectAltName of
    /// the certificate.
    /// </summary>
    /// <returns>An enumerable of the certificate names found within the certificate.</returns>
    private IEnumerable<AlternateName> EnumerateAlternateNames()
    {
      X509ExtensionEnumerator enumerator;

      for (enumerator = certificate.Extensions.GetEnumerator(); enumerator.MoveNext(); )
      {
        X509Extension ext = enumerator.Current;
        if (ext.Oid.Value.Equals(subjectAltNameOid))
        {
          foreach (AlternateName name in EnumerateAlternateNames(ext.RawData))
          {
            yield return name;
          }
        }
      }
    }

    private class DNSAlternateName : AlternateName
    {
      private string dnsName;

      public DNSAlternateName(string dnsName)
      {
        this.dnsName = dnsName;
      }

      public string Comparable
      {
        get
        {
          return this.dnsName;
        }
      }

      public string Printable
      {
        get
        {
          return this.dnsName;
        }
      }
    }

    private class DNAlternateName : AlternateName
    {
      private X500DistinguishedName dn;

      public DNAlternateName(X500DistinguishedName dn)
      {
        this.dn = dn;
      }

      public string Comparable
      { 
        get
        {
          return new DistinguishedName(this.dn).CommonName;
        }
      }

      public string Printable
      {
        get
        {
          return new DistinguishedName(this.dn).PrintableName;
        }
      }
    }

    private interface AlternateName
    {
      string Comparable { get; }
      string Printable { get; }
    }

    /// <summary>
    /// Takes a single extension and enumerates the contents of the extension to find 
    /// dNSNames or directory names
    /// </summary>
    /// <param name="extData">The raw data of the extension.</param>
    /// <returns>An enumerable of the certificate names found within the extension.</returns>
    private static IEnumerable<AlternateName> EnumerateAlternateNames(byte[] extData)
    {
      DERIterator it = new DERIterator(extData);
      DERInfo info;

      while (null != (info = it.iterate()))
      {
        switch (info.Class)
        {
          case DERInfo.Classes.Universal:
            if (info.Tag == DERInfo.Tags.Sequence)
            {
              foreach (AlternateName name in EnumerateAlternateNames(info.Contents))
                yield return name;
            }

            break;

          case DERInfo.Classes.ContextSpecific:
            switch (info.RawTag & 0x1F)
            {
              case 2: // dNSName
                yield return new DNSAlternateName(new string(Encoding.UTF8.GetChars(info.Contents)));
                break;

              case 4: // directoryName
                yield return new DNAlternateName(new X500DistinguishedName(info.Contents));
                break;
            }

            break;
        }
      }
    }

    private static bool NameMatches(string received, string expected)
    {
      // Reject punycode names
      if (received.ToLower().StartsWith("xn--")) return false;

      // Not a direct match, lets check it is a valid match
      if (!received.Equals (expected, StringComparison.OrdinalIgnoreCase))
      {
        string[] expecteds = expected.Split(new char[] { '.' });
        string[] rcvds     = received.Split(new char[] { '.' });

        // Doesn't match exactly..check for a match on a wildcard !

        if (expecteds.Length != rcvds.Length || rcvds.Length == 0)
        {
          return false; // Wrong domain so catch it immediately and exit
        }

        if (rcvds.Length > 1 && rcvds[0].Equals("*", StringComparison.OrdinalIgnoreCase))
        {
          //
          // We're looking for a match on the 1st piece only
          //
          for (int i=1; i < rcvds.Length; ++i)
          {
            if (!rcvds[i].Equals(expecteds[i], StringComparison.OrdinalIgnoreCase))
            {
              return false;
            }
          }
        }
        else 
        {
          return false; // Didn't match
        }
      }
      return true;
    }
  }
}
