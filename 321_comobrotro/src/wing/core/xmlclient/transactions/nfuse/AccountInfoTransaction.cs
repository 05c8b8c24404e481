/*
 * Looks up a set of accounts in one account-info request and splits the reply into full account
 * details and failure records. TransactImpl clears earlier failures, builds a request with one ID
 * per account, sends it with the access token and parses the reply. Parsing checks the whole
 * response first, then pairs each reply entry with an input account by position. Entries that
 * carry an error become LookupFailures rows; the rest become FullAccountInfo values keyed by the
 * input account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.core.mpssource;
using com.obrotro.xml.rt;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.types;
using com.obrotro.authentication.tokens;

using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    public class AccountInfoTransaction : NFuseProtocolTransaction
    {
        /// <summary>
        /// Each entry holds the error type, the error text, the account name, the account type, and
        /// a trailing null slot.
        /// </summary>
        /// <summary>Positions of the entries of a lookup failure, as StoreLookupError writes them.</summary>
        public enum LookupFailuresEntriesIndex
        {
            XMLERRORTYPE = 0,
            XMLCAUSE = 1,
            DOMAIN = 2,
            DOMAINTYPE = 3,
            EXCEPTION = 4
        }

        /// <summary>
        /// Holds one object array per failed account, laid out as LookupFailuresEntriesIndex gives;
        /// it is emptied at the start of every TransactImpl.
        /// </summary>
        public List<object[]> LookupFailures { get; private set; }
        /// <summary>
        /// Replaced by a new dictionary on each parse and holds only the accounts that resolved
        /// without error.
        /// </summary>
        public Dictionary<AccountInformation, FullAccountInfo> FullAccountInfoMap { get; private set; }

        /// <summary>
        /// Enumerated several times (to build the request, to count, to pair), so it must yield the
        /// same items in the same order each time.
        /// </summary>
        private readonly IEnumerable<AccountInformation> accountInfos;
        private readonly AccessToken accessToken;

        public AccountInfoTransaction(IOConfig ioConfig, MPSService mpsService, AccessToken accessToken, IEnumerable<AccountInformation> accountInfos) 
            : base(ioConfig, mpsService)
        {
            // Only the account collection is checked here; accessToken is stored as given.
            if (accountInfos == null)
                throw new ArgumentException("account information collection cannot be null!");

            this.accessToken = accessToken;
            this.accountInfos = accountInfos;
            this.FullAccountInfoMap = new Dictionary<AccountInformation, FullAccountInfo>();
            this.LookupFailures = new List<object[]>();
        }

        private void VerifyResponseCorrect(NFuseProtocol.TResponseAccountInfo response)
        {
            // A response-level ErrorId, or a reply with no AccountInfo array at all, is handed to
            // handleResponseError before any per-account work.
            if (response.ErrorId != null || response.AccountInfo == null)
                handleResponseError(response);
        }

        public override void TransactImpl()
        {
            // Clearing first keeps failures from an earlier run on the same instance out of this
            // run's results.
            LookupFailures.Clear();
            var request = this.BuildRequest();
            var response = SendAndReceiveSingleNFuseMessage<NFuseProtocol.TRequestAccountInfo, NFuseProtocol.TResponseAccountInfo>(request, accessToken);
            this.ParseResponse(response);
        }

        private NFuseProtocol.TRequestAccountInfo BuildRequest()
        {
            // Each ID's type is the account type's enum name and its ID is the account name, in
            // input order, which the positional pairing later relies on.
            var idList = CollectionUtils.ConvertArray(accountInfos, o => new NFuseProtocol.TID { type = o.Type.ToString(), ID = o.Name });
            var request = new NFuseProtocol.TRequestAccountInfo { ID = idList };
            return request;            
        }

        private void ParseResponse(NFuseProtocol.TResponseAccountInfo response)
        {
            this.VerifyResponseCorrect(response);
            FullAccountInfoMap = this.FetchAccountInfosFromResponse(response);            
        }

        private void StoreLookupError(NFuseProtocol.TAccountInfo responseAccInfo, AccountInformation accInfo)
        {
            // An entry flagged only by ErrorId has no MPSError, so empty strings fill the first
            // two slots.
            object[] lookupFailure = new object[]
                {
                    responseAccInfo.MPSError == null ? "" : responseAccInfo.MPSError.type,
                    responseAccInfo.MPSError == null ? "" : responseAccInfo.MPSError.MPSError,
                    accInfo.Name,
                    accInfo.Type.ToString(),
                    null
                };

            LookupFailures.Add(lookupFailure);
        }

        private Dictionary<AccountInformation, FullAccountInfo> FetchAccountInfosFromResponse(NFuseProtocol.TResponseAccountInfo response)
        {
            Dictionary<AccountInformation, FullAccountInfo> returnDict = new Dictionary<AccountInformation, FullAccountInfo>();

            // Pairing is by index, so a length mismatch aborts before any map or failure is
            // recorded; for example, 3 accounts with 2 reply entries throws WireException.
            if (accountInfos.Count() != response.AccountInfo.Length)
                throw new WireException("BadCharlotteSyntax");

            int index = 0;
            foreach (var accInfo in accountInfos)
            {
                var responseAccInfo = response.AccountInfo[index++];
                // For accounts A, B, C where only B's entry carries an MPSError, the map ends with
                // A and C and LookupFailures gains one row for B.
                if (responseAccInfo.ErrorId != null || responseAccInfo.MPSError != null)
                {
                    this.StoreLookupError(responseAccInfo, accInfo);                    
                    continue;
                }

                // If two input accounts are equal as keys, the later entry overwrites the earlier
                // one.
                returnDict[accInfo] = GetFullAccountInfo(responseAccInfo);
            }

            return returnDict;
        }

        private static FullAccountInfo GetFullAccountInfo(NFuseProtocol.TAccountInfo responseAccInfo)
        {
            string sid = null;
            string samAccountName = null;
            string userPrincipalName = null;
            // IDs of any other type are ignored, a repeated type keeps the last value, and a type
            // that is absent leaves its field null.
            foreach (var id in responseAccInfo.ID)
            {
                if (id.type.Equals(AccountInfoType.SID.ToString()))
                {
                    sid = id.ID;
                }
                else if (id.type.Equals(AccountInfoType.SAM.ToString()))
                {
                    samAccountName = id.ID;
                }
                else if (id.type.Equals(AccountInfoType.UPN.ToString()))
                {
                    userPrincipalName = id.ID;
                }
            }

            return new FullAccountInfo(sid, samAccountName, userPrincipalName);
        }
    }
}
