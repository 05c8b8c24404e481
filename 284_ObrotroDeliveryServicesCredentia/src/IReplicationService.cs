/*
 * Contract for replicating wallet records between nodes: storing and deleting records, exchanging
 * key information, and requesting or returning record contents. Each call is tagged with a
 * synchronization id.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Obrotro.DeliveryServices.CredentialWallet.Contract;

namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Contract
{
    /// <summary>
    /// The interface is its own callback contract, so both ends of a duplex channel expose and call
    /// the same operations.
    /// </summary>
    [ServiceContractAttribute(Namespace = "http://Obrotro/CredentialWallet/ReplicationService", CallbackContract = typeof(IReplicationService))]
    public interface IReplicationService
    {
        /// <summary>
        /// Every operation is one-way: the sender does not wait for completion, and replies come
        /// back as separate calls.
        /// </summary>
        [OperationContractAttribute(IsOneWay = true)]
        void Store( Guid synchronizationId, WalletRecord walletRecord );

        [OperationContractAttribute(IsOneWay = true)]
        void Delete( Guid synchronizationId, byte[] index );

        [OperationContractAttribute(IsOneWay = true)]
        void RequestKeyInfo( Guid syncId );

        [OperationContractAttribute(IsOneWay = true)]
        void KeyInfoResponse( Guid syncId, KeyInfo[] keyInfo );

        [OperationContractAttribute(IsOneWay = true)]
        void ContentRequest( Guid syncId, byte[][] indices);

        [OperationContractAttribute(IsOneWay = true)]
        void ContentResponse( Guid syncId, List<ReplicationMessage> entries);
    }
}
