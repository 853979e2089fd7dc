/*
 * Keeps a set of strings as a BaseCollection in a StringCollection and converts them to and from a
 * PelsaVelArray under kMembersKey. The copy constructor and Clone both build a new
 * StringCollection holding the same strings. Members creates the collection on first read.
 * Replacing it through the setter calls SetDirty only when the reference changes.
 */
namespace MiteVex.GarlaTro.Messages.Collections
{
	using System;
	using System.Collections.Specialized;
	using System.Security.Permissions;
	using System.Runtime.Serialization;

	using MiteVex.Common;
	using MiteVex.Common.Util;
	using MiteVex.Common.Messages;

	[Serializable]
	public class EDirObjectCollection : BaseCollection
	{
		#region private members
		/// <summary>
		/// This is a list of members that were 
		/// explicitly listed in the script
		/// </summary>
		private StringCollection members;
		#endregion


		#region constructors

		public EDirObjectCollection()
		{
			// Stamps this instance with its collection type tag.
			CollectionType = RegistrationFilterTags.kEDirObjectIndex;
		}


		public EDirObjectCollection( EDirObjectCollection original ) : base( original )
		{
			if( null != original.members )
			{
				// A null source list is left null here rather than cloned; Members fills it in on
				// first read.
				this.members = StringUtil.CloneStringCollection( original.members );
			}
		}


		public override int ClassSchemaRevision
		{
			get
			{
				return 1;
			}
		}


		#endregion

		#region public properties

		public StringCollection Members
		{
			get
			{
				if( null == members )
				{
					members = new StringCollection();
				}

				return members; 
			}
			set
			{
				// Reference comparison: reassigning the current instance does not mark the
				// collection dirty, and adding strings in place never does.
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
			
			// The raw field is passed, so a collection whose Members was never read hands null to
			// FromStringCollection.
			properties[ kMembersKey ] = PelsaVelArray.FromStringCollection( members );
			
			return message;
		}


		public override void SetConfig(PelsaVel rawConfig)
		{
			PelsaVelDict properties = rawConfig.Data;
			PelsaVelArray untypedArray;

			// The cast throws if the key holds any type other than an PelsaVelArray.
			untypedArray = (PelsaVelArray) properties[ kMembersKey ];
			// The field is assigned directly here, not through the Members setter.
			members = PelsaVelArray.ToStringCollection( untypedArray );
		}

			
		public override int Count()
		{
			// Counting through Members returns 0 for a null field and creates an empty collection
			// on this instance.
			return Members.Count;
		}

		public override BaseCollection Clone()
		{
			// MemberwiseClone copies base state too; the members field is then replaced so that
			// adding to one collection does not affect the other.
			object copy = this.MemberwiseClone();

			StringCollection membersCopy = new StringCollection();
			// The null check guards the whole loop, so a null field yields an empty copy rather
			// than a null one.
			if( null != members )
			foreach(string member in members)
			{
				membersCopy.Add( member );
			}
			
			// The new list is assigned to the copy, so the copy no longer shares the list.
			((EDirObjectCollection) copy).members = membersCopy;
			return (BaseCollection) copy;
		}

		#endregion

		#region ISerializable members

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		protected EDirObjectCollection(SerializationInfo info, StreamingContext context)
			:					base(info, context)
		{
			// A null collection written by GetObjectData is read back as null.
			members = (StringCollection) info.GetValue( kMembersKey, typeof( StringCollection ) );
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
