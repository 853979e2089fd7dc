using System;
using System.Collections.Generic;
using MiteVex.Common.Messages;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;

namespace MiteVex.GarlaTro.Messages.Collections
{
	/// <summary>
	/// A collection of RemoteServer messages.
	/// </summary>
	[Serializable()]
	public class NetAppFilerCollection : BaseCollection
	{
		private List<RemoteServer> members;

		/// <summary>
		/// Create an empty collection.
		/// </summary>
		public NetAppFilerCollection()
		{
			this.CollectionType = RegistrationFilterTags.kNetAppFilerIndex;
			this.members = new List<RemoteServer>();
		}

		/// <summary>
		/// Clone an existing NetAppFilerCollection. RemoteServers are also cloned.
		/// </summary>
		public NetAppFilerCollection(NetAppFilerCollection original) : base(original)
		{
			// Deep copy: the RemoteServer entries are cloned, so editing the copy does not change
			// the original.
			this.members = FilterHelper.cloneRemoteServerList(original.members);
		}

		/// <summary>
		/// Get the schema revision for this message class.  This is used to manage
		/// changes to messages as the MiteVex.GarlaTro product evolves.  You must
		/// increment this amount with every change to a message and implement the
		/// IUpdater interface should you want to update persisted versions of these
		/// message to the current schema.
		/// </summary>
		public override int ClassSchemaRevision
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// Get or set the members of the collection.
		/// </summary>
		public List<RemoteServer> Members
		{
			get
			{
				// The list is created lazily so the getter never returns null. GetConfig,
				// SetConfig and Count read the field directly and skip this guard.
				return members == null ? members = new List<RemoteServer>() : members;
			}

			set
			{
				if(members != value)
				{
					members = value;
					this.SetDirty();
				}
			}
		}

		private PelsaVelArray getList(List<RemoteServer> source)
		{
			// Null entries are skipped, so the array can hold fewer items than the capacity set
			// here.
			PelsaVelArray arr = new PelsaVelArray(source.Count);

			foreach(RemoteServer server in source)
			{
				if(server != null)
				{
					arr.Add(server.GetConfig());
				}
			}

			return arr;
		}

		private void setList(List<RemoteServer> destination, PelsaVelArray source)
		{
			// Existing entries are replaced, not merged; the destination keeps its identity, so
			// other holders of the list see the new contents.
			destination.Clear();

			foreach(PelsaVelDict dict in source)
			{
				RemoteServer server = new RemoteServer(dict);
				destination.Add(server);
			}
		}

		/// <summary>
		/// Get an PelsaVel populated with the values of this collection so
		/// that it can be sent to the GarlaTro agent.  This is provided to
		/// an PelsaVelDispatcherNotifierNvMesaage handler during a call to
		/// PostMessage.  User code isn't expected to call this.
		/// </summary>
		/// <returns>The config message.</returns>
		public override PelsaVel GetConfig()
		{
			PelsaVel result = new PelsaVel();
			PelsaVelDict d = result.Data;

			d[kMembersKey] = getList(members);

			return result;
		}

		/// <summary>
		/// Interprets the given PelsaVel and uses it to configure this instance.
		/// This is used by the PelsaVelDispatcher when a PelsaVel is received
		/// from the GarlaTro agent.  User code isn't expected to call this.
		/// </summary>
		/// <param name="rawConfig"></param>
		public override void SetConfig(PelsaVel rawConfig)
		{
			PelsaVelDict d = rawConfig.Data;

			setList(members, (PelsaVelArray)d[kMembersKey]);
		}

		/// <summary>
		/// Get the number of messages in the collection.
		/// </summary>
		/// <returns></returns>
		public override int Count()
		{
			return members.Count;
		}

		/// <summary>
		/// Clone the NetAppFilerCollection (for deep clone of list contents).
		/// </summary>
		/// <returns></returns>
		public override BaseCollection Clone()
		{
			// MemberwiseClone copies the field reference, so the clone first shares this
			// instance's list. The new list built below holds the same RemoteServer objects.
			object result = this.MemberwiseClone();
			List<RemoteServer> list = new List<RemoteServer>();

			foreach(RemoteServer server in members)
			{
				list.Add(server);
			}

			// The copied list is given to the clone held in result; this instance keeps the
			// list that was there before.
			((NetAppFilerCollection)result).members = list;
			return (BaseCollection)result;
		}

		/// <summary>
		/// Creates a new NetAppFilerCollection based on the serialized data.
		/// </summary>
		/// <param name="info">The SerializationInfo containing the serialized data.</param>
		/// <param name="context">The StreamingContext for this serialization.</param>
		/// <remarks>This method is an implemenation of the ISerializable interface which
		/// allows this type to be deserialized by the .NET framework.</remarks>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected NetAppFilerCollection(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Members are serialized as the whole List<RemoteServer>, unlike GetConfig, which
			// converts each server to an PelsaVelDict.
			members = (List<RemoteServer>)info.GetValue(kMembersKey, typeof(List<RemoteServer>));
		}

		/// <summary>
		/// Writes the content of this object to the SerializationInfo object provided so
		/// that it may be serialized as an ordered set of key-value pairs.
		/// </summary>
		/// <param name="info">The place to add the serialized data to.</param>
		/// <param name="context">The StreamingContext for this serialization.</param>
		/// <remarks>This method is an implemenation of the ISerializable interface
		/// which allows this type to be serialized by the .NET framework.</remarks>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// First serialize the base class members
			base.GetObjectData(info, context);

			info.AddValue(kMembersKey, members);
		}

	}
}
