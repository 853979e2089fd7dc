/*
 * Saves host groups to ServerCache.txt, a relative path, and loads them back using a line format.
 * Save writes a "; hosts" section with each distinct host as name:share;share, then a "; groups"
 * section with each group as name:host;host. Load reads both sections in that order, building
 * hosts first and resolving group members by host name against them. Any read error yields an
 * empty list. A single instance is shared through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DLPConsoleWPF.Core
{
    public class HostCache
    {
        private const string FILENAME = "ServerCache.txt";

        private static readonly HostCache _instance;

        static HostCache()
        {
            _instance = new HostCache();
        }

        private HostCache() { }

        public static HostCache Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Splits on ':' and ';' and drops empty parts, so "Office:srv1;srv2" becomes group
        /// "Office" with the hosts whose Name equals "srv1" and "srv2". For an unknown name, Find
        /// returns null and that null is added.
        /// </summary>
        public HostGroup HostGroupFromString(String item, List<Host> hosts)
        {
            var group = new HostGroup();
            var args = item.Split(new char[] { ':', ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length > 0)
            {
                group.Name = args[0];
                group.Hosts.AddRange(args.Skip(1).ToList().ConvertAll<Host>(h => hosts.Find(host => host.Name.Equals(h))));
            }
            return group;
        }

        /// <summary>
        /// "srv1:docs;data" becomes host srv1 with two shares, each with only Name set. An empty
        /// line gives a Host with no name.
        /// </summary>
        public Host HostFromString(String item)
        {
            var host = new Host();
            var args = item.Split(new char[] { ':', ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length > 0)
            {
                host.Name = args[0];
                if (host.Shares == null)
                    host.Shares = new List<Share>();
                host.Shares.AddRange(args.Skip(1).ToList().ConvertAll<Share>(sh => { return new Share() { Name = sh }; }));
            }
            return host;
        }

        /// <summary>
        /// If the first line is not exactly "; hosts", an empty list is returned. If "; groups"
        /// never appears, ReadLine eventually returns null and the Equals call throws; the catch
        /// turns that into an empty list.
        /// </summary>
        public List<HostGroup> Load()
        {
            if (File.Exists(FILENAME))
            {
                try
                {
                    List<Host> hosts = new List<Host>();
                    List<HostGroup> hostGroups = new List<HostGroup>();
                    using (StreamReader reader = new StreamReader(File.OpenRead(FILENAME)))
                    {
                        var item = reader.ReadLine();
                        if (!item.Equals("; hosts"))
                            return hostGroups;
                        while (!(item = reader.ReadLine()).Equals("; groups")) {
                            var host = HostFromString(item);
                            hosts.Add(host);
                        }
                        while ((item = reader.ReadLine()) != null)
                        {
                            var group = HostGroupFromString(item, hosts);
                            hostGroups.Add(group);
                        }
                    }
                    return hostGroups;
                }
                catch
                {
                }
            }
            return new List<HostGroup>();
        }

        /// <summary>
        /// Example: srv1 with shares a and b gives "srv1:a;b". Any run of four slashes is removed
        /// from the name first.
        /// </summary>
        public string HostToString(Host host)
        {
            if (host.Shares.Count == 0)
                return host.Name;
            return string.Format("{0}:{1}", host.Name.Replace("////", ""), host.Shares.Select(sh => sh.Name).Aggregate((x, y) => x + ";" + y));
        }

        public string GroupToString(HostGroup hostGroup)
        {
            if (hostGroup.Hosts.Count == 0)
                return hostGroup.Name;
            return string.Format("{0}:{1}", hostGroup.Name, hostGroup.Hosts.Select(h => h.Name).Aggregate((x, y) => x + ";" + y));
        }

        /// <summary>
        /// The old file is deleted first. Hosts are deduplicated with Contains, in the order first
        /// seen across groups, so a host shared by two groups is written once.
        /// </summary>
        public void Save(List<HostGroup> hostGroups)
        {
            File.Delete(FILENAME);
            List<Host> hosts = new List<Host>();
            hostGroups.ForEach(delegate(HostGroup g)
            {
               g.Hosts.ForEach(h => {
                   if (!hosts.Contains(h))
                        hosts.Add(h);
               });
            });
            using (StreamWriter writer = File.CreateText(FILENAME))
            {
                writer.WriteLine("; hosts");
                hosts.ForEach((h) =>
                {
                    writer.WriteLine(HostToString(h));
                });
                writer.WriteLine("; groups");
                hostGroups.ForEach((g) =>
                {                    
                    writer.WriteLine(GroupToString(g));
                });
            }
        }
    }
}
