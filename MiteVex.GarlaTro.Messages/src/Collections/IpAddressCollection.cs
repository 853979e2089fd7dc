using System;
using MiteVex.Common.Util;
using System.Security.Permissions;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages.Collections
{
	/// <summary>
	/// A list of ip address strings.
	/// </summary>
	[Serializable]
	public class IpAddressCollection : BaseCollection
	{
		// the private variables
		StringCollection members;

		/// <summary>
		/// Construct, overriding to set the collectionType.
		/// </summary>
		public IpAddressCollection()
		{
			// The base constructor runs first. This tags the instance so the collection kind
			// travels with it. members stays null until Members or SetConfig fills it.
			CollectionType = RegistrationFilterTags.kIpAddressIndex;
		}

		/// <summary>
		/// Construct, explicitly replicating the supplied object.
		/// </summary>
		/// <param name="original">The object to copy from.</param>
		public IpAddressCollection(IpAddressCollection original)
			: base(original)
		{
			// A null list in the original stays null in the copy rather than becoming an empty
			// one.
			if (original.members != null)
			{
				members = StringUtil.CloneStringCollection(original.members);
			}
		}

		/// <summary>
		/// Class schema version (for serialization support).
		/// </summary>
		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

		/// <summary>
		/// The members of this collection.
		/// </summary>
		public StringCollection Members
		{
			// Members never returns null. The first read creates an empty collection, so callers
			// can add to it directly.
			get
			{
				if (members == null)
				{
					members = new StringCollection();
				}
				return members;
			}

			set
			{
				// Only assigning a different reference marks the object dirty. Adding to or
				// removing from the returned collection does not.
				if (members != value)
				{
					members = value;
					SetDirty();
				}
			}
		}

		/// <summary>
		/// Return raw message containing the values of this object.
		/// </summary>
		public override PelsaVel GetConfig()
		{
			PelsaVel rawConfig = new PelsaVel();
			PelsaVelDict msg = rawConfig.Data;
			// This reads the field, not the property, so a collection that was never touched
			// passes null to the converter.
			msg[kMembersKey] = PelsaVelArray.FromStringCollection(members);
			return rawConfig;
		}

		/// <summary>
		/// Use the supplied raw message to set the values of this object.
		/// </summary>
		/// <param name="rawConfig">The raw message from which to set.</param>
		public override void SetConfig(PelsaVel rawConfig)
		{
			PelsaVelDict msg = rawConfig.Data;
			PelsaVelArray array = (PelsaVelArray)msg[kMembersKey];
			// This replaces the whole list without calling SetDirty, unlike the Members setter.
			members = PelsaVelArray.ToStringCollection(array);
		}

		/// <summary>
		/// Virtual member which returns the number of members in collection.
		/// </summary>
		public override int Count()
		{
			return this.members == null ? 0 : this.members.Count;
		}

		/// <summary>
		/// Replicate the entire object.
		/// </summary>
		/// <returns>A deep copy of the original object.</returns>
		public override BaseCollection Clone()
		{
			object obj = base.MemberwiseClone();
			StringCollection svc = new StringCollection();
			if (this.members != null)
			{
				foreach (string member in this.members)
				{
					svc.Add(member);
				}
			}
			((IpAddressCollection)obj).members = svc;
			return (BaseCollection)obj;
		}

		#region Serialization Support

		/// <summary>
		/// A "special" constructor used only to deserialize this class out of a binary stream.
		/// </summary>
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The streaming context.</param>
		// ReSharper disable UnusedParameter.Local
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected IpAddressCollection(SerializationInfo info, StreamingContext context)
			// ReSharper restore UnusedParameter.Local
			: base(info, context)
		{
			// The key must match the one written in GetObjectData, or deserialization cannot find
			// the value.
			members = (StringCollection)info.GetValue(kMembersKey, typeof(StringCollection));
		}

		/// <summary>
		/// Called during serialization of this class out to a binary stream.
		/// </summary>
		/// <param name="info">The serialization info.</param>
		/// <param name="context">The streaming context.</param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue(kMembersKey, members);
		}
		#endregion // end Serialization Support
	}
}
