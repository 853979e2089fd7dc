/*
 * Holds the SID strings used to spot broad groups in ACLs; domainUsers is a wildcard key that
 * stands for any SID ending in domainUsersRid.
 */
using System;

namespace DLPConsoleWPF.Core.EffectiveRights
{
    public class WellKnownSids
    {
        public const String everyone = "S-1-1-0";
        public const String authenticatedUsers = "S-1-5-11";
        public const String users = "S-1-5-32-545";
        public const String guests = "S-1-5-32-546";
        public const String domainUsers = "*-545";
        public const String domainUsersRid = "545";
    }

}
