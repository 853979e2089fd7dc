/*
 * Keeps a list of FilterContext entries as a BaseCollection and converts it to and from the
 * untyped PelsaVel form through FilterHelper under kMembersKey. The copy constructor makes a deep
 * copy, building a new FilterContext for each entry. Clone builds a new list but reuses the same
 * FilterContext objects. Replacing the list through Members marks the collection dirty, while
 * editing the list in place does not.
 */
namespace MiteVex.GarlaTro.Messages.Collections
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	using MiteVex.Common;
	using MiteVex.Common.Util;
	using MiteVex.Common.Messages;

	[Serializable]
	public class EDirContextCollection : BaseCollection
	{
		#region private members
		/// <summary>
		/// This is a list of members that were 
		/// explicitly listed in the script
		/// </summary>
		private List<FilterContext> members;
		#endregion


		#region constructors

		public EDirContextCollection()
		{
			// Stamps this instance with its collection type tag.
			CollectionType = RegistrationFilterTags.kEDirContextIndex;
		}


		public EDirContextCollection(EDirContextCollection original) : base(original)
		{
			// cloneFilterContextList returns null for a null list, so an original with no members
			// yields a copy with a null field that Members fills lazily.
			this.members = FilterHelper.cloneFilterContextList(original.members);
		}
		#endregion


		public override int ClassSchemaRevision
		{
			get
			{
				return 1;
			}
		}

		#region public properties

		public List<FilterContext> Members
		{
			get
			{
				if( null == members )
				{
					members = new List<FilterContext>();
				}

				return members; 
			}
			set
			{
				// This compares references, so assigning the same list instance again does not
				// call SetDirty.
				if( members != value )
				{
					members = value;

					this.SetDirty();
				}
			}
		}

		#endregion


		#region public methods

		public override PelsaVel GetConfig()
		{
			PelsaVel message = new PelsaVel();
			PelsaVelDict properties = message.Data;
			
			// getFilterContextList drops null entries and returns null for a null field. A
			// collection whose Members was never read therefore stores null under kMembersKey.
			properties[ kMembersKey ] = FilterHelper.getFilterContextList( members );
			
			return message;
		}


		public override void SetConfig(PelsaVel rawConfig)
		{
			PelsaVelDict properties = rawConfig.Data;

			// Assigning through the property calls SetDirty whenever a new list reference arrives.
			// A missing or non-array property comes back as null, and Members later turns that
			// null into an empty list.
			Members = FilterHelper.setFilterContextList( properties, kMembersKey );
		}


		public override int Count()
		{
			// Reading through Members means a null field gives 0 instead of throwing, and an empty
			// list is created as a side effect.
			return Members.Count;
		}

		public override BaseCollection Clone()
		{
			// MemberwiseClone copies the base fields as well. The entries are then shared with
			// this instance, unlike the copy constructor, which builds new FilterContext objects.
			object copy = this.MemberwiseClone();

			List<FilterContext> membersCopy = new List<FilterContext>();
			// Iterating Members creates an empty list on this instance if the field was null.
			foreach(FilterContext member in Members)
			{
					membersCopy.Add( member );
			}
			
			// The copy gets the new list while this instance keeps the original list.
			((EDirContextCollection) copy).members = membersCopy;
			return (BaseCollection) copy;
		}

		#endregion

		#region ISerializable members

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		protected EDirContextCollection(SerializationInfo info, StreamingContext context)
			:					base(info, context)
		{
			// Reads the list under the same key that GetObjectData writes; a null list written
			// there comes back as null.
			members = (List<FilterContext>) info.GetValue( kMembersKey, typeof( List<FilterContext> ) );
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			
			info.AddValue( kMembersKey, members );
		}

		#endregion ISerializable members
	}
}
