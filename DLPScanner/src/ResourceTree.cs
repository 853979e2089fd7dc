/*
 * Keeps an in-memory three-level index of domains, hosts and resources, in which each level looks
 * up its children by id or by name. ResourceItem supplies the lookup tables and id allocation for
 * any level. ResourceTree chains those calls so that callers reach a host or resource through the
 * ids of its parents. A missing parent makes lookups return false, null or -1 and makes inserts do
 * nothing, so a domain must be inserted before its hosts and a host before its resources.
 */
using System.Collections.Generic;
using System.Threading;

namespace DLPScanner
{
	public class NamedItem
	{
		public long Id {get; set; }
		public string Name { get; set; }
	}

	/// <summary>
	/// Generic parent node; Child needs a public parameterless constructor because InsertChild
	/// builds it through Activator.CreateInstance.
	/// </summary>
	public class ResourceItem<Child> : NamedItem where Child : NamedItem
	{
		protected Dictionary<long, Child> _childrenById = new Dictionary<long, Child>();
		protected Dictionary<string, Child> _childrenByName = new Dictionary<string, Child>();
		/// <summary>
		/// Holds the largest id inserted so far, so CalcNextChildId returns a value above every
		/// existing child's id.
		/// </summary>
		protected long _maxChildId = 0;

		/// <summary>
		/// On a miss it returns false and sets id to 0.
		/// </summary>
		public bool GetChildId(string name, out long id)
		{
			Child child = default(Child);
			bool result = _childrenByName.TryGetValue(name, out child);
			id = result ? child.Id : 0;
			return result;
		}

		public Child GetChild(long childId)
		{
			Child child = default(Child);
			bool result = _childrenById.TryGetValue(childId, out child);
			if (!result)
			{
				return default(Child);
			}
			return child;
		}

		public void InsertChild(long childId, string childName)
		{
			Child child = (Child)System.Activator.CreateInstance(typeof(Child));
			child.Id = childId;
			child.Name = childName;
			// Both maps are overwritten rather than checked, so inserting an existing name or id
			// replaces the stored child; if a name is inserted again with a new id, the old id
			// still points at the earlier child.
			_childrenByName[childName] = child;
			_childrenById[childId] = child;
			// Inserting ids 7 and then 3 leaves 7 here, so the next id is 8 whatever the insertion
			// order.
			_maxChildId = System.Math.Max(_maxChildId, childId);
		}

		public long CalcNextChildId()
		{
			return _maxChildId + 1;
		}
	}

	public class Domain : ResourceItem<Host>
	{
	}

	public class Host : ResourceItem<Resource>
	{
	}

	public class Resource : NamedItem
	{
		private long _folderId;

		/// <summary>
		/// Interlocked.Increment keeps concurrent callers from receiving the same value; the first
		/// call returns 1.
		/// </summary>
		public long CalcNextFolderId()
		{
			return Interlocked.Increment(ref _folderId);
		}
	}

	public class ResourceTree : ResourceItem<Domain>
	{
		public void InsertDomain(long domainId, string domainName)
		{
			InsertChild(domainId, domainName);
		}

		public bool GetDomainId(string name, out long id)
		{
			return GetChildId(name, out id);
		}

		public long CalcNextDomainId()
		{
			return CalcNextChildId();
		}

		/// <summary>
		/// Returns false with hostId 0 when the domain is unknown; otherwise it returns the result
		/// of the host-name lookup.
		/// </summary>
		public bool GetHostId(long domainId, string hostName, out long hostId)
		{
			hostId = 0;
			Domain domain = null;
			if (!_childrenById.TryGetValue(domainId, out domain))
			{
				return false;
			}
			return domain.GetChildId(hostName, out hostId);
		}

		/// <summary>
		/// -1 signals an unknown domain; a real next id is at least 1 because _maxChildId starts at
		/// 0 and Math.Max never lowers it.
		/// </summary>
		public long CalcNextHostId(long domainId)
		{
			Domain domain = null;
			var result = _childrenById.TryGetValue(domainId, out domain);
			if (!result)
			{
				return -1;
			}
			return domain.CalcNextChildId();
		}

		public void InsertHost(long domainId, long hostId, string hostName)
		{
			Domain domain = null;
			if (!_childrenById.TryGetValue(domainId, out domain))
			{
				return;
			}
			domain.InsertChild(hostId, hostName);
		}

		public bool GetResourceId(long domainId, long hostId, string resourceName, out long resourceId)
		{
			resourceId = 0;
			// GetChild yields null for a missing id, and these checks turn that into the same
			// false result as a missing name.
			Domain domain = GetChild(domainId);
			if (domain == null)
			{
				return false;
			}
			Host host = domain.GetChild(hostId);
			if (host == null)
			{
				return false;
			}
			return host.GetChildId(resourceName, out resourceId);
		}

		public Resource GetResource(long domainId, long hostId, long resourceId)
		{
			Domain domain = GetChild(domainId);
			if (domain == null)
			{
				return null;
			}
			Host host = domain.GetChild(hostId);
			if (host == null)
			{
				return null;
			}
			return host.GetChild(resourceId);
		}

		public long CalcNextResourceId(long domainId, long hostId)
		{
			Domain domain = GetChild(domainId);
			if (domain == null)
			{
				return -1;
			}
			Host host = domain.GetChild(hostId);
			if (host == null)
			{
				return -1;
			}
			return host.CalcNextChildId();
		}

		public void InsertResource(long domainId, long hostId, long resourceId, string resourceName)
		{
			Domain domain = GetChild(domainId);
			if (domain == null)
			{
				return;
			}
			Host host = domain.GetChild(hostId);
			if (host == null)
			{
				return;
			}
			host.InsertChild(resourceId, resourceName);
		}
	}
}
