/*
 * Models a token's security descriptor as a kernel-object NativeObjectSecurity. It is either
 * created empty or read from a SafeToken handle, and it is written back with Persist. The type
 * overrides and the two factories tie the base class to TokenRights, TokenAccessRule and
 * TokenAuditRule, so any rules the base class builds while reading or changing the descriptor come
 * back as token rules.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Security.Native
{
    /// <summary>
    /// TokenSecurity class
    /// </summary>
    public class TokenSecurity : NativeObjectSecurity
    {
        public TokenSecurity()
            : base(false, ResourceType.KernelObject)
        {
        }

        /// <summary>
        /// Reads the access list, owner and group but not the audit section, so audit rules are
        /// only loaded when a caller passes AccessControlSections.Audit to the other constructor.
        /// </summary>
        public TokenSecurity(SafeToken token) :
            this(token, AccessControlSections.Access | AccessControlSections.Owner | AccessControlSections.Group)
        {
        }

        public TokenSecurity(SafeToken token, AccessControlSections includeSections) :

            base(false, ResourceType.KernelObject, token, includeSections)
        {
        }

        public override Type AccessRightType
        {
            get { return typeof(TokenRights); }
        }

        public override Type AccessRuleType
        {
            get { return typeof(TokenAccessRule); }
        }

        public override Type AuditRuleType
        {
            get { return typeof(TokenAuditRule); }
        }

        public override AccessRule AccessRuleFactory(IdentityReference identity, Int32 accessMask, Boolean isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AccessControlType aceType)
        {
            // The isInherited, inheritanceFlags and propagationFlags arguments are dropped,
            // because TokenAccessRule always sets them to false and None.
            return new TokenAccessRule(identity, (TokenRights)accessMask, aceType);
        }

        public override AuditRule AuditRuleFactory(IdentityReference identity, Int32 accessMask, Boolean isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AuditFlags auditFlags)
        {
            return new TokenAuditRule(identity, (TokenRights)accessMask, auditFlags);
        }

        public void AddAccessRule(TokenAccessRule rule)
        {
            base.AddAccessRule(rule);
        }

        public void AddAuditRule(TokenAuditRule rule)
        {
            base.AddAuditRule(rule);
        }

        public void Persist(SafeToken token, AccessControlSections includeSections)
        {
            base.Persist(token, includeSections);
        }
    }
}
