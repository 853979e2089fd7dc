using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages.Collections
{
	/// <summary>
    /// A list of FilterContext items.
	/// </summary>
	[Serializable]
    public class WindowsAdContextCollection : BaseCollection
	{
		// the private variables
        private List<FilterContext> members;

		/// <summary>
		/// Construct, overriding to set the collectionType.
		/// </summary>
		public WindowsAdContextCollection()
		{
			// Unlike the string collections, this one creates its list up front, so a new instance
			// starts with an empty list rather than null.
			CollectionType = RegistrationFilterTags.kWindowsAdContextIndex;
            members = new List<FilterContext>();
		}

		/// <summary>
		/// Construct, explicitly replicating the supplied object.
		/// </summary>
		/// <param name="original">The object to copy from.</param>
		public WindowsAdContextCollection(WindowsAdContextCollection original) 
			: base(original)
		{
            // FilterHelper supplies the copy, so the new collection does not share the original's
            // list.
            members = FilterHelper.cloneFilterContextList(original.members);
		}

		/// <summary>
		/// Class schema version (for serialization support).
		/// </summary>
		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

        /// <summary>
        /// returns and sets the list
        /// </summary>
        public List<FilterContext> Members
        {
            // The getter never returns null. Only assigning a different reference calls SetDirty.
            get
            {
                if (members == null)
                {
                    members = new List<FilterContext>();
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
        /// Converts the supplied list into a raw message array.
        /// </summary>
        /// <param name="source">The list to convert.</param>
        /// <returns>The raw message array.</returns>
        private PelsaVelArray getList(List<FilterContext> source)
        {
            // Null items are skipped, so the raw array can be shorter than the list.
            PelsaVelArray array = new PelsaVelArray(source.Count);
            foreach (FilterContext item in source)
            {
                if (item != null)
                {
                    array.Add(item.GetConfig());
                }
            }

            return array;
        }

        /// <summary>
        /// This clears and refills the given list in place without calling SetDirty. Each raw item
        /// must be an PelsaVelDict, and each one becomes a new FilterContext.
        /// </summary>
        private void setList(List<FilterContext> destination, PelsaVelArray source)
        {
            destination.Clear();
            FilterContext item;
            foreach (PelsaVelDict itemType in source)
            {
                item = new FilterContext(itemType);
                destination.Add(item);
            }
        }

		/// <summary>
		/// Return raw message containing the values of this object.
		/// </summary>
		public override PelsaVel GetConfig()
		{
			PelsaVel rawConfig = new PelsaVel();
			PelsaVelDict msg = rawConfig.Data;
			msg[kMembersKey] = getList(members);
			return rawConfig;
		}

		/// <summary>
		/// Use the supplied raw message to set the values of this object.
		/// </summary>
        /// <param name="rawConfig">The raw message from which to set.</param>
		public override void SetConfig(PelsaVel rawConfig)
		{
			PelsaVelDict msg = rawConfig.Data;
            // This refills the existing list object, so references already handed out by Members
            // see the new contents.
            setList(members, (PelsaVelArray)msg[kMembersKey]);
		}

		/// <summary>
		/// Virtual member which returns the number of members in collection.
		/// </summary>
		public override int Count()
		{
			return this.members.Count;
		}

		/// <summary>
		/// Replicate the entire object.
		/// </summary>
		/// <returns>A deep copy of the original object.</returns>
		public override BaseCollection Clone()
		{
			object obj = base.MemberwiseClone();
			List<FilterContext> fcList = new List<FilterContext>();
			foreach (FilterContext fp in this.members) {
				fcList.Add(fp);
			}

            ((WindowsAdContextCollection)obj).members = fcList;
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
		protected WindowsAdContextCollection(SerializationInfo info, StreamingContext context) 
			// ReSharper restore UnusedParameter.Local
			: base(info, context)
		{
            // The key must match the one written in GetObjectData.
            this.members = (List<FilterContext>)info.GetValue(kMembersKey, typeof(List<FilterContext>));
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
