/*
 * A UserInfo that also carries directory attributes; Create copies an existing UserInfo's fields
 * into a new instance and attaches the given attributes.
 */
using Obrotro.DeliveryServices.Security.Authentication;

using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation
{
    public class ExtendedUserInfo : UserInfo
    {
        public Dictionary<string, string> DirectoryAttributes { get; set; }

        public static ExtendedUserInfo Create(UserInfo userInfo, Dictionary<string, string> attributes = null)
        {
            if (userInfo == null)
                throw new ArgumentNullException("userInfo");

            // A blank or whitespace identity is rejected with ArgumentOutOfRangeException,
            // separately from the null check above.
            if (String.IsNullOrWhiteSpace(userInfo.UserIdentity))
                throw new ArgumentOutOfRangeException("userInfo");

            // The attribute dictionary is attached as given, not copied, and may be null.
            return new ExtendedUserInfo
            {
                UserIdentity = userInfo.UserIdentity,
                Groups = userInfo.Groups,
                Password = userInfo.Password,
                PasswordExpired = userInfo.PasswordExpired,
                UserSecurityIdentifier = userInfo.UserSecurityIdentifier,
                DirectoryAttributes = attributes
            };
        }
    }
}
