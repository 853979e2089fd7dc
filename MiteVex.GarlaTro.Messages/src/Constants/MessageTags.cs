/*
 * Builds a lookup of display labels for audit-message fields and serves each label through a
 * read-only static property. The static constructor runs once, before any property is read. It
 * initializes the shared ResXManager and copies one resource string per field into a dictionary
 * keyed by a short "k"-prefixed name. Each property getter probes that dictionary with its own key
 * and returns the stored value, or a fixed fallback string when the key is absent, so a table that
 * was never filled yields names instead of throwing on lookup. Keys are compared without regard to
 * case, so a getter's key may differ in case from the spelling used when the entry was added.
 */
using System;
using System.Collections.Generic;

using MiteVex.Common.Resources;

namespace MiteVex.GarlaTro.Messages.Constants
{
    /// <summary>
    /// Provides a set of constants for strings used in messages, which can be used for localization, consistency between messages, and easy modification.
    /// </summary>
    public static class MessageTags
    {
        /// <summary>
        /// Cached handle to the shared resource manager. It is null until the static constructor
        /// assigns ResXManagerInstance to it. If that assignment also yields null, no labels are
        /// loaded and every getter uses its fallback.
        /// </summary>
        private static ResXManager resxMgr = null;

        /// <summary>
        /// Maps each tag key to its resolved label. Only the static constructor writes to it; the
        /// property getters below only read it and never add or remove entries.
        /// </summary>
        private static Dictionary<string, string> messageTags;

