/*
 * Tests that GarlaTro message types keep their data when written out and read back. Filters made
 * by RegistrationFilterFactory, the NetApp filer collection and filter config, and AgentInfo are
 * each serialised, parsed or cloned, and the result is compared with the source. Other tests check
 * default filter creation, that new sets count what is added, the offsets and validity of a policy
 * schedule, and message tag text read from a resx file.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using MiteVex.Common.Exceptions;
using MiteVex.Common.Messages;
using MiteVex.Common.Resources;
using MiteVex.GarlaTro.Messages;
using MiteVex.GarlaTro.Messages.Collections;
using MiteVex.GarlaTro.Messages.Constants;
using MiteVex.GarlaTro.Messages.Enumerations;
using Xunit;

namespace DLP.Tests
{
    public class MiteVexGarlaTroTests
    {
        /// <summary>
        /// Wraps a config dictionary in a PelsaVel and returns its XML, so two configs can be
        /// compared as plain strings.
        /// </summary>
        static string Xml(PelsaVelDict d) { return new PelsaVel { Data = d }.ToXml(); }

        [Fact]
        public void FactoryFiltersRoundTripThroughPelsaVelXmlAndClone()
        {
            // Each index from zero up to RegistrationFilterTags.Count minus one is built, written
            // to XML, read into a fresh filter and cloned, and both copies must give back
            // identical XML.
            for (int i = 0; i < RegistrationFilterTags.Count; i++)
            {
                RegistrationFilterBase f = RegistrationFilterFactory.CreateFilter(i);
                Assert.Equal(i, f.GetTypeIndex());
                var path = f as FsPathFilterConfig;
                // Path filters get a path and a wildcard, so the round trip covers filled lists
                // and not only empty defaults.
                if (path != null)
                {
                    path.Paths.Add(new FsPath { Domain = "D", Computer = "pc", Path = "/data", IsDirectory = true });
                    path.WildCards = new StringCollection { "*.doc" };
                }
                string xml = Xml(f.GetConfig());
                RegistrationFilterBase g = RegistrationFilterFactory.CreateFilter(i);
                g.SetConfig(PelsaVel.Parse(xml).Data);
                Assert.Equal(xml, Xml(g.GetConfig()));
                RegistrationFilterBase clone = RegistrationFilterFactory.CloneFilter(f);
                Assert.IsType(f.GetType(), clone);
                Assert.Equal(xml, Xml(clone.GetConfig()));
            }
            // One past the last index must yield null rather than a filter.
            Assert.Null(RegistrationFilterFactory.CreateFilter(RegistrationFilterTags.Count));
        }

        [Fact]
        public void DefaultFiltersHoldOneFilterOfEachKind()
        {
            var erc = new EventRegistrationConfig();
            // CreateDefaultFilters must fill ClassSpecificFilters with one filter per index, each
            // stored under its own type index as the key.
            erc.CreateDefaultFilters();
            Assert.Equal(RegistrationFilterTags.Count, erc.ClassSpecificFilters.Count);
            foreach (System.Collections.DictionaryEntry e in erc.ClassSpecificFilters)
                Assert.Equal((int)e.Key, ((RegistrationFilterBase)e.Value).GetTypeIndex());
            // The filter under key 2 is cast to WindowsAdContextFilterConfig and must start with
            // exactly one context.
            Assert.Single(((WindowsAdContextFilterConfig)erc.ClassSpecificFilters[2]).ContextList);
        }

        [Fact]
        public void RemoteServersRoundTripThroughCollectionAndFilterConfig()
        {
            var server = new RemoteServer { IdGuid = Guid.NewGuid(), ServerName = "filer", IpAddress = "10.0.0.5", Username = "u", TargetAgentName = "agent", Interval = 60, KeyId = 2 };
            var c = new NetAppFilerCollection();
            c.Members.Add(server);
            var back = new NetAppFilerCollection();
            back.SetConfig(PelsaVel.Parse(c.GetConfig().ToXml()));
            RemoteServer s = back.Members[0];
            // The Members list is taken from back before cloning and grown afterwards; the clone
            // must still hold one member, so the clone does not see that later addition.
            var held = back.Members;
            var copy = (NetAppFilerCollection)back.Clone();
            held.Add(new RemoteServer());
            Assert.Single(copy.Members);
            Assert.Equal(RegistrationFilterTags.kNetAppFilerIndex, back.CollectionType);
            // Password is expected to be null after the trip because it was never set on the
            // source server.
            Assert.Equal(new object[] { server.IdGuid, "filer", "10.0.0.5", "u", null, "agent", 60, 2 },
                new object[] { s.IdGuid, s.ServerName, s.IpAddress, s.Username, s.Password, s.TargetAgentName, s.Interval, s.KeyId });

            var filter = new NetAppFilerFilterConfig();
            filter.IncludeList[server.IdGuid] = server;
            // The include list is sent keyed by the server id in braced Guid form (format "B"),
            // and that entry must still carry the key id.
            var sent = (PelsaVelDict)((PelsaVelDict)filter.GetConfig()["includeList"])[server.IdGuid.ToString("B")];
            Assert.Equal(2, sent[RegistrationFilterTags.kKeyId]);
        }

        [Fact]
        public void NewSetsKeepWhatIsAdded()
        {
            var rights = new EffRightsConfigSet();
            rights.Add(Guid.NewGuid(), new EffRightsConfig());
            Assert.Equal(1, rights.Count);
            var policies = new AgentPolicySet();
            policies.Add(1, new AgentPolicy());
            Assert.Equal(1, policies.Count);
        }

        [Fact]
        public void AgentInfoSentByRemotingKeepsItsRevisions()
        {
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            var stream = new MemoryStream();
            // AgentInfo goes through BinaryFormatter and back, and both revision numbers must come
            // out unchanged.
            formatter.Serialize(stream, new AgentInfo { PoliciesRevision = 4, CollectionsRevision = 7 });
            stream.Position = 0;
            var back = (AgentInfo)formatter.Deserialize(stream);
            Assert.Equal(new long[] { 4, 7 }, new[] { back.PoliciesRevision, back.CollectionsRevision });
        }

        [Fact]
        public void PolicyScheduleComputesWeekOffsets()
        {
            var monday = new DateTime(2024, 1, 1, 10, 30, 15, DateTimeKind.Utc);
            Assert.Equal(2070, PolicySchedule.ToStartWeekOffset(monday));
            // For this time the end offset is one above the start offset, but it equals the start
            // once the 15 seconds are removed.
            Assert.Equal(2071, PolicySchedule.ToEndWeekOffset(monday));
            Assert.Equal(2070, PolicySchedule.ToEndWeekOffset(monday.AddSeconds(-15)));
            // A UTC schedule with a single 2000 to 2100 entry must accept the time whose start
            // offset is 2070 and reject the same time a day later.
            var schedule = new PolicySchedule(ScheduleOrigin.kUtc) { Enabled = true };
            schedule.Entries.Add(new PolicyScheduleEntry(2000, 2100));
            Assert.True(schedule.IsValidUtc(monday));
            Assert.False(schedule.IsValidUtc(monday.AddDays(1)));
            Assert.Equal(PelsaVelError.kOutOfBounds, Assert.Throws<NvException>(() => schedule.IsValidUtc(DateTime.Now)).Code);
        }

        [Fact]
        public void MessageTagsReadTheKeysTheyAddAndTheResxHoldsTheirText()
        {
            // The test host has no entry assembly, so ResXManager has no instance: tags give their key.
            Assert.Equal("kSubjectLogonId", MessageTags.kSubjectLogonId);
            Assert.Equal("kTicketEncryptionType", MessageTags.kTicketEncryptionType);
            // The resx is loaded from the test output directory, and its keys differ from the tag
            // names, as StrMsgTagSubjectLoginId does from kSubjectLogonId.
            var set = new NvResXStringResourceSet(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MessageTags.en-US.resx"));
            Assert.Equal("Subject Logon ID", set.GetString("StrMsgTagSubjectLoginId"));
            Assert.Equal("Ticket Encryption Type", set.GetString("StrMsgTagEncryptionType"));
        }
    }
}
