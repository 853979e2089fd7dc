/*
 * Rates how exposed a file-system object is by working out, per SID, which rights its ACLs grant
 * and then checking whether broad groups can list or read. A SID's rights come from merging every
 * ACE whose SID is that SID or one of its parent groups from MembershipCollection. The dictionary
 * overloads repeat this for each SID of interest. The share-level entry point builds this map for
 * the share descriptor and the object descriptor separately, merges them SID by SID, and then
 * grades the result. Any SID ending in domainUsersRid, other than the builtin users SID, is folded
 * into the domainUsers wildcard throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;

namespace DLPConsoleWPF.Core.EffectiveRights
{
    public class SecurityRiskCalculation
    {
        /// <summary>
        /// Collects the SID itself plus every parent group into one set, then applies each matching
        /// ACE to a fresh MergedACE in collection order; how allow and deny entries combine is left
        /// to MergedACE.Apply.
        /// </summary>
        public static MergedACE CalculateEffectiveRights(AuthorizationRuleCollection aces, String currentSid)
        {
            HashSet<String> parents = MembershipCollection.Instance.GetParentsOf(currentSid);
            // Adding the SID itself means its direct ACEs count alongside the ones granted through
            // its groups.
            parents.Add(currentSid);

            MergedACE rights = new MergedACE();

            for (int i = 0; i < aces.Count; i++)
            {
                String ace_sid = aces[i].IdentityReference.Value;
                // Example: an ACE for "S-1-5-21-1-2-3-545" is compared as "*-545", so it matches
                // when the set was built for the domainUsers wildcard.
                if (ace_sid != WellKnownSids.users && ace_sid.EndsWith(WellKnownSids.domainUsersRid))
                    ace_sid = WellKnownSids.domainUsers;
                if (parents.Contains(ace_sid))
                    rights.Apply(new ACE(aces[i] as FileSystemAccessRule));
            }
            return rights;
        }

        /// <summary>
        /// Maps each distinct SID found in the ACL, after normalization, to its effective rights
        /// over the same collection.
        /// </summary>
        public static Dictionary<String, MergedACE> CalculateEffectiveRights(AuthorizationRuleCollection aces)
        {
            Dictionary<String, MergedACE> all_rights = new Dictionary<string, MergedACE>();
            for (int i = 0; i < aces.Count; i++)
            {
                String ace_sid = aces[i].IdentityReference.Value;
                // The check uses the raw SID before it is folded, so several domain-users SIDs
                // each recompute the "*-545" entry; every pass writes the same result.
                if (!all_rights.ContainsKey(ace_sid))
                {
                    if (ace_sid != WellKnownSids.users && ace_sid.EndsWith(WellKnownSids.domainUsersRid))
                        ace_sid = WellKnownSids.domainUsers;

                    all_rights[ace_sid] = CalculateEffectiveRights(aces, ace_sid);
                }
            }
            return all_rights;
        }

        /// <summary>
        /// Same as the previous overload, but for a caller-supplied SID set, so a SID absent from
        /// this ACL still gets an entry, built only from ACEs held by its groups or left empty.
        /// </summary>
        public static Dictionary<String, MergedACE> CalculateEffectiveRights(AuthorizationRuleCollection aces, HashSet<String> sids)
        {
            Dictionary<String, MergedACE> all_rights = new Dictionary<string, MergedACE>();
            string sid;
            foreach (var item in sids)
            {
                sid = item;
                if (!all_rights.ContainsKey(sid))
                {
                    if (sid != WellKnownSids.users && sid.EndsWith(WellKnownSids.domainUsersRid))
                        sid = WellKnownSids.domainUsers;
                    all_rights[sid] = CalculateEffectiveRights(aces, sid);
                }
            }
            return all_rights;
        }


        /// <summary>
        /// All high-severity SIDs are checked before the medium ones, so the worst match wins.
        /// Example: if users can read and everyone cannot, the result is Medium; if nobody listed
        /// can read, it is Low.
        /// </summary>
        public static RiskSeverity CalculateSecurityRisk(Dictionary<String, MergedACE> effectiveRights)
        {
            String[] risky_sids_high_severity = { WellKnownSids.everyone, WellKnownSids.authenticatedUsers, WellKnownSids.guests };
            String[] risky_sids_medium_severity = { WellKnownSids.users, WellKnownSids.domainUsers };

            foreach (String sid in risky_sids_high_severity)
            {
                if(effectiveRights.ContainsKey(sid) && effectiveRights[sid].ACE_Mask_ListFolder_ReadData == true)
                    return RiskSeverity.High;
            }
            foreach (String sid in risky_sids_medium_severity)
            {
                if(effectiveRights.ContainsKey(sid) && effectiveRights[sid].ACE_Mask_ListFolder_ReadData == true)
                    return RiskSeverity.Medium;
            }
            return RiskSeverity.Low;
        }

        /// <summary>
        /// Raw SID strings, not folded into the domainUsers wildcard; callers fold them later.
        /// </summary>
        public static HashSet<string> GetAllSids(AuthorizationRuleCollection aces)
        {
            HashSet<String> sids = new HashSet<string>();
            for (int i = 0; i < aces.Count; i++)
            {
                sids.Add(aces[i].IdentityReference.Value);
            }
            return sids;
        }

        /// <summary>
        /// Special shares and unresolved descriptors are rated Low. Two resolved but null
        /// descriptors are rated High. When only one descriptor exists, its rights alone are
        /// graded.
        /// </summary>
        public static RiskSeverity CalculateSecurityRisk(String shareName, FileSecurity shareSD, bool shareSDResolved, FileSecurity objectSD, bool objectSDResolved, DLP.Network.ShareEnumerator.ShareType type)
        {
            if (type == DLP.Network.ShareEnumerator.ShareType.Special)
                return RiskSeverity.Low;
            if (!shareSDResolved || !objectSDResolved)
                return RiskSeverity.Low;
            if (shareSD == null && objectSD == null)
                return RiskSeverity.High;
            Dictionary<String, MergedACE> effective_rights = new Dictionary<String, MergedACE>();
            if (shareSD == null)
            {
                // Passing true, true includes both explicit and inherited rules. Asking for
                // SecurityIdentifier yields SID strings, which the WellKnownSids comparisons need.
                effective_rights = SecurityRiskCalculation.CalculateEffectiveRights(objectSD.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier)));
            }
            else if (objectSD == null)
            {
                effective_rights = SecurityRiskCalculation.CalculateEffectiveRights(shareSD.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier)));
            }
            else
            {
                // The union lets a SID that appears on only one side still be evaluated against
                // both ACLs.
                var sids = new HashSet<string>();
                var sid_set = SecurityRiskCalculation.GetAllSids(objectSD.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier)));
                var share_sid_set = SecurityRiskCalculation.GetAllSids(shareSD.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier)));
                sids.UnionWith(sid_set);
                sids.UnionWith(share_sid_set);

                var share_effective_rights = SecurityRiskCalculation.CalculateEffectiveRights(shareSD.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier)), sids);
                var object_effective_rights = SecurityRiskCalculation.CalculateEffectiveRights(objectSD.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier)), sids);


                foreach (var item in sids)
                {
                    var sid = item;
                    // Folded again so the lookups hit the "*-545" keys the overload stored.
                    if (sid != WellKnownSids.users && sid.EndsWith(WellKnownSids.domainUsersRid))
                        sid = WellKnownSids.domainUsers;
                    var share_access = share_effective_rights.ContainsKey(sid) ? share_effective_rights[sid] : new MergedACE();
                    var object_access = object_effective_rights.ContainsKey(sid) ? object_effective_rights[sid] : new MergedACE();

                    // Object rights are combined with share rights so the result reflects both
                    // layers; MergeWithShare defines how they combine.
                    var effective_right = object_access;
                    effective_right.MergeWithShare(share_access);

                    effective_rights[sid] = effective_right;
                }
            }
            return SecurityRiskCalculation.CalculateSecurityRisk(effective_rights);
        }
    }
}