        /// <summary>
        /// The runtime calls this once, before the first access to any member, so each getter can
        /// assume the table is already built. If a statement here throws, for example a
        /// Dictionary.Add with a key already present, the runtime wraps the error in a
        /// TypeInitializationException. Every later use of the class then fails the same way for
        /// the rest of the application domain's life.
        /// </summary>
        static MessageTags()
        {
            // OrdinalIgnoreCase makes keys such as "kLogonId" and "kLogonID" equal. Several
            // getters below rely on this because their literal spelling differs in case from the
            // added key. It also means two Add calls whose keys differ only in case collide, and
            // the second one throws.
            messageTags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // The field initializer has already set resxMgr to null before this body runs, so this
            // branch is taken on the constructor's single run.
            if (resxMgr == null)
            {
                // Initialize is called before ResXManagerInstance is read. The null test after the
                // assignment then decides whether any labels are loaded at all.
                ResXManager.Initialize();

                // All Add calls below read from this one stored manager, so every label in the
                // table comes from the same instance.
                resxMgr = ResXManager.ResXManagerInstance;
            }

            // With no manager, the whole block is skipped and the dictionary stays empty. Most
            // properties then return their own key text; for example, kAccount returns the literal
            // "kAccount".
            if (resxMgr != null)
            {
                // Each Add pairs a tag key with the string GetString returns for one resource
                // name. For example, the kAccessControl entry holds the result of
                // GetString("StrMsgTagAccessControl"). Add throws on a key already present in any
                // casing, so a new tag needs a name that appears nowhere in this list, whatever
                // its capitalisation.
                messageTags.Add("kAccessControl", resxMgr.GetString("StrMsgTagAccessControl"));
                messageTags.Add("kAccesses", resxMgr.GetString("StrMsgTagAccesses"));
                messageTags.Add("kAccessMask", resxMgr.GetString("StrMsgTagAccessMask"));
                messageTags.Add("kAccount", resxMgr.GetString("StrMsgTagAccount"));
                messageTags.Add("kAccountExpires", resxMgr.GetString("StrMsgTagAccountExpires"));
                // The capital K does not matter. The ignore-case comparer lets the
                // kAccountLogonAuditSuccess getter, which searches for
                // "kAccountLogonAuditSuccess", find this entry.
                messageTags.Add("KAccountLogonAuditSuccess", resxMgr.GetString("StrMsgTagAccountLogonAuditSuccess"));
                // Added with a capital K like the line above. The kAccountLogonAuditFailure getter
                // still matches it through the case-insensitive comparer.
                messageTags.Add("KAccountLogonAuditFailure", resxMgr.GetString("StrMsgTagAccountLogonAuditFailure"));
                messageTags.Add("kAccountManagementAuditSuccess", resxMgr.GetString("StrMsgTagAccountManagementAuditSuccess"));
                messageTags.Add("kAccountManagementAuditFailure", resxMgr.GetString("StrMsgTagAccountManagementAuditFailure"));
                messageTags.Add("kAdDistinguishedName", resxMgr.GetString("StrMsgTagAdDistinguishedName"));
                messageTags.Add("kAdditionalInfo", resxMgr.GetString("StrMsgTagAdditionalInfo"));
                // "kAdditionalInfo2" and "kAdditionalInfo" are separate keys. Lookup compares
                // whole strings, so neither getter ever picks up the other's entry.
                messageTags.Add("kAdditionalInfo2", resxMgr.GetString("StrMsgTagAdditionalInfo2"));
                messageTags.Add("kAllowedToDelegateTo", resxMgr.GetString("StrMsgTagAllowedToDelegateTo"));
                messageTags.Add("kAttributesKey", resxMgr.GetString("StrMsgTagAttributesKey"));
                messageTags.Add("kAudit", resxMgr.GetString("StrMsgTagAudit"));
                messageTags.Add("kAuthenticationPackage", resxMgr.GetString("StrMsgTagAuthenticationPackage"));
                messageTags.Add("kCallerDN", resxMgr.GetString("StrMsgTagCallerDn"));
                messageTags.Add("kCallerDomain", resxMgr.GetString("StrMsgTagCallerDomain"));
                messageTags.Add("kCallerDomainUser", resxMgr.GetString("StrMsgTagCallerDomainUser"));
                messageTags.Add("kCallerLogonId", resxMgr.GetString("StrMsgTagCallerLogonId"));
                messageTags.Add("kCallerMachineName", resxMgr.GetString("StrMsgTagCallerMachineName"));
                messageTags.Add("kCallerProcessId", resxMgr.GetString("StrMsgTagCallerProcessId"));
                messageTags.Add("kCallerProcessName", resxMgr.GetString("StrMsgTagCallerProcessName"));
                messageTags.Add("kCallerUsername", resxMgr.GetString("StrMsgTagCallerUsername"));
                messageTags.Add("kCertificateIssuerName", resxMgr.GetString("StrMsgTagCertificateIssuerName"));
                messageTags.Add("kCertificateSerialNumber", resxMgr.GetString("StrMsgTagCertificateSerialNumber"));
                messageTags.Add("kCertificateThumbprint", resxMgr.GetString("StrMsgTagCertificateThumbprint"));
                messageTags.Add("kClientAddress", resxMgr.GetString("StrMsgTagClientAddress"));
                messageTags.Add("kClientDomain", resxMgr.GetString("ClientDomain"));
                messageTags.Add("kClientDomainUser", resxMgr.GetString("StrMsgTagClientDomainUser"));
                messageTags.Add("kClientLogonId", resxMgr.GetString("StrMsgTagClientLogonId"));
                messageTags.Add("kClientPort", resxMgr.GetString("StrMsgTagClientPort"));
                messageTags.Add("kClientUsername", resxMgr.GetString("StrMsgTagClientUsername"));
                messageTags.Add("kDescription", resxMgr.GetString("StrMsgTagDescription"));
                messageTags.Add("kDetailedTrackingAuditSuccess", resxMgr.GetString("StrMsgTagDetailedTrackingAuditSuccess"));
                messageTags.Add("kDetailedTrackingAuditFailure", resxMgr.GetString("StrMsgTagDetailedTrackingAuditFailure"));
                messageTags.Add("kDirectoryServiceAccessAuditSuccess", resxMgr.GetString("StrMsgTagDirectoryServiceAccessAuditSuccess"));
                messageTags.Add("kDirectoryServiceAccessAuditFailure", resxMgr.GetString("StrMsgTagDirectoryServiceAccessAuditFailure"));
                messageTags.Add("kDisplayName", resxMgr.GetString("StrMsgTagDisplayName"));
                messageTags.Add("kDistinguishedName", resxMgr.GetString("StrMsgTagDistinguishedName"));
                messageTags.Add("kDnsHostName", resxMgr.GetString("StrMsgTagDnsHostName"));
                messageTags.Add("kDomain", resxMgr.GetString("StrMsgTagDomain"));
                messageTags.Add("kErrorCode", resxMgr.GetString("StrMsgTagErrorCode"));
                messageTags.Add("kEventCategory", resxMgr.GetString("StrMsgTagEventCategory"));
                messageTags.Add("kEventDetails", resxMgr.GetString("StrMsgTagEventDetails"));
                messageTags.Add("kEventSource", resxMgr.GetString("StrMsgTagEventSource"));
                messageTags.Add("kFailureCode", resxMgr.GetString("StrMsgTagFailureCode"));
                messageTags.Add("kFileAttributes", resxMgr.GetString("StrMsgTagFileAttributes"));
                messageTags.Add("kFilename", resxMgr.GetString("StrMsgTagFilename"));
                messageTags.Add("kGPOName", resxMgr.GetString("StrMsgTagGPOName"));
                messageTags.Add("kHandleId", resxMgr.GetString("StrMsgTagHandleId"));
                messageTags.Add("kHomeDirectory", resxMgr.GetString("StrMsgTagHomeDirectory"));
                messageTags.Add("kHomeDrive", resxMgr.GetString("StrMsgTagHomeDrive"));
                messageTags.Add("kImageFileName", resxMgr.GetString("StrMsgTagImageFileName"));
                messageTags.Add("kInstanceId", resxMgr.GetString("StrMsgTagInstanceId"));
                messageTags.Add("kKeyLength", resxMgr.GetString("StrMsgTagKeyLength"));
                messageTags.Add("kLogonAttemptBy", resxMgr.GetString("StrMsgTagLogonAttemptBy"));
                messageTags.Add("kLogonError", resxMgr.GetString("StrMsgTagLogonError"));
                messageTags.Add("kLogonGuid", resxMgr.GetString("StrMsgTagLogonGuid"));
                messageTags.Add("kLogonHours", resxMgr.GetString("StrMsgTagLogonHours"));
                // Added as "kLogonId". The kLogonId getter searches for "kLogonID", and the
                // ignore-case comparer makes the two spellings the same key.
                messageTags.Add("kLogonId", resxMgr.GetString("StrMsgTagLogonID"));
                messageTags.Add("kLogonLogoffAuditSuccess", resxMgr.GetString("StrMsgLogonLogoffAuditSuccess"));
                messageTags.Add("kLogonLogoffAuditFailure", resxMgr.GetString("StrMsgLogonLogoffAuditFailure"));
                messageTags.Add("kLogonName", resxMgr.GetString("StrMsgTagLogonName"));
                messageTags.Add("kLogonProcess", resxMgr.GetString("StrMsgTagLogonProcess"));
                messageTags.Add("kLogonType", resxMgr.GetString("StrMsgTagLogonType"));
                // Added as "kMailBox". The kMailBox getter searches for "kMailbox", and the two
                // match only because the comparer ignores case.
                messageTags.Add("kMailBox", resxMgr.GetString("StrMsgTagMailbox"));
                messageTags.Add("kMailboxDn", resxMgr.GetString("StrMsgTagMailboxDN"));
                messageTags.Add("kMailboxDnOriginal", resxMgr.GetString("StrMsgTagOriginalMailboxDn"));
                messageTags.Add("kMailboxStore", resxMgr.GetString("StrMsgTagMailboxStore"));
                messageTags.Add("kMbxItemContentClass", resxMgr.GetString("StrMsgTagMbxItemContentClass"));
                messageTags.Add("kMbxItemCreationDate", resxMgr.GetString("StrMsgTagMbxItemCreationTime"));
                messageTags.Add("kMbxItemDisplayName", resxMgr.GetString("StrMsgTagMbxItemDisplayName"));
                messageTags.Add("kMbxItemId", resxMgr.GetString("StrMsgTagMbxItemId"));
                messageTags.Add("kMbxItemLastModified", resxMgr.GetString("StrMsgTagMbxItemLastModified"));
                messageTags.Add("kMbxItemPerpetratorMailboxGuid", resxMgr.GetString("StrMsgTagMbxItemPerpetratorMailboxGuid"));
                messageTags.Add("kMbxItemReceivedTime", resxMgr.GetString("StrMsgTagMbxITemReceivedTime"));
                messageTags.Add("kMbxItemSentTime", resxMgr.GetString("StrMsgTagMbxItemSentTime"));
                messageTags.Add("kMbxItemSubject", resxMgr.GetString("StrMsgTagMbxItemSubject"));
                messageTags.Add("kMbxItemUrl", resxMgr.GetString("StrMsgTagMbxItemUrl"));
                messageTags.Add("kMbxItemToList", resxMgr.GetString("StrMsgTagMbxItemToList"));
                messageTags.Add("kMbxItemCcList", resxMgr.GetString("StrMsgTagMbxItemCcList"));
                messageTags.Add("kMbxItemBccList", resxMgr.GetString("StrMsgTagMbxItemBccList"));
                messageTags.Add("kMbxItemFrom", resxMgr.GetString("StrMsgTagMbxItemFrom"));
                messageTags.Add("kMbxItemApptStart", resxMgr.GetString("StrMsgTagMbxItemApptStart"));
                messageTags.Add("kMbxItemApptEnd", resxMgr.GetString("StrMsgTagMbxItemApptEnd"));
                messageTags.Add("kMbxItemApptDuration", resxMgr.GetString("StrMsgTagMbxItemApptDuration"));
                messageTags.Add("kMbxItemApptLocation", resxMgr.GetString("StrMsgTagMbxItemApptLocation"));
                messageTags.Add("kMbxItemApptAllDayEvent", resxMgr.GetString("StrMsgTagMbxItemApptAllDayEvent"));
                messageTags.Add("kMbxItemAttachmentNames", resxMgr.GetString("StrMsgTagMbxItemAttachmentNames"));
                messageTags.Add("kMemberAccount", resxMgr.GetString("StrMsgTagMemberAccount"));
                messageTags.Add("kMemberId", resxMgr.GetString("StrMsgTagMemberId"));
                messageTags.Add("kMemberName", resxMgr.GetString("StrMsgTagMemberName"));
                messageTags.Add("kNetworkAddress", resxMgr.GetString("StrMsgTagNetworkAddress"));
                messageTags.Add("kNewAccountName", resxMgr.GetString("StrMsgTagNewAccountName"));
                messageTags.Add("kNewDate", resxMgr.GetString("StrMsgTagNewDate"));
                messageTags.Add("kNewDomain", resxMgr.GetString("StrMsgTagNewDomain"));
                messageTags.Add("kNewTime", resxMgr.GetString("StrMsgTagNewTime"));
                messageTags.Add("kNewUac", resxMgr.GetString("StrMsgTagNewUac"));
                messageTags.Add("kObjectAccessAuditSuccess", resxMgr.GetString("StrMsgTagObjectAccessAuditSuccess"));
                messageTags.Add("kObjectAccessAuditFailure", resxMgr.GetString("StrMsgTagObjectAccessAuditFailure"));
                messageTags.Add("kObjectName", resxMgr.GetString("StrMsgTagObjectName"));
                messageTags.Add("kObjectServer", resxMgr.GetString("StrMsgTagObjectServer"));
                messageTags.Add("kObjectType", resxMgr.GetString("StrMsgTagObjectType"));
                messageTags.Add("kOldAttributesKey", resxMgr.GetString("StrMsgTagOldAttributesKey"));
                messageTags.Add("kOldUac", resxMgr.GetString("StrMsgTagOldUac"));
                messageTags.Add("kOldUsername", resxMgr.GetString("StrMsgTagOldUsername"));
                messageTags.Add("kOperation", resxMgr.GetString("StrMsgTagOperation"));
                // Added as "KOperationId". The kOperationId getter searches for "kOperationId" and
                // finds this entry by ignoring case. The entries ending in 1 and 2 are distinct
                // keys because of the trailing digit.
                messageTags.Add("KOperationId", resxMgr.GetString("StrMsgTagOperationId"));
                messageTags.Add("kOperationId1", resxMgr.GetString("StrMsgTagOperationId1"));
                messageTags.Add("kOperationId2", resxMgr.GetString("StrMsgTagOperationId2"));
                messageTags.Add("kOperations", resxMgr.GetString("StrMsgTagOperations"));
                messageTags.Add("kOperationType", resxMgr.GetString("StrMsgTagOperationType"));
                messageTags.Add("kOwner", resxMgr.GetString("StrMsgTagOwner"));
                messageTags.Add("kPasswordLastSet", resxMgr.GetString("StrMsgTagPasswordLastSet"));
                messageTags.Add("kPerpetratorAccount", resxMgr.GetString("StrMsgTagPerpetratorAccount"));
                messageTags.Add("kPerpetratorDn", resxMgr.GetString("StrMsgTagPerpetratorDn"));
                messageTags.Add("kPerpetratorDomain", resxMgr.GetString("StrMsgTagPerpetratorDomain"));
                messageTags.Add("kPerpetratorUsername", resxMgr.GetString("StrMsgTagPerpetratorUsername"));
                messageTags.Add("kPolicyChangeAuditSuccess", resxMgr.GetString("StrMsgTagPolicyChangeAuditSuccess"));
                messageTags.Add("kPolicyChangeAuditFailure", resxMgr.GetString("StrMsgTagPolicyChangeAuditFailure"));
                messageTags.Add("kPort", resxMgr.GetString("StrMsgTagPort"));
                messageTags.Add("kPreAuthenticationType", resxMgr.GetString("StrMsgTagPreAuthenticationType"));
                messageTags.Add("kPreviousDate", resxMgr.GetString("StrMsgTagPreviousDate"));
                messageTags.Add("kPreviousTime", resxMgr.GetString("StrMsgTagPreviousTime"));
                messageTags.Add("kPrimaryDomain", resxMgr.GetString("StrMsgTagPrimaryDomain"));
                messageTags.Add("kPrimaryGroup", resxMgr.GetString("StrMsgTagPrimaryGroup"));
                messageTags.Add("kPrimaryGroupId", resxMgr.GetString("StrMsgTagPrimaryGroupID"));
                messageTags.Add("kPrimaryLogonId", resxMgr.GetString("StrMsgTagPrimaryLogonId"));
                messageTags.Add("kPrimaryUserName", resxMgr.GetString("StrMsgTagPrimaryUserName"));
                messageTags.Add("kPrivileges", resxMgr.GetString("StrMsgTagPrivileges"));
                messageTags.Add("kPrivilegeUseAuditSuccess", resxMgr.GetString("StrMsgTagPrivilegeUseAuditSuccess"));
                messageTags.Add("kPrivilegeUseAuditFailure", resxMgr.GetString("StrMsgTagPrivilegeUseAuditFailure"));
                messageTags.Add("kProcessId", resxMgr.GetString("StrMsgTagProcessId"));
                messageTags.Add("kProcessName", resxMgr.GetString("StrMsgTagProcessName"));
                messageTags.Add("kProfilePath", resxMgr.GetString("StrMsgTagProfilePath"));
                messageTags.Add("kProperties", resxMgr.GetString("StrMsgTagProperties"));
                messageTags.Add("kRawEventText", resxMgr.GetString("StrMsgTagRawEventText"));
                messageTags.Add("kRealmName", resxMgr.GetString("StrMsgTagRealmName"));
                messageTags.Add("kReason", resxMgr.GetString("StrMsgTagReason"));
                messageTags.Add("kRequestType", resxMgr.GetString("StrMsgTagRequestType"));
                messageTags.Add("kRequiredPrivileges", resxMgr.GetString("StrMsgTagRequiredPrivileges"));
                messageTags.Add("kRestrictedSidCount", resxMgr.GetString("StrMsgTagRestrictedSidCount"));
                messageTags.Add("kResultCode", resxMgr.GetString("StrMsgTagResultCode"));
                messageTags.Add("kSamAccountName", resxMgr.GetString("StrMsgTagSamAccountName"));
                messageTags.Add("kScriptPath", resxMgr.GetString("StrMsgTagScriptPath"));
                messageTags.Add("kServiceId", resxMgr.GetString("StrMsgTagServiceID"));
                messageTags.Add("kServiceName", resxMgr.GetString("StrMsgTagServiceName"));
                messageTags.Add("kServicePrincipalNames", resxMgr.GetString("StrMsgTagServicePrincipalNames"));
                messageTags.Add("kSidHistory", resxMgr.GetString("StrMsgTagSidHistory"));
                messageTags.Add("kSourceNetworkAddress", resxMgr.GetString("StrMsgTagSourceNetworkAddress"));
                messageTags.Add("kSourcePort", resxMgr.GetString("StrMsgTagSourcePort"));
                messageTags.Add("kSourceWorkstation", resxMgr.GetString("StrMsgTagSourceWorkstation"));
                messageTags.Add("kStatusCode", resxMgr.GetString("StrMsgTagStatusCode"));
                messageTags.Add("kSubId", resxMgr.GetString("StrMsgTagSubId"));
                messageTags.Add("kSubjectSecurityId", resxMgr.GetString("StrMsgTagSubjectSecurityID"));
                messageTags.Add("kSubjectAccountName", resxMgr.GetString("StrMsgTagSubjectAccountName"));
                messageTags.Add("kSubjectAccountDomain", resxMgr.GetString("StrMsgTagSubjectAccountDomain"));
                messageTags.Add("kSubjectLogonId", resxMgr.GetString("StrMsgTagSubjectLoginId"));
                messageTags.Add("kSubOperationCodes", resxMgr.GetString("StrMsgTagSubOperationCodes"));
                messageTags.Add("kSubstatusCode", resxMgr.GetString("StrMsgTagSubstatusCode"));
                messageTags.Add("kSystemAuditSuccess", resxMgr.GetString("StrMsgTagSystemAuditSuccess"));
                messageTags.Add("kSystemAuditFailure", resxMgr.GetString("StrMsgTagSystemAuditFailure"));
                messageTags.Add("kTargetAccountId", resxMgr.GetString("StrMsgTagTargetAccountId"));
                messageTags.Add("kTargetAccountName", resxMgr.GetString("StrMsgTagTargetAccountName"));
                messageTags.Add("kTargetDomain", resxMgr.GetString("StrMsgTagTargetDomain"));
                messageTags.Add("kTargetDomainUser", resxMgr.GetString("StrMsgTagTargetDomainUser"));
                messageTags.Add("kTargetExchangeFolder", resxMgr.GetString("StrMsgTagTargetExchangeFolder"));
                messageTags.Add("kTargetLogonGuid", resxMgr.GetString("StrMsgTagTargetLogonGuid"));
                messageTags.Add("kTargetServerInfo", resxMgr.GetString("StrMsgTagTargetServerInfo"));
                messageTags.Add("kTargetServerName", resxMgr.GetString("StrMsgTagTargetServerName"));
                messageTags.Add("kTargetUsername", resxMgr.GetString("StrMsgTagTargetUsername"));
                messageTags.Add("kTestAttribute", resxMgr.GetString("StrMsgTagTestAttribute"));
                messageTags.Add("kTicketEncryptionType", resxMgr.GetString("StrMsgTagEncryptionType"));
                messageTags.Add("kTicketOptions", resxMgr.GetString("StrMsgTagTicketOptions"));
                messageTags.Add("kTransactionId", resxMgr.GetString("StrMsgTagTransactionID"));
                messageTags.Add("kTransitedServices", resxMgr.GetString("StrMsgTagTransitedServices"));
                messageTags.Add("kUnknown", resxMgr.GetString("StrMsgUnknown"));
                messageTags.Add("kUserAccount", resxMgr.GetString("StrMsgTagUserAccount"));
                messageTags.Add("kUserAccountControl", resxMgr.GetString("StrMsgTagUserAccountControl"));
                messageTags.Add("kUserDn", resxMgr.GetString("StrMsgTagUserDn"));
                messageTags.Add("kUserId", resxMgr.GetString("StrMsgTagUserId"));
                messageTags.Add("kUsername", resxMgr.GetString("StrMsgTagUsername"));
                messageTags.Add("kUserParameters", resxMgr.GetString("StrMsgTagUserParameters"));
                messageTags.Add("kUserPrincipalName", resxMgr.GetString("StrMsgTagUserPrincipalName"));
                messageTags.Add("kUserSid", resxMgr.GetString("StrMsgTagUserSid"));
                messageTags.Add("kUserWorkstations", resxMgr.GetString("StrMsgTagUserWorkstations"));
                messageTags.Add("kWorkstationName", resxMgr.GetString("StrMsgTagWorkstationName"));
                messageTags.Add("kWorkstationIpAddress", resxMgr.GetString("StrMsgTagWorkstationIp"));
                messageTags.Add("kWorkstationMacAddress", resxMgr.GetString("StrMsgTagWorkstationMac"));
                // Last entry of the table. Its getter, like the IP and MAC address getters, falls
                // back to a readable phrase rather than the key name.
                messageTags.Add("kWorkstationEvent", resxMgr.GetString("StrMsgTagWorkstationEvent"));
            }
        }


