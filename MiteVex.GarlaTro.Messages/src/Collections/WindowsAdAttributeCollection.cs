using System;
using MiteVex.Common.Util;
using System.Security.Permissions;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages.Collections
{
	/// <summary>
	/// A list of string attribute names.
	/// </summary>
	[Serializable]
    public class WindowsAdAttributeCollection : BaseCollection
	{
		// the private variables
        private StringCollection members;

		/// <summary>
		/// Construct, overriding to set the collectionType.
		/// </summary>
		public WindowsAdAttributeCollection()
		{
			// This tags the instance with its collection kind. members stays null until Members or
			// SetConfig fills it.
			CollectionType = RegistrationFilterTags.kWindowsAdAttributeIndex;
		}

		/// <summary>
		/// Construct, explicitly replicating the supplied object.
		/// </summary>
		/// <param name="original">The object to copy from.</param>
		public WindowsAdAttributeCollection(WindowsAdAttributeCollection original) 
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
        /// StringCollection
        /// </summary>
        public StringCollection Members
        {
            // The getter never returns null; the first read creates an empty collection. Only
            // assigning a different reference calls SetDirty, and in-place edits do not.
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
			// This replaces the collection with a new one built from the array. It does not call
			// SetDirty, and references obtained earlier from Members keep the old contents.
			this.members = PelsaVelArray.ToStringCollection(array);
		}

		/// <summary>
		/// Virtual member which returns the number of members in collection.
		/// </summary>
		public override int Count()
		{
			return members == null ? 0 : members.Count;
		}

		/// <summary>
		/// Replicate the entire object.
		/// </summary>
		/// <returns>A deep copy of the original object.</returns>
		public override BaseCollection Clone()
		{
			object obj = base.MemberwiseClone();
			if (this.members != null)
			{
				StringCollection svc = new StringCollection();
				foreach (string member in this.members) {
					svc.Add(member);
				}
				((WindowsAdAttributeCollection)obj).members = svc;
			}
			return (BaseCollection)obj;
		}

		#region Serialization Support

		/// <summary>
		/// A "special" constructor used only to deserialize this class out of a binary stream.
		/// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
		// ReSharper disable UnusedParameter.Local
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		protected WindowsAdAttributeCollection(SerializationInfo info, StreamingContext context) 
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
