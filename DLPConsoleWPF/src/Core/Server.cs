/*
 * Holds a server name and its resource names, parsed from and written back to the same
 * "name:res;res" text used for hosts, plus a ping-based reachability check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DLPConsoleWPF.Core
{
    public class Server
    {
        private String _name;
        private List<String> _resources = new List<string>();

        /// <summary>
        /// "srv1:a;b" gives name srv1 with resources a and b. Input with no parts leaves the name
        /// null and the resource list empty.
        /// </summary>
        public Server(String data)
        {
            var args = data.Split(new char[] { ':', ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length > 0)
            {
                _name = args[0];
                _resources.AddRange(args.Skip(1));
            }
        }

        public Server(String name, String[] resources)
        {
            _name = name;
            _resources.AddRange(resources);
        }

        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public List<String> Resources
        {
            get { return _resources; }
            set { _resources = value; }
        }

        /// <summary>
        /// Pings by name and waits for the reply. Any exception, such as an unresolvable name,
        /// counts as offline.
        /// </summary>
        public bool CheckOnline()
        {
            using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
            {
                try
                {
                    return ping.Send(this.Name).Status == System.Net.NetworkInformation.IPStatus.Success ? true : false;
                }
                catch
                {
                    return false;
                }
            }
        }

        public override String ToString()
        {
            if (_resources.Count == 0) return Name;
            // Reached only with at least one resource, so Aggregate always has an element to start
            // from.
            return string.Format("{0}:{1}", Name.Replace("////", ""), _resources.Aggregate((x, y) => x + ";" + y)); 
        }
    }
}