        /// <summary>
        /// The common message component 'Access Control'
        /// </summary>
        public static string kAccessControl {
            // Every getter follows this pattern. ContainsKey is tested first, so the indexer below
            // is reached only when the key exists and cannot throw KeyNotFoundException. When the
            // key is absent, as with an empty table, this getter returns the literal
            // "kAccessControl". That makes an unloaded label visible in the output instead of
            // failing.
            get
            {
                if (!messageTags.ContainsKey("kAccessControl"))
                {
                    return "kAccessControl";
                }

                return messageTags["kAccessControl"];
            }
        }

        /// <summary>
        /// The common message component 'Accesses'
        /// </summary>
        public static string kAccesses {
            // Returns the value loaded from resource StrMsgTagAccesses. Without that entry it
            // returns the key text "kAccesses".
            get
            {
                if (!messageTags.ContainsKey("kAccesses"))
                {
                    return "kAccesses";
                }

                return messageTags["kAccesses"];
            }
        }

        public static string kAccessMask {
            // Serves the entry loaded from StrMsgTagAccessMask. With no manager, or no entry,
            // callers get the literal "kAccessMask".
            get
            {
                if (!messageTags.ContainsKey("kAccessMask"))
                {
                    return "kAccessMask";
                }

                return messageTags["kAccessMask"];
            }
        }

        /// <summary>
        /// The common message component 'Account'
        /// </summary>
        public static string kAccount {
            // Looks up "kAccount", which the constructor fills from StrMsgTagAccount. It falls
            // back to the key text so a missing label still shows a recognisable name.
            get
            {
                if (!messageTags.ContainsKey("kAccount"))
                {
                    return "kAccount";
                }

                return messageTags["kAccount"];
            }
        }

        /// <summary>
        /// The common message component 'Account Expires'
        /// </summary>
        public static string kAccountExpires {
            // Returns the StrMsgTagAccountExpires value stored under "kAccountExpires", or that
            // key text when the table lacks it.
            get
            {
                if (!messageTags.ContainsKey("kAccountExpires"))
                {
                    return "kAccountExpires";
                }

                return messageTags["kAccountExpires"];
            }
        }

        /// <summary>
        /// The common message component 'Account Logon Audit Success'
        /// </summary>
        public static string kAccountLogonAuditSuccess {
            get
            {
                // The search key here has a lower-case k, but the entry was added with a capital
                // K. The case-insensitive comparer makes this test succeed whenever the
                // constructor ran its Add calls.
                if (!messageTags.ContainsKey("kAccountLogonAuditSuccess"))
                {
                    return "kAccountLogonAuditSuccess";
                }

                return messageTags["kAccountLogonAuditSuccess"];
            }
        }

        /// <summary>
        /// The common message component 'Account Logon Audit Failure'
        /// </summary>
        public static string kAccountLogonAuditFailure {
            get
            {
                // Same case difference as the success variant: "kAccountLogonAuditFailure" here
                // matches the "KAccountLogonAuditFailure" entry.
                if (!messageTags.ContainsKey("kAccountLogonAuditFailure"))
                {
                    return "kAccountLogonAuditFailure";
                }

                return messageTags["kAccountLogonAuditFailure"];
            }
        }

        /// <summary>
        /// The common message component 'Account Management Audit Success'
        /// </summary>
        public static string kAccountManagementAuditSuccess {
            // Reads the entry built from StrMsgTagAccountManagementAuditSuccess. When it is
            // missing, the key name itself is returned.
            get
            {
                if (!messageTags.ContainsKey("kAccountManagementAuditSuccess"))
                {
                    return "kAccountManagementAuditSuccess";
                }

                return messageTags["kAccountManagementAuditSuccess"];
            }
        }

        /// <summary>
        /// The common message component 'Account Management Audit Failure'
        /// </summary>
        public static string kAccountManagementAuditFailure {
            // Counterpart of the success getter above. It reads the
            // StrMsgTagAccountManagementAuditFailure entry or returns
            // "kAccountManagementAuditFailure".
            get
            {
                if (!messageTags.ContainsKey("kAccountManagementAuditFailure"))
                {
                    return "kAccountManagementAuditFailure";
                }

                return messageTags["kAccountManagementAuditFailure"];
            }
        }

        /// <summary>
        /// The common message component 'AD Distinguished Name'
        /// </summary>
        public static string kAdDistinguishedName {
            // Yields the StrMsgTagAdDistinguishedName value. This key is separate from
            // "kDistinguishedName", which has its own getter further down.
            get
            {
                if (!messageTags.ContainsKey("kAdDistinguishedName"))
                {
                    return "kAdDistinguishedName";
                }

                return messageTags["kAdDistinguishedName"];
            }
        }

        /// <summary>
        /// The common message component 'Additional Info'
        /// </summary>
        public static string kAdditionalInfo {
            // Reads "kAdditionalInfo" only. The "kAdditionalInfo2" entry is never consulted here,
            // even though it shares this prefix.
            get
            {
                if (!messageTags.ContainsKey("kAdditionalInfo"))
                {
                    return "kAdditionalInfo";
                }

                return messageTags["kAdditionalInfo"];
            }
        }

        /// <summary>
        /// The common message component 'Additional Info 2'
        /// </summary>
        public static string kAdditionalInfo2 {
            // Returns the StrMsgTagAdditionalInfo2 value, or "kAdditionalInfo2" when the table is
            // empty.
            get
            {
                if (!messageTags.ContainsKey("kAdditionalInfo2"))
                {
                    return "kAdditionalInfo2";
                }

                return messageTags["kAdditionalInfo2"];
            }
        }

        /// <summary>
        /// The common message component 'Allowed To Delegate To'
        /// </summary>
        public static string kAllowedToDelegateTo {
            // Serves the value loaded from StrMsgTagAllowedToDelegateTo, falling back to the key
            // text.
            get
            {
                if (!messageTags.ContainsKey("kAllowedToDelegateTo"))
                {
                    return "kAllowedToDelegateTo";
                }

                return messageTags["kAllowedToDelegateTo"];
            }
        }

        /// <summary>
        /// The common message component 'Attributes'
        /// </summary>
        public static string kAttributesKey {
            // Returns the entry filled from StrMsgTagAttributesKey. The fallback is the key text
            // "kAttributesKey", including the Key suffix.
            get
            {
                if (!messageTags.ContainsKey("kAttributesKey"))
                {
                    return "kAttributesKey";
                }

                return messageTags["kAttributesKey"];
            }
        }

        /// <summary>
        /// The common message component 'Audit'
        /// </summary>
        public static string kAudit {
            // Looks up "kAudit", loaded from StrMsgTagAudit. The audit success and failure keys
            // are separate entries and are never matched by this short key.
            get
            {
                if (!messageTags.ContainsKey("kAudit"))
                {
                    return "kAudit";
                }

                return messageTags["kAudit"];
            }
        }

        /// <summary>
        /// The common message component 'Authentication Package'
        /// </summary>
        public static string kAuthenticationPackage {
            // Returns the StrMsgTagAuthenticationPackage value, or "kAuthenticationPackage" if
            // absent.
            get
            {
                if (!messageTags.ContainsKey("kAuthenticationPackage"))
                {
                    return "kAuthenticationPackage";
                }

                return messageTags["kAuthenticationPackage"];
            }
        }

        /// <summary>
        /// The common message component 'Caller DN'
        /// </summary>
        public static string kCallerDN {
            // The entry was filled from resource StrMsgTagCallerDn. The getter and the Add call
            // both spell the key "kCallerDN", so no case folding is needed here.
            get
            {
                if (!messageTags.ContainsKey("kCallerDN"))
                {
                    return "kCallerDN";
                }

                return messageTags["kCallerDN"];
            }
        }

        /// <summary>
        /// The common message component 'Caller Domain'
        /// </summary>
        public static string kCallerDomain {
            // Serves the StrMsgTagCallerDomain value. This key is distinct from
            // "kCallerDomainUser" below.
            get
            {
                if (!messageTags.ContainsKey("kCallerDomain"))
                {
                    return "kCallerDomain";
                }

                return messageTags["kCallerDomain"];
            }
        }

        /// <summary>
        /// The common message component 'Caller Domian\User'
        /// </summary>
        public static string kCallerDomainUser {
            // Returns the StrMsgTagCallerDomainUser entry, or its key name when missing.
            get
            {
                if (!messageTags.ContainsKey("kCallerDomainUser"))
                {
                    return "kCallerDomainUser";
                }

                return messageTags["kCallerDomainUser"];
            }
        }

        /// <summary>
        /// The common message component 'Caller Logon ID'
        /// </summary>
        public static string kCallerLogonId {
            get
            {
                // The entry is stored as "kCallerLogonId". This upper-case "ID" spelling still
                // matches through the ignore-case comparer, and the fallback text keeps the
                // upper-case form.
                if (!messageTags.ContainsKey("kCallerLogonID"))
                {
                    return "kCallerLogonID";
                }

                return messageTags["kCallerLogonID"];
            }
        }

        /// <summary>
        /// The common message component 'Caller Machine Name'
        /// </summary>
        public static string kCallerMachineName {
            // Returns the StrMsgTagCallerMachineName value, or "kCallerMachineName".
            get
            {
                if (!messageTags.ContainsKey("kCallerMachineName"))
                {
                    return "kCallerMachineName";
                }

                return messageTags["kCallerMachineName"];
            }
        }

        /// <summary>
        /// The common message component 'Caller Process ID'
        /// </summary>
        public static string kCallerProcessId {
            get
            {
                // Matches the "kCallerProcessId" entry despite the "ID" casing. When nothing is
                // loaded, the caller sees "kCallerProcessID".
                if (!messageTags.ContainsKey("kCallerProcessID"))
                {
                    return "kCallerProcessID";
                }

                return messageTags["kCallerProcessID"];
            }
        }

        /// <summary>
        /// The common message component 'Caller Process Name'
        /// </summary>
        public static string kCallerProcessName {
            // Reads the StrMsgTagCallerProcessName entry, with the key text as fallback.
            get
            {
                if (!messageTags.ContainsKey("kCallerProcessName"))
                {
                    return "kCallerProcessName";
                }

                return messageTags["kCallerProcessName"];
            }
        }

        /// <summary>
        /// The common message component 'Caller Username'
        /// </summary>
        public static string kCallerUsername {
            // Returns the StrMsgTagCallerUsername value. Without it, the literal "kCallerUsername"
            // is returned.
            get
            {
                if (!messageTags.ContainsKey("kCallerUsername"))
                {
                    return "kCallerUsername";
                }

                return messageTags["kCallerUsername"];
            }
        }

        /// <summary>
        /// The common message component 'Certificate Issuer Name'
        /// </summary>
        public static string kCertificateIssuerName {
            // Serves the value loaded from StrMsgTagCertificateIssuerName, or the key name.
            get
            {
                if (!messageTags.ContainsKey("kCertificateIssuerName"))
                {
                    return "kCertificateIssuerName";
                }

                return messageTags["kCertificateIssuerName"];
            }
        }

        /// <summary>
        /// The common message component 'Certificate Serial Number'
        /// </summary>
        public static string kCertificateSerialNumber {
            // Returns the StrMsgTagCertificateSerialNumber entry. If the constructor skipped
            // loading, it returns "kCertificateSerialNumber".
            get
            {
                if (!messageTags.ContainsKey("kCertificateSerialNumber"))
                {
                    return "kCertificateSerialNumber";
                }

                return messageTags["kCertificateSerialNumber"];
            }
        }

        /// <summary>
        /// The common message component 'Certificate Thumbprint'
        /// </summary>
        public static string kCertificateThumbprint {
            // Reads the StrMsgTagCertificateThumbprint value, falling back to its key text.
            get
            {
                if (!messageTags.ContainsKey("kCertificateThumbprint"))
                {
                    return "kCertificateThumbprint";
                }

                return messageTags["kCertificateThumbprint"];
            }
        }

        /// <summary>
        /// The common message component 'Client Address'
        /// </summary>
        public static string kClientAddress {
            // Returns the StrMsgTagClientAddress entry, or "kClientAddress".
            get
            {
                if (!messageTags.ContainsKey("kClientAddress"))
                {
                    return "kClientAddress";
                }

                return messageTags["kClientAddress"];
            }
        }

        /// <summary>
        /// The common message component 'Client Domain'
        /// </summary>
        public static string kClientDomain {
            // Reads the entry stored under "kClientDomain". When the key is absent, the key text
            // itself comes back.
            get
            {
                if (!messageTags.ContainsKey("kClientDomain"))
                {
                    return "kClientDomain";
                }

                return messageTags["kClientDomain"];
            }
        }

