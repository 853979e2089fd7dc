using System;

using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages.Collections
{
    /// <summary>
    /// A collection of NetAppAdminUsers that could create object registration.
    /// </summary>
    /// <remarks>
	/// This class inherits from <c>BaseCollection</c>
	/// </remarks>
	[Serializable]
    public class NetAppPerpetratorCollection : BaseCollection
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public NetAppPerpetratorCollection()
        {
            // The type tag is set only in the default constructor. The copy and deserialization
            // paths rely on the base class to carry it.
            CollectionType = RegistrationFilterTags.kNetAppPerpetratorIndex;
            members = new List<Perpetrator>();
        }

        /// <summary>
        /// Copy constructor for NetAppPerpetratorCollection
        /// </summary>
        /// <param name="original">NetAppPerpetratorCollection to copy</param>
        public NetAppPerpetratorCollection(NetAppPerpetratorCollection original)
            : base(original)
        {
            members = FilterHelper.clonePerpetratorList(original.members);
        }

        #region public properties

        /// <summary>
        /// Gets the version number for this class.
        /// </summary>
        /// <remarks>
        /// Revision number of this class.
        /// </remarks>
        public override int ClassSchemaRevision
        {
            get { return 1; }
        }

		public  List<Perpetrator> Members
		{
			get
			{
				// The getter creates an empty list on first read, so it never returns null.
				return members != null ? members : members = new List<Perpetrator>();
			}

			set
			{
				if (!object.ReferenceEquals(members, value))
				{
					members = value;
					SetDirty();
				}
			}

		}

        #endregion		// public properties


        #region private variables

		private List<Perpetrator> members;

        #endregion      // private variables

        #region BaseCollection overrides

		private PelsaVelArray getList(List<Perpetrator> source)
		{
			PelsaVelArray array = new PelsaVelArray(source.Count);

			foreach(Perpetrator p in source)
			{
				// Null members are skipped, so the array can be shorter than the list.
				if (p != null)
				{
					array.Add(p.GetConfig());
				}

			}
			return array;
		}

		private void setList(List<Perpetrator> destination, PelsaVelArray source)
		{
			// The existing list is refilled in place rather than replaced. Outside references see
			// the new contents, and SetDirty is not called.
			destination.Clear();
			Perpetrator p;
			foreach(PelsaVelDict d in source)
			{
				// Each entry must be an PelsaVelDict, or the foreach cast throws.
				p = new Perpetrator(d);
				destination.Add(p);
			}
		}

		/// <summary>
		/// Gets the configuration of the collection
		/// </summary>
		/// <returns>PelsaVel of the collection</returns>
		public override PelsaVel GetConfig()
		{
            PelsaVel message = new PelsaVel();
            PelsaVelDict d = message.Data;

			d[kMembersKey] = getList(members);
			return message;
		}

		/// <summary>
		/// Instantiates the collection from a configuration structure
		/// </summary>
		/// <param name="rawConfig">PelsaVel with configuration data</param>
		public override void SetConfig(PelsaVel rawConfig)
		{
            PelsaVelDict d = rawConfig.Data;
			// This throws if the message has no members entry, or if members is null as it may be
			// after deserialization.
			setList(members, (PelsaVelArray)d[kMembersKey]);
		}

		/// <summary>
		/// The size of the collection.
		/// </summary>
		/// <returns>The number of perpetrators in the collection.</returns>
		public override int Count()
		{
			// This throws if members is null.
			return members.Count;
		}

		/// <summary>
		/// Clones an existing NetAppPerpetratorCollection
		/// </summary>
		/// <returns>New NetAppPerpetratorCollection</returns>
		public override BaseCollection Clone()
		{
            // MemberwiseClone gives the clone the same members list reference as this object.
            object clone = this.MemberwiseClone();

            List<Perpetrator> cloneMembers = new List<Perpetrator>();
			foreach(Perpetrator p in members)
			{
                cloneMembers.Add(p);
			}

            // The new list is assigned to the clone, so the clone has its own list.
            // The Perpetrator objects themselves are shared between both.
            ((NetAppPerpetratorCollection)clone).members = cloneMembers;

            return (BaseCollection)clone;
		}

		#endregion

        #region ISerializable

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info">Serialized data.</param>
        /// <param name="context">Streaming context</param>
        /// <exception cref="SerializationException"></exception>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected NetAppPerpetratorCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The same key is used as in the message form. It must match GetObjectData.
            members = (List<Perpetrator>)info.GetValue(kMembersKey, typeof(List<Perpetrator>));
        }

        /// <summary>
        /// Serialize the object properties.
        /// </summary>
        /// <param name="info">SerializationInfo to add values into.</param>
        /// <param name="context">StreamingContext object.</param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue(kMembersKey, members);
        }

        #endregion
    } // class
} // namespace
