namespace com.obrotro.wing.core.xmlclient.transactions.nfuse {
    using System.Collections.Generic;
    using System.Linq;
    using com.obrotro.authentication.tokens;
    using com.obrotro.wing.core.mpssource;
    using NFuseProtocol;

    /// <summary>
    /// Checks a user's credentials with the farm: whether the password is near expiry and, when
    /// DesiredInfo asks for "user-identity", the user's SID and group SIDs.
    /// </summary>
    public class ValidateCredentialsTransaction : NFuseProtocolTransaction {
        private readonly AccessToken accessToken;

        public ValidateCredentialsTransaction(IOConfig ioConfig, AccessToken accessToken, MPSService mpsService) : base(ioConfig, mpsService) {
            this.accessToken = accessToken;
            UserGroupSIDs = new List<string>();
        }

        public string DesiredInfo { private get; set; }
        public bool ShowPasswordExpiryWarning { get; private set; }
        public int DaysUntilPasswordExpiry { get; private set; }
        public string UserSID { get; private set; }
        public List<string> UserGroupSIDs { get; private set; }

        public override void TransactImpl() {
            CheckIntegratedAuthCapability(accessToken);
            var request = new TRequestValidateCredentials { Credentials = BuildCredentials(accessToken), DesiredInfo = DesiredInfo };
            var response = SendAndReceiveSingleNFuseMessage<TRequestValidateCredentials, TResponseValidateCredentials>(request, accessToken);
            if (response.ErrorId != null || response.MPSError != null) {
                handleResponseError(response);
            }
            ShowPasswordExpiryWarning = response.ShowPasswordExpiryWarning;
            int days;
            DaysUntilPasswordExpiry = int.TryParse(response.DaysUntilPasswordExpiry, out days) ? days : 0;
            UserIdentityTransaction.ReadSids(response.UserIdentityInfo, sid => UserSID = sid, UserGroupSIDs);
        }
    }

    /// <summary>
    /// Asks the farm for a user's identity: the user's SID and group SIDs.
    /// </summary>
    public class UserIdentityTransaction : NFuseProtocolTransaction {
        private readonly AccessToken accessToken;

        public UserIdentityTransaction(IOConfig ioConfig, AccessToken accessToken, MPSService mpsService) : base(ioConfig, mpsService) {
            this.accessToken = accessToken;
            UserGroupSIDs = new List<string>();
        }

        public string DesiredInfo { private get; set; }
        public string UserSID { get; private set; }
        public List<string> UserGroupSIDs { get; private set; }

        public override void TransactImpl() {
            CheckIntegratedAuthCapability(accessToken);
            var request = new TRequestUserInfo { Credentials = BuildCredentials(accessToken), DesiredInfo = DesiredInfo };
            var response = SendAndReceiveSingleNFuseMessage<TRequestUserInfo, TResponseUserInfo>(request, accessToken);
            if (response.ErrorId != null || response.MPSError != null) {
                handleResponseError(response);
            }
            ReadSids(response.UserIdentityInfo, sid => UserSID = sid, UserGroupSIDs);
        }

        /// <summary>
        /// The SIDs come in the order the credentials carry them: the user's first, then its groups.
        /// </summary>
        internal static void ReadSids(TUserIdentityInfo info, System.Action<string> setUserSid, List<string> groupSids) {
            var sids = info?.ID?.Where(id => id != null && id.type == NFuseDtd.Credentials_type_sid).Select(id => id.ID).ToList();
            if (sids == null || sids.Count == 0) {
                return;
            }
            setUserSid(sids[0]);
            groupSids.AddRange(sids.Skip(1));
        }
    }
}