        /// <summary>
        /// The common message component 'Client Domain\User'
        /// </summary>
        public static string kClientDomainUser {
            // Serves the StrMsgTagClientDomainUser value, falling back to "kClientDomainUser".
            get
            {
                if (!messageTags.ContainsKey("kClientDomainUser"))
                {
                    return "kClientDomainUser";
                }

                return messageTags["kClientDomainUser"];
            }
        }

        /// <summary>
        /// The common message component 'Client Logon ID'
        /// </summary>
        public static string kClientLogonId {
            get
            {
                // The upper-case "ID" form matches the "kClientLogonId" entry because of the
                // comparer. The fallback returns this upper-case spelling.
                if (!messageTags.ContainsKey("kClientLogonID"))
                {
                    return "kClientLogonID";
                }

                return messageTags["kClientLogonID"];
            }
        }

        /// <summary>
        /// The common message component 'Client Port'
        /// </summary>
        public static string kClientPort {
            // Returns the StrMsgTagClientPort value. It is a separate key from "kPort" and
            // "kSourcePort".
            get
            {
                if (!messageTags.ContainsKey("kClientPort"))
                {
                    return "kClientPort";
                }

                return messageTags["kClientPort"];
            }
        }

        /// <summary>
        /// The common message component 'Client Username'
        /// </summary>
        public static string kClientUsername {
            // Reads the StrMsgTagClientUsername entry, or returns "kClientUsername".
            get
            {
                if (!messageTags.ContainsKey("kClientUsername"))
                {
                    return "kClientUsername";
                }

                return messageTags["kClientUsername"];
            }
        }

        /// <summary>
        /// The common message component 'Description'
        /// </summary>
        public static string kDescription {
            // Returns the StrMsgTagDescription value, or the key name when the table is empty.
            get
            {
                if (!messageTags.ContainsKey("kDescription"))
                {
                    return "kDescription";
                }

                return messageTags["kDescription"];
            }
        }

        /// <summary>
        /// The common message component 'Detailed Tracking Audit Success'
        /// </summary>
        public static string kDetailedTrackingAuditSuccess {
            // Serves the entry loaded from StrMsgTagDetailedTrackingAuditSuccess, falling back to
            // its key.
            get
            {
                if (!messageTags.ContainsKey("kDetailedTrackingAuditSuccess"))
                {
                    return "kDetailedTrackingAuditSuccess";
                }

                return messageTags["kDetailedTrackingAuditSuccess"];
            }
        }

        /// <summary>
        /// The common message component 'Detailed Tracking Audit Failure'
        /// </summary>
        public static string kDetailedTrackingAuditFailure {
            // Returns the StrMsgTagDetailedTrackingAuditFailure value, or
            // "kDetailedTrackingAuditFailure".
            get
            {
                if (!messageTags.ContainsKey("kDetailedTrackingAuditFailure"))
                {
                    return "kDetailedTrackingAuditFailure";
                }

                return messageTags["kDetailedTrackingAuditFailure"];
            }
        }

        /// <summary>
        /// The common message component 'Directory Service Access Audit Success'
        /// </summary>
        public static string kDirectoryServiceAccessAuditSuccess {
            // Reads the StrMsgTagDirectoryServiceAccessAuditSuccess entry, with the key name as
            // fallback.
            get
            {
                if (!messageTags.ContainsKey("kDirectoryServiceAccessAuditSuccess"))
                {
                    return "kDirectoryServiceAccessAuditSuccess";
                }

                return messageTags["kDirectoryServiceAccessAuditSuccess"];
            }
        }

        /// <summary>
        /// The common message component 'Directory Service Acess Audit Failure'
        /// </summary>
        public static string kDirectoryServiceAccessAuditFailure {
            // Returns the StrMsgTagDirectoryServiceAccessAuditFailure value when present.
            // Otherwise it returns the literal key text.
            get
            {
                if (!messageTags.ContainsKey("kDirectoryServiceAccessAuditFailure"))
                {
                    return "kDirectoryServiceAccessAuditFailure";
                }

                return messageTags["kDirectoryServiceAccessAuditFailure"];
            }
        }

        /// <summary>
        /// The common message component 'Display Name'
        /// </summary>
        public static string kDisplayName {
            // Serves the StrMsgTagDisplayName value. The mailbox display name has its own key,
            // "kMbxItemDisplayName".
            get
            {
                if (!messageTags.ContainsKey("kDisplayName"))
                {
                    return "kDisplayName";
                }

                return messageTags["kDisplayName"];
            }
        }

        /// <summary>
        /// The common message component 'Distinguished Name'
        /// </summary>
        public static string kDistinguishedName {
            // Returns the StrMsgTagDistinguishedName entry. This key is distinct from
            // "kAdDistinguishedName" and the other DN keys.
            get
            {
                if (!messageTags.ContainsKey("kDistinguishedName"))
                {
                    return "kDistinguishedName";
                }

                return messageTags["kDistinguishedName"];
            }
        }

        /// <summary>
        /// The common message component 'DNS Host Name'
        /// </summary>
        public static string kDnsHostName {
            get
            {
                // The entry was added as "kDnsHostName". This "kDNSHostName" test matches it only
                // because case is ignored, and the fallback keeps the upper-case "DNS".
                if (!messageTags.ContainsKey("kDNSHostName"))
                {
                    return "kDNSHostName";
                }

                return messageTags["kDNSHostName"];
            }
        }

        /// <summary>
        /// The common message component 'Domain'
        /// </summary>
        public static string kDomain {
            // Returns the StrMsgTagDomain value stored under the short key "kDomain". The longer
            // domain keys are separate entries.
            get
            {
                if (!messageTags.ContainsKey("kDomain"))
                {
                    return "kDomain";
                }

                return messageTags["kDomain"];
            }
        }

        /// <summary>
        /// The common message component 'Error Code'
        /// </summary>
        public static string kErrorCode {
            // Reads the StrMsgTagErrorCode entry, or returns "kErrorCode".
            get
            {
                if (!messageTags.ContainsKey("kErrorCode"))
                {
                    return "kErrorCode";
                }

                return messageTags["kErrorCode"];
            }
        }

        /// <summary>
        /// The common message component 'Event Category'
        /// </summary>
        public static string kEventCategory {
            // Serves the StrMsgTagEventCategory value, falling back to its key name.
            get
            {
                if (!messageTags.ContainsKey("kEventCategory"))
                {
                    return "kEventCategory";
                }

                return messageTags["kEventCategory"];
            }
        }

        /// <summary>
        /// The common message component 'Event Details'
        /// </summary>
        public static string kEventDetails {
            // Returns the StrMsgTagEventDetails entry, or "kEventDetails" when absent.
            get
            {
                if (!messageTags.ContainsKey("kEventDetails"))
                {
                    return "kEventDetails";
                }

                return messageTags["kEventDetails"];
            }
        }

        /// <summary>
        /// The common message component 'Event Source'
        /// </summary>
        public static string kEventSource {
            // Reads the value loaded from StrMsgTagEventSource, with the key text as fallback.
            get
            {
                if (!messageTags.ContainsKey("kEventSource"))
                {
                    return "kEventSource";
                }

                return messageTags["kEventSource"];
            }
        }

        /// <summary>
        /// The common message component 'Failure Code'
        /// </summary>
        public static string kFailureCode {
            // Returns the StrMsgTagFailureCode value. It is separate from the error, result,
            // status and substatus code keys.
            get
            {
                if (!messageTags.ContainsKey("kFailureCode"))
                {
                    return "kFailureCode";
                }

                return messageTags["kFailureCode"];
            }
        }

        /// <summary>
        /// The common message component 'File Attributes'
        /// </summary>
        public static string kFileAttributes {
            // Serves the StrMsgTagFileAttributes entry, or "kFileAttributes".
            get
            {
                if (!messageTags.ContainsKey("kFileAttributes"))
                {
                    return "kFileAttributes";
                }

                return messageTags["kFileAttributes"];
            }
        }

        /// <summary>
        /// The common message component 'Filename'
        /// </summary>
        public static string kFilename {
            // Returns the StrMsgTagFilename value. It is distinct from "kImageFileName".
            get
            {
                if (!messageTags.ContainsKey("kFilename"))
                {
                    return "kFilename";
                }

                return messageTags["kFilename"];
            }
        }

        /// <summary>
        /// The common message component 'Group Policy Name'
        /// </summary>
        public static string kGPOName {
            // Reads the entry filled from StrMsgTagGPOName, falling back to "kGPOName".
            get
            {
                if (!messageTags.ContainsKey("kGPOName"))
                {
                    return "kGPOName";
                }

                return messageTags["kGPOName"];
            }
        }

        /// <summary>
        /// The common message component 'Handle ID'
        /// </summary>
        public static string kHandleId {
            get
            {
                // Finds the "kHandleId" entry through the case-insensitive comparer. The fallback
                // text uses the upper-case "ID" spelling written here.
                if (!messageTags.ContainsKey("kHandleID"))
                {
                    return "kHandleID";
                }

                return messageTags["kHandleID"];
            }
        }

        /// <summary>
        /// The common message component 'Home Directory'
        /// </summary>
        public static string kHomeDirectory {
            // Returns the StrMsgTagHomeDirectory value, or the key name.
            get
            {
                if (!messageTags.ContainsKey("kHomeDirectory"))
                {
                    return "kHomeDirectory";
                }

                return messageTags["kHomeDirectory"];
            }
        }

        /// <summary>
        /// The common message component 'Home Drive'
        /// </summary>
        public static string kHomeDrive {
            // Serves the StrMsgTagHomeDrive entry, falling back to "kHomeDrive".
            get
            {
                if (!messageTags.ContainsKey("kHomeDrive"))
                {
                    return "kHomeDrive";
                }

                return messageTags["kHomeDrive"];
            }
        }

        /// <summary>
        /// The common message component 'Image File Name'
        /// </summary>
        public static string kImageFileName {
            // Returns the StrMsgTagImageFileName value, or "kImageFileName" when nothing was
            // loaded.
            get
            {
                if (!messageTags.ContainsKey("kImageFileName"))
                {
                    return "kImageFileName";
                }

                return messageTags["kImageFileName"];
            }
        }

        /// <summary>
        /// The common message component 'Instance ID'
        /// </summary>
        public static string kInstanceId {
            get
            {
                // Matches the entry added as "kInstanceId" by ignoring case. When the key is
                // absent, "kInstanceID" is returned.
                if (!messageTags.ContainsKey("kInstanceID"))
                {
                    return "kInstanceID";
                }

                return messageTags["kInstanceID"];
            }
        }

        /// <summary>
        /// The common message component 'Key Length'
        /// </summary>
        public static string kKeyLength {
            // Reads the StrMsgTagKeyLength value, with the key text as fallback.
            get
            {
                if (!messageTags.ContainsKey("kKeyLength"))
                {
                    return "kKeyLength";
                }

                return messageTags["kKeyLength"];
            }
        }

        /// <summary>
        /// The common message component 'Logon Attempt By'
        /// </summary>
        public static string kLogonAttemptBy {
            // Returns the StrMsgTagLogonAttemptBy entry, or "kLogonAttemptBy".
            get
            {
                if (!messageTags.ContainsKey("kLogonAttemptBy"))
                {
                    return "kLogonAttemptBy";
                }

                return messageTags["kLogonAttemptBy"];
            }
        }

        /// <summary>
        /// The common message component 'Logon Error'
        /// </summary>
        public static string kLogonError {
            // Serves the StrMsgTagLogonError value, falling back to its key.
            get
            {
                if (!messageTags.ContainsKey("kLogonError"))
                {
                    return "kLogonError";
                }

                return messageTags["kLogonError"];
            }
        }

        /// <summary>
        /// The common message component 'Logon GUID'
        /// </summary>
        public static string kLogonGuid {
            // Returns the StrMsgTagLogonGuid entry. This key is separate from "kTargetLogonGuid".
            get
            {
                if (!messageTags.ContainsKey("kLogonGuid"))
                {
                    return "kLogonGuid";
                }

                return messageTags["kLogonGuid"];
            }
        }

        /// <summary>
        /// The common message component 'Logon Hours'
        /// </summary>
        public static string kLogonHours {
            // Reads the StrMsgTagLogonHours value, or "kLogonHours" if missing.
            get
            {
                if (!messageTags.ContainsKey("kLogonHours"))
                {
                    return "kLogonHours";
                }

                return messageTags["kLogonHours"];
            }
        }

