/*
 * Sends an admin-protocol change-password request and turns error replies into exceptions.
 * BuildRequest requires a PasswordBasedToken and converts it into credentials. It fills domain,
 * user name, old and new password, and attaches an integrity hash. The hash is SHA-1 over the
 * UTF-16LE bytes of user, domain, old password and new password in that order, sent
 * base64-encoded. TransactImpl sends the request through the base class and walks the replies. A
 * change-password reply without ErrorId counts as success. Known error ids become
 * TransactionStatusException, ResponseError goes to handleResponseError, and anything else becomes
 * WireException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.config;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.util;
using com.obrotro.xml.rt;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using Private.XML_Protocols.xmlclient.transactions.admin;
using static Obrotro.DeliveryServices.WingImpl.Adaptors.WingTraceHelper;

namespace com.obrotro.wing.core.xmlclient.transactions.admin
{
    public class ChangePasswordTransaction : AdminProtocolTransaction
    {
        /// <summary>
        /// The same string is written into Hash.type and used as the key in
        /// hashAlgorithmNameLookup, so the two must stay in step or BuildHash fails with
        /// InternalException.
        /// </summary>
        private const string HashType = "SHA-1"; // Also attaches to the Admin protocol.
        /// <summary>
        /// Maps the protocol's algorithm name to the .NET name accepted by HashAlgorithm.Create;
        /// matching ignores case, so "sha-1" also resolves to "SHA1".
        /// </summary>
        private static readonly Dictionary<string, string> hashAlgorithmNameLookup =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                { HashType, "SHA1" } };

        /// <summary>
        /// Maps protocol error ids to message keys for TransactionStatusException; an id not listed
        /// here ends in WireException instead.
        /// </summary>
        private static readonly Dictionary<string, string> errorIdLookup =
            new Dictionary<string, string>
                {
                    { AdminDtd.ErrorId_old_password_invalid, "ChangePasswordOldInvalid" },
                    { AdminDtd.ErrorId_new_password_invalid, "ChangePasswordNewInvalid" },
                    { AdminDtd.ErrorId_operation_failed, "ChangePasswordFailed" },
                    { AdminDtd.ErrorId_failed_consistency_check, "ChangePasswordConsistencyCheck" }
                };
        /// <summary>
        /// UTF-16 little-endian without byte-order mark, so "ab" hashes as the four bytes 61 00 62
        /// 00.
        /// </summary>
        private static readonly Encoding encoding = new UnicodeEncoding(false, false);

        private readonly AccessToken accessToken;
        private readonly string oldPassword;
        private readonly string newPassword;

        public ChangePasswordTransaction(
            IOConfig ioConfig,
            AccessToken accessToken,
            string oldPassword, string newPassword,
            MPSConnectionConfig connConfig
            )
            : base(ioConfig, connConfig)
        {
            this.accessToken = accessToken;
            this.oldPassword = oldPassword;
            this.newPassword = newPassword;
        }
        public ChangePasswordTransaction(
            IOConfig ioConfig,
            AccessToken accessToken,
            string oldPassword,
            string newPassword,
            string transport,
            string obrotroServer,
            int obrotroServerPort,
            string relayServer,
            int relayServerPort,
            string scopeGuid,
            string serviceUrl,
            bool xmlValidationEnabled,
            string xmlValidationSecret)
            : base(
                ioConfig,
                transport,
                obrotroServer,
                obrotroServerPort,
                relayServer,
                relayServerPort,
                scopeGuid,
                serviceUrl,
                xmlValidationEnabled,
                xmlValidationSecret)
        {
            this.accessToken = accessToken;
            this.oldPassword = oldPassword;
            this.newPassword = newPassword;
        }

        /// <summary>
        /// Performs transaction using protocol
        /// </summary>
        public override void TransactImpl()
        {
            var xmlRequest = BuildRequest();

            var xmlResponseObjects = sendAndReceiveXmlMessage(xmlRequest);
            // The loop has no length check and stops at the first null entry, so it relies on the
            // reply array having a null after the last message.
            for (int index = 0; xmlResponseObjects[index] != null; index++)
            {
                var xmlResponse = xmlResponseObjects[index];

                // A change-password reply with no ErrorId is treated as success and the loop moves
                // on to the next entry.
                if (xmlResponse is AdminProtocol.TResponseChangePassword)
                {
                    var loginResponse = (AdminProtocol.TResponseChangePassword)xmlResponse;
                    if ( loginResponse.ErrorId != null )
                    {
                        NetworkTracer.WriteError("ChangePasswordTransaction  - ResponseChangePassword error {0} received", loginResponse.ErrorId);
                        // Unknown ids give null here and fall through to the WireException below;
                        // the raw id is kept in XmlErrorId for callers.
                        string errMsg = errorIdLookup.GetOrDefault(loginResponse.ErrorId);
                        if (errMsg != null)
                            throw new TransactionStatusException(errMsg) {XmlErrorId = loginResponse.ErrorId};
                        throw new WireException("BadCharlotteSyntax");
                    }
                }
                else if (xmlResponse is AdminProtocol.TResponseError)
                {
                    NetworkTracer.WriteError("ChangePasswordTransaction - ResponseError received");
                    handleResponseError(xmlResponse);
                }
                else
                {
                    NetworkTracer.WriteError("ChangePasswordTransaction - unexpected response received");
                    throw new WireException("BadCharlotteSyntax");
                }
            }
        }

        /// <summary>
        /// Build request
        /// </summary>
        private AdminProtocol.TRequestChangePassword BuildRequest()
        {
            // Convert the AccessToken to NFuse Credentials.
            var passwordToken = accessToken as PasswordBasedToken;
            // Any other token type is rejected before a request is built or anything is sent.
            if ( passwordToken == null )
                throw new InternalException(InternalException.ErrorId_CredentialsNeeded);

            // The SID flag comes from the token type alone; see QueryServiceRequiresSids.
            var xmlCredentials = AccessTokenConverter.accessTokenToNFuseCredentials(passwordToken, QueryServiceRequiresSids(), ScopeGuid);

            // OldPassword is taken from the token's Password and NewPassword from the constructor
            // argument; the domain element is omitted when the credentials have none.
            var xmlRequest = new AdminProtocol.TRequestChangePassword
                                 {
                                     Domain = xmlCredentials.Domain == null ? null : new AdminProtocol.TDomain
                                                     {
                                                         Domain = xmlCredentials.Domain.Domain,
                                                         type = xmlCredentials.Domain.type
                                                     },
                                     UserName = xmlCredentials.UserName,
                                     OldPassword = passwordToken.Password,
                                     NewPassword = newPassword,

                                     Hash = new AdminProtocol.THash
                                                {
                                                    type = HashType
                                                }
                                 };

            // A missing domain, and below any null user name or password, hashes as an empty
            // string, so the hash can always be computed.
            string domainStr = xmlRequest.Domain != null && xmlRequest.Domain.Domain != null ? xmlRequest.Domain.Domain : "";
            // The blocks are hashed as one stream, so their order (user, domain, old, new) is part
            // of the result; reordering them yields a different digest.
            byte[] hash = BuildHash(
                HashType,
                encoding.GetBytes(xmlRequest.UserName ?? ""),
                encoding.GetBytes(domainStr),
                encoding.GetBytes(xmlRequest.OldPassword ?? ""),
                encoding.GetBytes(xmlRequest.NewPassword ?? "")
                );
            // A SHA-1 digest is 20 bytes, which base64 turns into 28 characters.
            xmlRequest.Hash.Hash = new string(ObrotroCodec.b64Encode(hash));
            return xmlRequest;
        }

        /// <summary>
        /// Create a .NET hash algorithm object given the name of a hash algorithm as it is known throughout framework/wing.
        /// </summary>
        /// <param name="adminProtocolHashAlgorithmName">Admin-protocol hash algorithm name.</param>
        /// <returns>A <c>HashAlgorithm</c> instance of the corresponding class, or null if an appropriate class cannot be instantiated.</returns>
        private static HashAlgorithm CreateHashAlgorithmFromAdminProtocolName(string adminProtocolHashAlgorithmName)
        {
            // Names missing from the lookup return null rather than throwing; HashAlgorithm.Create
            // can also return null, and BuildHash checks for both.
            string nativeHashAlgorithmName;
            if ( !hashAlgorithmNameLookup.TryGetValue(adminProtocolHashAlgorithmName, out nativeHashAlgorithmName) )
            {
                return null;
            }
            return HashAlgorithm.Create(nativeHashAlgorithmName);
        }

        /// <summary>
        /// Builds a hash of a set of data blocks.
        /// </summary>
        /// <param name="hashAlgorithmName">
        /// Admin+-protocol name of hash algorithm to use to create hash
        /// </param>
        /// <param name="dataBlocks">
        /// Data that hash is calculated from.
        /// </param>
        /// <returns>
        /// Hash bytes.
        /// </returns>
        private static byte[] BuildHash(string hashAlgorithmName, params byte[][] dataBlocks)
        {
            // Rejects a missing or empty block list before any algorithm object is created.
            if (dataBlocks == null || dataBlocks.Length == 0)
            {
                throw new ArgumentException("dataBlocks");
            }

            // Create hash algorithm object.
            using (HashAlgorithm hashAlgorithm = CreateHashAlgorithmFromAdminProtocolName(hashAlgorithmName))
            {
                // Covers both an unmapped name and a name the platform cannot instantiate.
                if (hashAlgorithm == null)
                {
                    NetworkTracer.WriteError("TransactImpl: unknown hash algorithm: {0}", hashAlgorithmName);
                    throw new InternalException(InternalException.ErrorId_InternalError);
                }

                try
                {
                    hashAlgorithm.Initialize();
                    // All blocks but the last go through TransformBlock and the last through
                    // TransformFinalBlock, which gives the same digest as hashing their
                    // concatenation. With four blocks that is three TransformBlock calls and one
                    // final; with one block only the final runs. Each block is passed as its own
                    // output buffer, so it copies onto itself unchanged.
                    foreach (var dataBlock in ((IEnumerable<byte[]>)dataBlocks).Take(dataBlocks.Length - 1))
                    {
                        hashAlgorithm.TransformBlock(dataBlock, 0, dataBlock.Length, dataBlock, 0);
                    }
                    var lastDataBlock = ((IEnumerable<byte[]>) dataBlocks).Last();
                    hashAlgorithm.TransformFinalBlock(lastDataBlock, 0, lastDataBlock.Length);
                    // Hash is read only after TransformFinalBlock has completed.
                    return hashAlgorithm.Hash;
                }
                catch (Exception hashException)
                {
                    // Any failure during hashing is logged and replaced by a generic
                    // InternalException; the original exception is not attached to it.
                    NetworkTracer.WriteError("TransactImpl: exception={0}", hashException);
                    throw new InternalException(InternalException.ErrorId_InternalError);
                }
            }
        }

        private bool QueryServiceRequiresSids()
        {
            // Only tokens that implement SupportsSidEnumeration ask the conversion to include
            // SIDs.
            bool querySIDs = (accessToken is SupportsSidEnumeration) ? true : false;

            return querySIDs;
        }
    }
}
