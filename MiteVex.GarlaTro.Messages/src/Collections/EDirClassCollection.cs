using System;
using MiteVex.Common.Util;
using System.Security.Permissions;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages.Collections
{
	/// <summary>
	/// A list of eDir class names.
	/// </summary>
	[Serializable]
	public class EDirClassCollection : BaseCollection
	{
		// the private variables
		StringCollection members;

		/// <summary>
		/// Construct, overriding to set the collectionType.
		/// </summary>
		public EDirClassCollection()
		{
			// This tags the instance with its collection kind. members stays null until Members or
			// SetConfig fills it.
			CollectionType = RegistrationFilterTags.kEDirClassIndex;
		}

		/// <summary>
		/// Construct, explicitly replicating the supplied object.
		/// </summary>
		/// <param name="original">The object to copy from.</param>
		public EDirClassCollection(EDirClassCollection original) 
			: base(original)
		{
			// A null list in the original stays null in the copy. Otherwise the copy gets its own
			// StringCollection.
			if (original.members != null)
			{
				this.members = StringUtil.CloneStringCollection(original.members);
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
		/// Gets or sets a string collection
		/// </summary>
		public StringCollection Members
		{
			get
			{
				// The getter never returns null. Only assigning a different reference calls
				// SetDirty.
				if (members == null)
				{
					members = new StringCollection();
				}
				return members;
			}

			set
			{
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
			// The field is passed directly, so a collection that was never touched reaches the
			// converter as null.
			msg[kMembersKey] = PelsaVelArray.FromStringCollection(this.members);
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
			// This replaces the collection without calling SetDirty. References obtained earlier
			// from Members keep the old contents.
			this.members = PelsaVelArray.ToStringCollection(array);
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
			if (this.members != null) {
				StringCollection svc = new StringCollection();
				foreach (string member in this.members) {
					svc.Add(member);
				}
				((EDirClassCollection)obj).members = svc;
			}
			return (BaseCollection)obj;
		}

		#region Serialization Support

		/// <summary>
		/// A "special" constructor used only to deserialize this class out of a binary stream.
		/// </summary>
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The streaming context.</param>
		// ReSharper disable UnusedParameter.Local
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		protected EDirClassCollection(SerializationInfo info, StreamingContext context) 
			// ReSharper restore UnusedParameter.Local
			: base(info, context)
		{
			// The key must match the one written in GetObjectData.
			this.members = (StringCollection)info.GetValue(kMembersKey, typeof(StringCollection));
	    }

		/// <summary>
		/// Called during serialization of this class out to a binary stream.
		/// </summary>
		/// <param name="info">The serialization info.</param>
		/// <param name="context">The streaming context.</param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue(kMembersKey, this.members);
		}
		#endregion // end Serialization Support
	}
}