        /// <summary>
        /// The common message component 'Logon ID'
        /// </summary>
        public static string kLogonId {
            get
            {
                // "kLogonID" here and "kLogonId" in the table are one key under OrdinalIgnoreCase.
                // The entry holds the StrMsgTagLogonID resource value.
                if (!messageTags.ContainsKey("kLogonID"))
                {
                    return "kLogonID";
                }

                return messageTags["kLogonID"];
            }
        }

        /// <summary>
        /// The common message component 'Logon Logoff Audit Success'
        /// </summary>
        public static string kLogonLogoffAuditSuccess {
            get
            {
                // Reads the entry stored under "kLogonLogoffAuditSuccess", or returns that key
                // text.
                if (!messageTags.ContainsKey("kLogonLogoffAuditSuccess"))
                {
                    return "kLogonLogoffAuditSuccess";
                }

                return messageTags["kLogonLogoffAuditSuccess"];
            }
        }

        /// <summary>
        /// The common message component 'Logon Logoff Audit Failure'
        /// </summary>
        public static string kLogonLogoffAuditFailure {
            get
            {
                // Reads the entry stored under "kLogonLogoffAuditFailure", with the same key-text
                // fallback.
                if (!messageTags.ContainsKey("kLogonLogoffAuditFailure"))
                {
                    return "kLogonLogoffAuditFailure";
                }

                return messageTags["kLogonLogoffAuditFailure"];
            }
        }

        /// <summary>
        /// The common message component 'Logon Name'
        /// </summary>
        public static string kLogonName {
            // Returns the StrMsgTagLogonName value, or "kLogonName".
            get
            {
                if (!messageTags.ContainsKey("kLogonName"))
                {
                    return "kLogonName";
                }

                return messageTags["kLogonName"];
            }
        }

        /// <summary>
        /// The common message component 'Logon Process'
        /// </summary>
        public static string kLogonProcess {
            // Serves the StrMsgTagLogonProcess entry, falling back to the key name.
            get
            {
                if (!messageTags.ContainsKey("kLogonProcess"))
                {
                    return "kLogonProcess";
                }

                return messageTags["kLogonProcess"];
            }
        }

        /// <summary>
        /// The common message component 'Logon Type'
        /// </summary>
        public static string kLogonType {
            // Returns the StrMsgTagLogonType value, or "kLogonType" when absent.
            get
            {
                if (!messageTags.ContainsKey("kLogonType"))
                {
                    return "kLogonType";
                }

                return messageTags["kLogonType"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox'
        /// </summary>
        public static string kMailBox {
            get
            {
                // The search key "kMailbox" differs in case from the stored "kMailBox", and the
                // comparer treats them as equal. The fallback uses the lower-case b spelling.
                if (!messageTags.ContainsKey("kMailbox"))
                {
                    return "kMailbox";
                }

                return messageTags["kMailbox"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox DN'
        /// </summary>
        public static string kMailboxDn {
            // Returns the entry loaded from StrMsgTagMailboxDN under "kMailboxDn", or that key
            // text.
            get
            {
                if (!messageTags.ContainsKey("kMailboxDn"))
                {
                    return "kMailboxDn";
                }

                return messageTags["kMailboxDn"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Orig DN'
        /// </summary>
        public static string kMailboxDnOriginal {
            // Serves the value loaded from StrMsgTagOriginalMailboxDn, stored under
            // "kMailboxDnOriginal", falling back to the key.
            get
            {
                if (!messageTags.ContainsKey("kMailboxDnOriginal"))
                {
                    return "kMailboxDnOriginal";
                }

                return messageTags["kMailboxDnOriginal"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Store'
        /// </summary>
        public static string kMailboxStore {
            // Returns the StrMsgTagMailboxStore entry, or "kMailboxStore".
            get
            {
                if (!messageTags.ContainsKey("kMailboxStore"))
                {
                    return "kMailboxStore";
                }

                return messageTags["kMailboxStore"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Content Class'
        /// </summary>
        public static string kMbxItemContentClass {
            // Reads the StrMsgTagMbxItemContentClass value, with the key text as fallback.
            get
            {
                if (!messageTags.ContainsKey("kMbxItemContentClass"))
                {
                    return "kMbxItemContentClass";
                }

                return messageTags["kMbxItemContentClass"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Creation Date'
        /// </summary>
        public static string kMbxItemCreationDate {
            get
            {
                // Returns the entry stored under "kMbxItemCreationDate" when present. Otherwise it
                // returns that key text.
                if (!messageTags.ContainsKey("kMbxItemCreationDate"))
                {
                    return "kMbxItemCreationDate";
                }

                return messageTags["kMbxItemCreationDate"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Display Name'
        /// </summary>
        public static string kMbxItemDisplayName {
            // Serves the StrMsgTagMbxItemDisplayName value, or "kMbxItemDisplayName".
            get
            {
                if (!messageTags.ContainsKey("kMbxItemDisplayName"))
                {
                    return "kMbxItemDisplayName";
                }

                return messageTags["kMbxItemDisplayName"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message ID'
        /// </summary>
        public static string kMbxItemId {
            get
            {
                if (!messageTags.ContainsKey("kMbxItemLastModified"))
                {
                    return "kMbxItemId";
                }

                return messageTags["kMbxItemId"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Last Modifiec'
        /// </summary>
        public static string kMbxItemLastModified {
            // Returns the StrMsgTagMbxItemLastModified entry, or the key name when the table lacks
            // it.
            get
            {
                if (!messageTags.ContainsKey("kMbxItemLastModified"))
                {
                    return "kMbxItemLastModified";
                }

                return messageTags["kMbxItemLastModified"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Perpetrator Mailbox GUID'
        /// </summary>
        public static string kMbxItemPerpetratorMailboxGuid {
            // Reads the StrMsgTagMbxItemPerpetratorMailboxGuid value, falling back to
            // "kMbxItemPerpetratorMailboxGuid".
            get
            {
                if (!messageTags.ContainsKey("kMbxItemPerpetratorMailboxGuid"))
                {
                    return "kMbxItemPerpetratorMailboxGuid";
                }

                return messageTags["kMbxItemPerpetratorMailboxGuid"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Recieved Time'
        /// </summary>
        public static string kMbxItemReceivedTime {
            get
            {
                // Returns the entry stored under "kMbxItemReceivedTime" when present, or otherwise
                // that key text.
                if (!messageTags.ContainsKey("kMbxItemReceivedTime"))
                {
                    return "kMbxItemReceivedTime";
                }

                return messageTags["kMbxItemReceivedTime"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Sent Time'
        /// </summary>
        public static string kMbxItemSentTime {
            // Serves the StrMsgTagMbxItemSentTime value, or "kMbxItemSentTime".
            get
            {
                if (!messageTags.ContainsKey("kMbxItemSentTime"))
                {
                    return "kMbxItemSentTime";
                }

                return messageTags["kMbxItemSentTime"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Subject'
        /// </summary>
        public static string kMbxItemSubject {
            // Returns the StrMsgTagMbxItemSubject entry, falling back to its key.
            get
            {
                if (!messageTags.ContainsKey("kMbxItemSubject"))
                {
                    return "kMbxItemSubject";
                }

                return messageTags["kMbxItemSubject"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message URL'
        /// </summary>
        public static string kMbxItemUrl {
            // Reads the StrMsgTagMbxItemUrl value, or "kMbxItemUrl" when absent.
            get
            {
                if (!messageTags.ContainsKey("kMbxItemUrl"))
                {
                    return "kMbxItemUrl";
                }

                return messageTags["kMbxItemUrl"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message To'
        /// </summary>
        public static string kMbxItemToList {
            // Returns the StrMsgTagMbxItemToList entry. This is one of three separate recipient
            // keys, alongside Cc and Bcc.
            get
            {
                if (!messageTags.ContainsKey("kMbxItemToList"))
                {
                    return "kMbxItemToList";
                }

                return messageTags["kMbxItemToList"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Cc'
        /// </summary>
        public static string kMbxItemCcList {
            // Serves the StrMsgTagMbxItemCcList value, or "kMbxItemCcList".
            get
            {
                if (!messageTags.ContainsKey("kMbxItemCcList"))
                {
                    return "kMbxItemCcList";
                }

                return messageTags["kMbxItemCcList"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Bcc'
        /// </summary>
        public static string kMbxItemBccList {
            // Returns the StrMsgTagMbxItemBccList entry, falling back to the key text.
            get
            {
                if (!messageTags.ContainsKey("kMbxItemBccList"))
                {
                    return "kMbxItemBccList";
                }

                return messageTags["kMbxItemBccList"];
            }
        }


        /// <summary>
        /// The common message component 'Mailbox Message From'
        /// </summary>
        public static string kMbxItemFrom {
            // Reads the StrMsgTagMbxItemFrom value, or "kMbxItemFrom" if missing.
            get
            {
                if (!messageTags.ContainsKey("kMbxItemFrom"))
                {
                    return "kMbxItemFrom";
                }

                return messageTags["kMbxItemFrom"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Appt Start'
        /// </summary>
        public static string kMbxItemApptStart {
            // Returns the StrMsgTagMbxItemApptStart entry, or its key name.
            get
            {
                if (!messageTags.ContainsKey("kMbxItemApptStart"))
                {
                    return "kMbxItemApptStart";
                }

                return messageTags["kMbxItemApptStart"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Appt End'
        /// </summary>
        public static string kMbxItemApptEnd {
            // Serves the StrMsgTagMbxItemApptEnd value, falling back to "kMbxItemApptEnd".
            get
            {
                if (!messageTags.ContainsKey("kMbxItemApptEnd"))
                {
                    return "kMbxItemApptEnd";
                }

                return messageTags["kMbxItemApptEnd"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Appt Durafion'
        /// </summary>
        public static string kMbxItemApptDuration {
            // Returns the StrMsgTagMbxItemApptDuration entry, or the key text when nothing was
            // loaded.
            get
            {
                if (!messageTags.ContainsKey("kMbxItemApptDuration"))
                {
                    return "kMbxItemApptDuration";
                }

                return messageTags["kMbxItemApptDuration"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Appt Location'
        /// </summary>
        public static string kMbxItemApptLocation {
            // Reads the StrMsgTagMbxItemApptLocation value, or "kMbxItemApptLocation".
            get
            {
                if (!messageTags.ContainsKey("kMbxItemApptLocation"))
                {
                    return "kMbxItemApptLocation";
                }

                return messageTags["kMbxItemApptLocation"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Appt All Day Event'
        /// </summary>
        public static string kMbxItemApptAllDayEvent {
            // Returns the StrMsgTagMbxItemApptAllDayEvent entry, falling back to its key.
            get
            {
                if (!messageTags.ContainsKey("kMbxItemApptAllDayEvent"))
                {
                    return "kMbxItemApptAllDayEvent";
                }

                return messageTags["kMbxItemApptAllDayEvent"];
            }
        }

        /// <summary>
        /// The common message component 'Mailbox Message Attachment Names'
        /// </summary>
        public static string kMbxItemAttachmentNames {
            // Serves the StrMsgTagMbxItemAttachmentNames value, or "kMbxItemAttachmentNames".
            get
            {
                if (!messageTags.ContainsKey("kMbxItemAttachmentNames"))
                {
                    return "kMbxItemAttachmentNames";
                }

                return messageTags["kMbxItemAttachmentNames"];
            }
        }

        /// <summary>
        /// The common message component 'Member Account'
        /// </summary>
        public static string kMemberAccount {
            // Returns the StrMsgTagMemberAccount entry, or the key name.
            get
            {
                if (!messageTags.ContainsKey("kMemberAccount"))
                {
                    return "kMemberAccount";
                }

                return messageTags["kMemberAccount"];
            }
        }

        /// <summary>
        /// The common message component 'Member ID'
        /// </summary>
        public static string kMemberId {
            get
            {
                // The upper-case "ID" spelling finds the stored "kMemberId" entry because case is
                // ignored. The fallback returns "kMemberID".
                if (!messageTags.ContainsKey("kMemberID"))
                {
                    return "kMemberID";
                }

                return messageTags["kMemberID"];
            }
        }

        /// <summary>
        /// The common message component 'Member Name'
        /// </summary>
        public static string kMemberName {
            // Reads the StrMsgTagMemberName value, or "kMemberName" when absent.
            get
            {
                if (!messageTags.ContainsKey("kMemberName"))
                {
                    return "kMemberName";
                }

                return messageTags["kMemberName"];
            }
        }

        /// <summary>
        /// The common message component 'Network Address'
        /// </summary>
        public static string kNetworkAddress {
            // Returns the StrMsgTagNetworkAddress entry. It is separate from
            // "kSourceNetworkAddress".
            get
            {
                if (!messageTags.ContainsKey("kNetworkAddress"))
                {
                    return "kNetworkAddress";
                }

                return messageTags["kNetworkAddress"];
            }
        }

        /// <summary>
        /// The common message component 'New Account Name'
        /// </summary>
        public static string kNewAccountName {
            // Serves the StrMsgTagNewAccountName value, falling back to "kNewAccountName".
            get
            {
                if (!messageTags.ContainsKey("kNewAccountName"))
                {
                    return "kNewAccountName";
                }

                return messageTags["kNewAccountName"];
            }
        }

        /// <summary>
        /// The common message component 'New Date'
        /// </summary>
        public static string kNewDate {
            // Returns the StrMsgTagNewDate entry, or the key text.
            get
            {
                if (!messageTags.ContainsKey("kNewDate"))
                {
                    return "kNewDate";
                }

                return messageTags["kNewDate"];
            }
        }

        /// <summary>
        /// The common message component 'New Domain'
        /// </summary>
        public static string KNewDomain {
            // The property name starts with a capital K, but lookup and fallback both use the
            // lower-case key "kNewDomain". The property name therefore has no effect on which
            // entry is read.
            get
            {
                if (!messageTags.ContainsKey("kNewDomain"))
                {
                    return "kNewDomain";
                }

                return messageTags["kNewDomain"];
            }
        }

        /// <summary>
        /// The common message component 'New Time'
        /// </summary>
        public static string kNewTime {
            // Returns the StrMsgTagNewTime value, or "kNewTime".
            get
            {
                if (!messageTags.ContainsKey("kNewTime"))
                {
                    return "kNewTime";
                }

                return messageTags["kNewTime"];
            }
        }

        /// <summary>
        /// The common message component 'New UAC'
        /// </summary>
        public static string kNewUac {
            // Reads the StrMsgTagNewUac entry, with "kNewUac" as fallback.
            get
            {
                if (!messageTags.ContainsKey("kNewUac"))
                {
                    return "kNewUac";
                }

                return messageTags["kNewUac"];
            }
        }

        /// <summary>
        /// The common message component 'Object Access Audit Success'
        /// </summary>
        public static string kObjectAccessAuditSuccess {
            // Returns the StrMsgTagObjectAccessAuditSuccess value, or its key name.
            get
            {
                if (!messageTags.ContainsKey("kObjectAccessAuditSuccess"))
                {
                    return "kObjectAccessAuditSuccess";
                }

                return messageTags["kObjectAccessAuditSuccess"];
            }
        }

        /// <summary>
        /// The common message component 'Object Access Audit Failure'
        /// </summary>
        public static string kObjectAccessAuditFailure {
            // Serves the StrMsgTagObjectAccessAuditFailure entry, or "kObjectAccessAuditFailure".
            get
            {
                if (!messageTags.ContainsKey("kObjectAccessAuditFailure"))
                {
                    return "kObjectAccessAuditFailure";
                }

                return messageTags["kObjectAccessAuditFailure"];
            }
        }

        /// <summary>
        /// The common message component 'Object Name'
        /// </summary>
        public static string kObjectName {
            // Returns the StrMsgTagObjectName value, falling back to the key text.
            get
            {
                if (!messageTags.ContainsKey("kObjectName"))
                {
                    return "kObjectName";
                }

                return messageTags["kObjectName"];
            }
        }

        /// <summary>
        /// The common message component 'Object Server'
        /// </summary>
        public static string kObjectServer {
            // Reads the StrMsgTagObjectServer entry, or "kObjectServer".
            get
            {
                if (!messageTags.ContainsKey("kObjectServer"))
                {
                    return "kObjectServer";
                }

                return messageTags["kObjectServer"];
            }
        }

        /// <summary>
        /// The common message component 'Object Type'
        /// </summary>
        public static string kObjectType {
            // Returns the StrMsgTagObjectType value, or the key name when the table is empty.
            get
            {
                if (!messageTags.ContainsKey("kObjectType"))
                {
                    return "kObjectType";
                }

                return messageTags["kObjectType"];
            }
        }

        /// <summary>
        /// The common message component 'Old Attributes'
        /// </summary>
        public static string kOldAttributesKey {
            // Serves the StrMsgTagOldAttributesKey entry. It is separate from "kAttributesKey".
            get
            {
                if (!messageTags.ContainsKey("kOldAttributesKey"))
                {
                    return "kOldAttributesKey";
                }

                return messageTags["kOldAttributesKey"];
            }
        }

        /// <summary>
        /// The common message component 'Old UAC'
        /// </summary>
        public static string kOldUac {
            // Returns the StrMsgTagOldUac value, or "kOldUac". Its counterpart is "kNewUac".
            get
            {
                if (!messageTags.ContainsKey("kOldUac"))
                {
                    return "kOldUac";
                }

                return messageTags["kOldUac"];
            }
        }

        /// <summary>
        /// The common message component 'Old UserName'
        /// </summary>
        public static string kOldUsername {
            // Reads the StrMsgTagOldUsername entry, falling back to "kOldUsername".
            get
            {
                if (!messageTags.ContainsKey("kOldUsername"))
                {
                    return "kOldUsername";
                }

                return messageTags["kOldUsername"];
            }
        }

        /// <summary>
        /// The common message component 'Operation'
        /// </summary>
        public static string kOperation {
            // Returns the StrMsgTagOperation value. This key does not match "kOperations",
            // "kOperationId" or "kOperationType", because lookups compare whole keys.
            get
            {
                if (!messageTags.ContainsKey("kOperation"))
                {
                    return "kOperation";
                }

                return messageTags["kOperation"];
            }
        }

        /// <summary>
        /// The common message component 'Operation ID'
        /// </summary>
        public static string kOperationId {
            get
            {
                // Matches the entry added as "KOperationId" only because case is ignored. The
                // fallback gives the lower-case "kOperationId".
                if (!messageTags.ContainsKey("kOperationId"))
                {
                    return "kOperationId";
                }

                return messageTags["kOperationId"];
            }
        }

        /// <summary>
        /// The common message component 'Operation ID1'
        /// </summary>
        public static string kOperationId1 {
            // Returns the StrMsgTagOperationId1 value, or "kOperationId1".
            get
            {
                if (!messageTags.ContainsKey("kOperationId1"))
                {
                    return "kOperationId1";
                }

                return messageTags["kOperationId1"];
            }
        }

        /// <summary>
        /// The common message component 'Operation ID2'
        /// </summary>
        public static string kOperationId2 {
            // Serves the StrMsgTagOperationId2 entry, falling back to "kOperationId2".
            get
            {
                if (!messageTags.ContainsKey("kOperationId2"))
                {
                    return "kOperationId2";
                }

                return messageTags["kOperationId2"];
            }
        }

        /// <summary>
        /// The common message component 'Operations'
        /// </summary>
        public static string kOperations {
            // Reads the StrMsgTagOperations value, or "kOperations" when absent.
            get
            {
                if (!messageTags.ContainsKey("kOperations"))
                {
                    return "kOperations";
                }

                return messageTags["kOperations"];
            }
        }

        /// <summary>
        /// The common message component 'Operation Type'
        /// </summary>
        public static string kOperationType {
            // Returns the StrMsgTagOperationType entry, or its key text.
            get
            {
                if (!messageTags.ContainsKey("kOperationType"))
                {
                    return "kOperationType";
                }

                return messageTags["kOperationType"];
            }
        }

        /// <summary>
        /// The common message component 'Owner'
        /// </summary>
        public static string kOwner {
            // Serves the StrMsgTagOwner value, or "kOwner".
            get
            {
                if (!messageTags.ContainsKey("kOwner"))
                {
                    return "kOwner";
                }

                return messageTags["kOwner"];
            }
        }

        /// <summary>
        /// The common message component 'Password Last Set'
        /// </summary>
        public static string kPasswordLastSet {
            // Returns the StrMsgTagPasswordLastSet entry, falling back to the key name.
            get
            {
                if (!messageTags.ContainsKey("kPasswordLastSet"))
                {
                    return "kPasswordLastSet";
                }

                return messageTags["kPasswordLastSet"];
            }
        }

        /// <summary>
        /// The common message component 'Perpetrator Account'
        /// </summary>
        public static string kPerpetratorAccount {
            // Reads the StrMsgTagPerpetratorAccount value, or "kPerpetratorAccount".
            get
            {
                if (!messageTags.ContainsKey("kPerpetratorAccount"))
                {
                    return "kPerpetratorAccount";
                }

                return messageTags["kPerpetratorAccount"];
            }
        }

        /// <summary>
        /// The common message component 'Perpetrator DN'
        /// </summary>
        public static string kPerpetratorDn {
            // Returns the StrMsgTagPerpetratorDn entry, or "kPerpetratorDn".
            get
            {
                if (!messageTags.ContainsKey("kPerpetratorDn"))
                {
                    return "kPerpetratorDn";
                }

                return messageTags["kPerpetratorDn"];
            }
        }

        /// <summary>
        /// The common message component 'Perpetrator Domain'
        /// </summary>
        public static string kPerpetratorDomain {
            // Serves the StrMsgTagPerpetratorDomain value, falling back to its key.
            get
            {
                if (!messageTags.ContainsKey("kPerpetratorDomain"))
                {
                    return "kPerpetratorDomain";
                }

                return messageTags["kPerpetratorDomain"];
            }
        }

        /// <summary>
        /// The common message component 'Perpetrator Username'
        /// </summary>
        public static string kPerpetratorUsername {
            // Returns the StrMsgTagPerpetratorUsername entry, or the key text.
            get
            {
                if (!messageTags.ContainsKey("kPerpetratorUsername"))
                {
                    return "kPerpetratorUsername";
                }

                return messageTags["kPerpetratorUsername"];
            }
        }

        /// <summary>
        /// The common message component 'Policy Change Audit Success'
        /// </summary>
        public static string kPolicyChangeAuditSuccess {
            // Reads the StrMsgTagPolicyChangeAuditSuccess value, or "kPolicyChangeAuditSuccess".
            get
            {
                if (!messageTags.ContainsKey("kPolicyChangeAuditSuccess"))
                {
                    return "kPolicyChangeAuditSuccess";
                }

                return messageTags["kPolicyChangeAuditSuccess"];
            }
        }

        /// <summary>
        /// The common message component 'Policy Change Audit Failure'
        /// </summary>
        public static string kPolicyChangeAuditFailure {
            // Returns the StrMsgTagPolicyChangeAuditFailure entry, or its key name.
            get
            {
                if (!messageTags.ContainsKey("kPolicyChangeAuditFailure"))
                {
                    return "kPolicyChangeAuditFailure";
                }

                return messageTags["kPolicyChangeAuditFailure"];
            }
        }

        /// <summary>
        /// The common message component 'Port'
        /// </summary>
        public static string kPort {
            // Serves the StrMsgTagPort value under the short key "kPort". The client and source
            // port keys are separate entries.
            get
            {
                if (!messageTags.ContainsKey("kPort"))
                {
                    return "kPort";
                }

                return messageTags["kPort"];
            }
        }

        /// <summary>
        /// The common message component 'Pre-authentication Type'
        /// </summary>
        public static string kPreAuthenticationType {
            // Returns the StrMsgTagPreAuthenticationType entry, or "kPreAuthenticationType".
            get
            {
                if (!messageTags.ContainsKey("kPreAuthenticationType"))
                {
                    return "kPreAuthenticationType";
                }

                return messageTags["kPreAuthenticationType"];
            }
        }

        /// <summary>
        /// The common message component 'Previous Date'
        /// </summary>
        public static string kPreviousDate {
            // Reads the StrMsgTagPreviousDate value. It pairs with "kNewDate" and falls back to
            // its key.
            get
            {
                if (!messageTags.ContainsKey("kPreviousDate"))
                {
                    return "kPreviousDate";
                }

                return messageTags["kPreviousDate"];
            }
        }

        /// <summary>
        /// The common message component 'Previous Time'
        /// </summary>
        public static string kPreviousTime {
            // Returns the StrMsgTagPreviousTime entry, or "kPreviousTime".
            get
            {
                if (!messageTags.ContainsKey("kPreviousTime"))
                {
                    return "kPreviousTime";
                }

                return messageTags["kPreviousTime"];
            }
        }

        /// <summary>
        /// The common message component 'Primary Domain'
        /// </summary>
        public static string kPrimaryDomain {
            // Serves the StrMsgTagPrimaryDomain value, falling back to the key text.
            get
            {
                if (!messageTags.ContainsKey("kPrimaryDomain"))
                {
                    return "kPrimaryDomain";
                }

                return messageTags["kPrimaryDomain"];
            }
        }

        /// <summary>
        /// The common message component 'Primary Group'
        /// </summary>
        public static string kPrimaryGroup {
            // Returns the StrMsgTagPrimaryGroup entry, or "kPrimaryGroup".
            get
            {
                if (!messageTags.ContainsKey("kPrimaryGroup"))
                {
                    return "kPrimaryGroup";
                }

                return messageTags["kPrimaryGroup"];
            }
        }

        /// <summary>
        /// The common message component 'Primary Group ID'
        /// </summary>
        public static string kPrimaryGroupId {
            get
            {
                // Finds "kPrimaryGroupId" through case folding. The entry holds the
                // StrMsgTagPrimaryGroupID value, and the fallback is "kPrimaryGroupID".
                if (!messageTags.ContainsKey("kPrimaryGroupID"))
                {
                    return "kPrimaryGroupID";
                }

                return messageTags["kPrimaryGroupID"];
            }
        }

        /// <summary>
        /// The common message component 'Primary Logon ID'
        /// </summary>
        public static string kPrimaryLogonId {
            get
            {
                if (!messageTags.ContainsKey("kPrimaryLogonId"))
                {
                    return "PrimaryLogonId";
                }

                return messageTags["kPrimaryLogonId"];
            }
        }

        /// <summary>
        /// The common message component 'Primary User Name'
        /// </summary>
        public static string kPrimaryUserName {
            get
            {
                if (!messageTags.ContainsKey("kPrimaryUserName"))
                {
                    return "PrimaryUserName";
                }

                return messageTags["kPrimaryUserName"];
            }
        }

        /// <summary>
        /// The common messsage component 'Privileges'
        /// </summary>
        public static string kPrivileges {
            // Returns the StrMsgTagPrivileges value. It is separate from "kRequiredPrivileges".
            get
            {
                if (!messageTags.ContainsKey("kPrivileges"))
                {
                    return "kPrivileges";
                }

                return messageTags["kPrivileges"];
            }
        }

        /// <summary>
        /// The common message component 'Privilege Use Audit Success'
        /// </summary>
        public static string kPrivilegeUseAuditSuccess {
            // Reads the StrMsgTagPrivilegeUseAuditSuccess entry, or its key name.
            get
            {
                if (!messageTags.ContainsKey("kPrivilegeUseAuditSuccess"))
                {
                    return "kPrivilegeUseAuditSuccess";
                }

                return messageTags["kPrivilegeUseAuditSuccess"];
            }
        }

        /// <summary>
        /// The common message component 'Privilege Use Audit Failure'
        /// </summary>
        public static string kPrivilegeUseAuditFailure {
            // Returns the StrMsgTagPrivilegeUseAuditFailure value, or "kPrivilegeUseAuditFailure".
            get
            {
                if (!messageTags.ContainsKey("kPrivilegeUseAuditFailure"))
                {
                    return "kPrivilegeUseAuditFailure";
                }

                return messageTags["kPrivilegeUseAuditFailure"];
            }
        }

        /// <summary>
        /// The common message component 'Process ID'
        /// </summary>
        public static string kProcessId {
            get
            {
                // Matches the stored "kProcessId" by ignoring case. It returns "kProcessID" when
                // the table lacks the entry.
                if (!messageTags.ContainsKey("kProcessID"))
                {
                    return "kProcessID";
                }

                return messageTags["kProcessID"];
            }
        }

        /// <summary>
        /// The common message component 'Process Name'
        /// </summary>
        public static string kProcessName {
            // Serves the StrMsgTagProcessName value, or "kProcessName".
            get
            {
                if (!messageTags.ContainsKey("kProcessName"))
                {
                    return "kProcessName";
                }

                return messageTags["kProcessName"];
            }
        }

        /// <summary>
        /// The common message component 'Profile Path'
        /// </summary>
        public static string kProfilePath {
            // Returns the StrMsgTagProfilePath entry, falling back to the key text.
            get
            {
                if (!messageTags.ContainsKey("kProfilePath"))
                {
                    return "kProfilePath";
                }

                return messageTags["kProfilePath"];
            }
        }

        /// <summary>
        /// The common message component 'Properties'
        /// </summary>
        public static string kProperties {
            get
            {
                // Unlike most getters, this one yields an empty string when the key is missing.
                // Text built from it then has no label where others would show their key name.
                if (!messageTags.ContainsKey("kProperties"))
                {
                    return "";
                }

                return messageTags["kProperties"];
            }
        }

        /// <summary>
        /// The common message component 'Raw Event Text'
        /// </summary>
        public static string kRawEventText {
            get
            {
                if (!messageTags.ContainsKey("kRawEventText"))
                {
                    return "kRawEventTextc";
                }

                return messageTags["kRawEventText"];
            }
        }

        /// <summary>
        /// The common message component 'Realm Name'
        /// </summary>
        public static string kRealmName {
            // Returns the StrMsgTagRealmName value, or "kRealmName".
            get
            {
                if (!messageTags.ContainsKey("kRealmName"))
                {
                    return "kRealmName";
                }

                return messageTags["kRealmName"];
            }
        }

        /// <summary>
        /// The common message component 'Reason'
        /// </summary>
        public static string kReason {
            // Reads the StrMsgTagReason entry, with the key name as fallback.
            get
            {
                if (!messageTags.ContainsKey("kReason"))
                {
                    return "kReason";
                }

                return messageTags["kReason"];
            }
        }

        /// <summary>
        /// The common message component 'Request Type'
        /// </summary>
        public static string kRequestType {
            get
            {
                // Like kProperties, this getter returns an empty string rather than its key name
                // when no entry was loaded.
                if (!messageTags.ContainsKey("kRequestType"))
                {
                    return "";
                }

                return messageTags["kRequestType"];
            }
        }

        /// <summary>
        /// The common message component 'Required Privileges'
        /// </summary>
        public static string kRequiredPrivileges {
            // Returns the StrMsgTagRequiredPrivileges value, or "kRequiredPrivileges".
            get
            {
                if (!messageTags.ContainsKey("kRequiredPrivileges"))
                {
                    return "kRequiredPrivileges";
                }

                return messageTags["kRequiredPrivileges"];
            }
        }

        /// <summary>
        /// The common message component 'Restricted SID Count'
        /// </summary>
        public static string kRestrictedSidCount {
            // Serves the StrMsgTagRestrictedSidCount entry, falling back to its key.
            get
            {
                if (!messageTags.ContainsKey("kRestrictedSidCount"))
                {
                    return "kRestrictedSidCount";
                }

                return messageTags["kRestrictedSidCount"];
            }
        }

        /// <summary>
        /// The common message component 'Result Code'
        /// </summary>
        public static string kResultCode {
            // Returns the StrMsgTagResultCode value, or "kResultCode".
            get
            {
                if (!messageTags.ContainsKey("kResultCode"))
                {
                    return "kResultCode";
                }

                return messageTags["kResultCode"];
            }
        }

        /// <summary>
        /// The common message component 'SAM Account Name'
        /// </summary>
        public static string kSamAccountName {
            // Reads the StrMsgTagSamAccountName entry, or the key text.
            get
            {
                if (!messageTags.ContainsKey("kSamAccountName"))
                {
                    return "kSamAccountName";
                }

                return messageTags["kSamAccountName"];
            }
        }

        /// <summary>
        /// The common message component 'Script Path'
        /// </summary>
        public static string kScriptPath {
            // Returns the StrMsgTagScriptPath value, or "kScriptPath".
            get
            {
                if (!messageTags.ContainsKey("kScriptPath"))
                {
                    return "kScriptPath";
                }

                return messageTags["kScriptPath"];
            }
        }

        /// <summary>
        /// The common message component 'Service ID'
        /// </summary>
        public static string kServiceId {
            // Returns the entry loaded from StrMsgTagServiceID under "kServiceId"; the getter and
            // the table spell this key identically.
            get
            {
                if (!messageTags.ContainsKey("kServiceId"))
                {
                    return "kServiceId";
                }

                return messageTags["kServiceId"];
            }
        }

        /// <summary>
        /// The common message component 'Service Name'
        /// </summary>
        public static string kServiceName {
            // Serves the StrMsgTagServiceName value, falling back to "kServiceName".
            get
            {
                if (!messageTags.ContainsKey("kServiceName"))
                {
                    return "kServiceName";
                }

                return messageTags["kServiceName"];
            }
        }

        /// <summary>
        /// The common message component 'Service Principal Name'
        /// </summary>
        public static string kServicePrincipalNames {
            // Returns the StrMsgTagServicePrincipalNames entry, or its key name.
            get
            {
                if (!messageTags.ContainsKey("kServicePrincipalNames"))
                {
                    return "kServicePrincipalNames";
                }

                return messageTags["kServicePrincipalNames"];
            }
        }

        /// <summary>
        /// The common message component 'SID History'
        /// </summary>
        public static string kSidHistory {
            get
            {
                // When the key is absent this getter returns an empty string rather than
                // "kSidHistory".
                if (!messageTags.ContainsKey("kSidHistory"))
                {
                    return "";
                }

                return messageTags["kSidHistory"];
            }
        }

        /// <summary>
        /// The common message component 'Source Network Address'
        /// </summary>
        public static string kSourceNetworkAddress {
            // Returns the StrMsgTagSourceNetworkAddress value, or "kSourceNetworkAddress".
            get
            {
                if (!messageTags.ContainsKey("kSourceNetworkAddress"))
                {
                    return "kSourceNetworkAddress";
                }

                return messageTags["kSourceNetworkAddress"];
            }
        }

        /// <summary>
        /// The common message component 'Source Port'
        /// </summary>
        public static string kSourcePort {
            // Reads the StrMsgTagSourcePort entry, falling back to its key.
            get
            {
                if (!messageTags.ContainsKey("kSourcePort"))
                {
                    return "kSourcePort";
                }

                return messageTags["kSourcePort"];
            }
        }

        /// <summary>
        /// The common message component 'Source Workstation'
        /// </summary>
        public static string kSourceWorkstation {
            // Returns the StrMsgTagSourceWorkstation value, or "kSourceWorkstation".
            get
            {
                if (!messageTags.ContainsKey("kSourceWorkstation"))
                {
                    return "kSourceWorkstation";
                }

                return messageTags["kSourceWorkstation"];
            }
        }

        /// <summary>
        /// The common message component 'Status Code'
        /// </summary>
        public static string kStatusCode {
            // Serves the StrMsgTagStatusCode entry, or the key text.
            get
            {
                if (!messageTags.ContainsKey("kStatusCode"))
                {
                    return "kStatusCode";
                }

                return messageTags["kStatusCode"];
            }
        }

        /// <summary>
        /// The common message component 'Sub ID'
        /// </summary>
        public static string kSubId {
            // Returns the StrMsgTagSubId value, or "kSubId".
            get
            {
                if (!messageTags.ContainsKey("kSubId"))
                {
                    return "kSubId";
                }

                return messageTags["kSubId"];
            }
        }

        /// <summary>
        /// The common message component 'Subject Security ID'
        /// </summary>
        public static string kSubjectSecurityId {
            // Reads the entry loaded from StrMsgTagSubjectSecurityID, stored as
            // "kSubjectSecurityId", or returns that key.
            get
            {
                if (!messageTags.ContainsKey("kSubjectSecurityId"))
                {
                    return "kSubjectSecurityId";
                }

                return messageTags["kSubjectSecurityId"];
            }
        }

        /// <summary>
        /// The common message component 'Subject Account Name'
        /// </summary>
        public static string kSubjectAccountName {
            // Returns the StrMsgTagSubjectAccountName value, or "kSubjectAccountName".
            get
            {
                if (!messageTags.ContainsKey("kSubjectAccountName"))
                {
                    return "kSubjectAccountName";
                }

                return messageTags["kSubjectAccountName"];
            }
        }

        /// <summary>
        /// The common message component 'Subject Account Domain'
        /// </summary>
        public static string kSubjectAccountDomain {
            // Serves the StrMsgTagSubjectAccountDomain entry, falling back to its key.
            get
            {
                if (!messageTags.ContainsKey("kSubjectAccountDomain"))
                {
                    return "kSubjectAccountDomain";
                }

                return messageTags["kSubjectAccountDomain"];
            }
        }

        /// <summary>
        /// The common message component 'Subject Logon ID'
        /// </summary>
        public static string kSubjectLogonId {
            get
            {
                // Returns the entry stored under "kSubjectLogonId", or that key text when it is
                // absent.
                if (!messageTags.ContainsKey("kSubjectLogonId"))
                {
                    return "kSubjectLogonId";
                }

                return messageTags["kSubjectLogonId"];
            }
        }

        /// <summary>
        /// The common message component 'Sub Operation Codes'
        /// </summary>
        public static string kSubOperationCodes {
            // Reads the StrMsgTagSubOperationCodes value, or "kSubOperationCodes".
            get
            {
                if (!messageTags.ContainsKey("kSubOperationCodes"))
                {
                    return "kSubOperationCodes";
                }

                return messageTags["kSubOperationCodes"];
            }
        }

        /// <summary>
        /// The common message component 'Substatus Code'
        /// </summary>
        public static string kSubstatusCode {
            // Returns the StrMsgTagSubstatusCode entry. It is separate from "kStatusCode".
            get
            {
                if (!messageTags.ContainsKey("kSubstatusCode"))
                {
                    return "kSubstatusCode";
                }

                return messageTags["kSubstatusCode"];
            }
        }

        /// <summary>
        /// The common message component 'System Audit Success'
        /// </summary>
        public static string kSystemAuditSuccess {
            // Serves the StrMsgTagSystemAuditSuccess value, or the key name.
            get
            {
                if (!messageTags.ContainsKey("kSystemAuditSuccess"))
                {
                    return "kSystemAuditSuccess";
                }

                return messageTags["kSystemAuditSuccess"];
            }
        }

        /// <summary>
        /// The common message component 'System Audit Failure'
        /// </summary>
        public static string kSystemAuditFailure {
            // Returns the StrMsgTagSystemAuditFailure entry, or "kSystemAuditFailure".
            get
            {
                if (!messageTags.ContainsKey("kSystemAuditFailure"))
                {
                    return "kSystemAuditFailure";
                }

                return messageTags["kSystemAuditFailure"];
            }
        }

        /// <summary>
        /// The common message component 'Target Account ID'
        /// </summary>
        public static string kTargetAccountId {
            // Reads the StrMsgTagTargetAccountId value, falling back to "kTargetAccountId".
            get
            {
                if (!messageTags.ContainsKey("kTargetAccountId"))
                {
                    return "kTargetAccountId";
                }

                return messageTags["kTargetAccountId"];
            }
        }

        /// <summary>
        /// The common message component 'Target Account Name'
        /// </summary>
        public static string kTargetAccountName {
            // Returns the StrMsgTagTargetAccountName entry, or the key text.
            get
            {
                if (!messageTags.ContainsKey("kTargetAccountName"))
                {
                    return "kTargetAccountName";
                }

                return messageTags["kTargetAccountName"];
            }
        }

        /// <summary>
        /// The common message component 'Target Domain'
        /// </summary>
        public static string kTargetDomain {
            // Serves the StrMsgTagTargetDomain value. It is distinct from "kTargetDomainUser".
            get
            {
                if (!messageTags.ContainsKey("kTargetDomain"))
                {
                    return "kTargetDomain";
                }

                return messageTags["kTargetDomain"];
            }
        }

        /// <summary>
        /// The common message component 'Target Domain\User'
        /// </summary>
        public static string kTargetDomainUser {
            // Returns the StrMsgTagTargetDomainUser entry, or "kTargetDomainUser".
            get
            {
                if (!messageTags.ContainsKey("kTargetDomainUser"))
                {
                    return "kTargetDomainUser";
                }

                return messageTags["kTargetDomainUser"];
            }
        }

        /// <summary>
        /// The common message component 'Target Exchange Folder'
        /// </summary>
        public static string kTargetExchangeFolder {
            // Reads the StrMsgTagTargetExchangeFolder value, falling back to its key.
            get
            {
                if (!messageTags.ContainsKey("kTargetExchangeFolder"))
                {
                    return "kTargetExchangeFolder";
                }

                return messageTags["kTargetExchangeFolder"];
            }
        }

        /// <summary>
        /// The common message component 'Target Logon GUID'
        /// </summary>
        public static string kTargetLogonGuid {
            // Returns the StrMsgTagTargetLogonGuid entry, or "kTargetLogonGuid".
            get
            {
                if (!messageTags.ContainsKey("kTargetLogonGuid"))
                {
                    return "kTargetLogonGuid";
                }

                return messageTags["kTargetLogonGuid"];
            }
        }

        /// <summary>
        /// The common message component 'Target Server Info'
        /// </summary>
        public static string kTargetServerInfo {
            // Serves the StrMsgTagTargetServerInfo value, or the key name.
            get
            {
                if (!messageTags.ContainsKey("kTargetServerInfo"))
                {
                    return "kTargetServerInfo";
                }

                return messageTags["kTargetServerInfo"];
            }
        }

        /// <summary>
        /// The common message component 'Target Server Name'
        /// </summary>
        public static string kTargetServerName {
            // Returns the StrMsgTagTargetServerName entry, or "kTargetServerName".
            get
            {
                if (!messageTags.ContainsKey("kTargetServerName"))
                {
                    return "kTargetServerName";
                }

                return messageTags["kTargetServerName"];
            }
        }

        /// <summary>
        /// The common message component 'Target Username'
        /// </summary>
        public static string kTargetUsername {
            // Reads the StrMsgTagTargetUsername value, falling back to the key text.
            get
            {
                if (!messageTags.ContainsKey("kTargetUsername"))
                {
                    return "kTargetUsername";
                }

                return messageTags["kTargetUsername"];
            }
        }

        /// <summary>
        /// The common message component 'Test Attribute'
        /// </summary>
        public static string kTestAttribute {
            // Returns the StrMsgTagTestAttribute entry, or "kTestAttribute".
            get
            {
                if (!messageTags.ContainsKey("kTestAttribute"))
                {
                    return "kTestAttribute";
                }

                return messageTags["kTestAttribute"];
            }
        }

        /// <summary>
        /// The common message component 'Ticket Encryption Type'
        /// </summary>
        public static string kTicketEncryptionType {
            get
            {
                // Returns the entry stored under "kTicketEncryptionType", or that key text when it
                // is missing.
                if (!messageTags.ContainsKey("kTicketEncryptionType"))
                {
                    return "kTicketEncryptionType";
                }

                return messageTags["kTicketEncryptionType"];
            }
        }

        /// <summary>
        /// The common message component 'Ticket Options'
        /// </summary>
        public static string kTicketOptions {
            // Serves the StrMsgTagTicketOptions value, or "kTicketOptions".
            get
            {
                if (!messageTags.ContainsKey("kTicketOptions"))
                {
                    return "kTicketOptions";
                }

                return messageTags["kTicketOptions"];
            }
        }

        /// <summary>
        /// The common message component 'Transaction ID'
        /// </summary>
        public static string kTransactionId {
            get
            {
                // The upper-case "ID" form matches the stored "kTransactionId" by ignoring case.
                // The fallback returns "kTransactionID".
                if (!messageTags.ContainsKey("kTransactionID"))
                {
                    return "kTransactionID";
                }

                return messageTags["kTransactionID"];
            }
        }

        /// <summary>
        /// The common message component 'Transitted Services'
        /// </summary>
        public static string kTransitedServices {
            // Returns the StrMsgTagTransitedServices entry, falling back to its key.
            get
            {
                if (!messageTags.ContainsKey("kTransitedServices"))
                {
                    return "kTransitedServices";
                }

                return messageTags["kTransitedServices"];
            }
        }

        /// <summary>
        /// The common message component 'Unknown'
        /// </summary>
        public static string kUnknown {
            get
            {
                // Returns the entry stored under "kUnknown", or the literal "kUnknown" when the
                // table is empty.
                if (!messageTags.ContainsKey("kUnknown"))
                {
                    return "kUnknown";
                }

                return messageTags["kUnknown"];
            }
        }

        /// <summary>
        /// The common message component 'User Account
        /// </summary>
        public static string kUserAccount {
            // Reads the StrMsgTagUserAccount value, or "kUserAccount".
            get
            {
                if (!messageTags.ContainsKey("kUserAccount"))
                {
                    return "kUserAccount";
                }

                return messageTags["kUserAccount"];
            }
        }

        /// <summary>
        /// The common message component 'User Account Control'
        /// </summary>
        public static string kUserAccountControl {
            // Returns the StrMsgTagUserAccountControl entry. It is a separate key from
            // "kUserAccount" and the old and new UAC keys.
            get
            {
                if (!messageTags.ContainsKey("kUserAccountControl"))
                {
                    return "kUserAccountControl";
                }

                return messageTags["kUserAccountControl"];
            }
        }

        /// <summary>
        /// The common message component 'User DN'
        /// </summary>
        public static string kUserDn {
            // Serves the StrMsgTagUserDn value, or the key text.
            get
            {
                if (!messageTags.ContainsKey("kUserDn"))
                {
                    return "kUserDn";
                }

                return messageTags["kUserDn"];
            }
        }

        /// <summary>
        /// The common message component 'User ID'
        /// </summary>
        public static string kUserId {
            // Returns the StrMsgTagUserId entry, or "kUserId".
            get
            {
                if (!messageTags.ContainsKey("kUserId"))
                {
                    return "kUserId";
                }

                return messageTags["kUserId"];
            }
        }

        /// <summary>
        /// The common message component 'Username'
        /// </summary>
        public static string kUsername {
            // Reads the StrMsgTagUsername value, falling back to "kUsername".
            get
            {
                if (!messageTags.ContainsKey("kUsername"))
                {
                    return "kUsername";
                }

                return messageTags["kUsername"];
            }
        }

        /// <summary>
        /// The common message component 'User Parameters'
        /// </summary>
        public static string kUserParameters {
            // Returns the StrMsgTagUserParameters entry, or its key name.
            get
            {
                if (!messageTags.ContainsKey("kUserParameters"))
                {
                    return "kUserParameters";
                }

                return messageTags["kUserParameters"];
            }
        }

        /// <summary>
        /// The common message component 'User Principal Name'
        /// </summary>
        public static string kUserPrincipalName {
            // Serves the StrMsgTagUserPrincipalName value, or "kUserPrincipalName".
            get
            {
                if (!messageTags.ContainsKey("kUserPrincipalName"))
                {
                    return "kUserPrincipalName";
                }

                return messageTags["kUserPrincipalName"];
            }
        }

        /// <summary>
        /// The common message component 'User SID'
        /// </summary>
        public static string kUserSid {
            get
            {
                // "kUserSID" here matches the "kUserSid" entry through the ignore-case comparer.
                // The fallback keeps the upper-case spelling.
                if (!messageTags.ContainsKey("kUserSID"))
                {
                    return "kUserSID";
                }

                return messageTags["kUserSID"];
            }
        }

        /// <summary>
        /// The common message component 'User Workstations'
        /// </summary>
        public static string kUserWorkstations {
            // Returns the StrMsgTagUserWorkstations value. It is separate from "kWorkstationName".
            get
            {
                if (!messageTags.ContainsKey("kUserWorkstations"))
                {
                    return "kUserWorkstations";
                }

                return messageTags["kUserWorkstations"];
            }
        }

        /// <summary>
        /// The common message component 'Workstation Name'
        /// </summary>
        public static string kWorkstationName {
            // Reads the StrMsgTagWorkstationName entry, or "kWorkstationName".
            get
            {
                if (!messageTags.ContainsKey("kWorkstationName"))
                {
                    return "kWorkstationName";
                }

                return messageTags["kWorkstationName"];
            }
        }

        /// <summary>
        /// The common message component 'Workstation Events'
        /// </summary>
        public static string kWorkstationEvent {
            get
            {
                // Here the fallback is a readable phrase rather than the key name. Output built
                // without loaded resources therefore shows "Workstation Events" instead of
                // "kWorkstationEvent".
                if (!messageTags.ContainsKey("kWorkstationEvent"))
                {
                    return "Workstation Events";
                }

                return messageTags["kWorkstationEvent"];
            }
        }

        public static string kWorkstationIpAddress {
            // Returns the value stored under "kWorkstationIpAddress". With no entry, it returns
            // the readable phrase "Workstation Ip Address" instead of the key.
            get
            {
                if (!messageTags.ContainsKey("kWorkstationIpAddress"))
                {
                    return "Workstation Ip Address";
                }

                return messageTags["kWorkstationIpAddress"];
            }
        }

        public static string kWorkstationMacAddress {
            // Returns the value stored under "kWorkstationMacAddress", or the phrase "Workstation
            // Mac Address" when the table lacks it. This matches the readable fallback style of
            // the two workstation getters above.
            get
            {
                if (!messageTags.ContainsKey("kWorkstationMacAddress"))
                {
                    return "Workstation Mac Address";
                }

                return messageTags["kWorkstationMacAddress"];
            }
        }
    }
}
