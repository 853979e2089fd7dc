/*
 * Abstract serializable base for collections that carries their identity and audit metadata: id,
 * Guid, type, name, description, creator, modifier, both timestamps and a revision number. Every
 * property setter ignores a value equal to the current one and otherwise stores it and calls
 * SetDirty. Construction copies or restores the fields directly, so neither the copy constructor
 * nor deserialization calls SetDirty. Subclasses supply their contents through Clone, Count and
 * the GetConfig/SetConfig pair.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages.Collections
{
	[Serializable]
	public abstract class BaseCollection : PersistentBase, ISerializable
	{
		// members
		protected const string kMembersKey = "members";


		int collectionId;
		Guid guid = Guid.Empty;
		int collectionType;
		string name = string.Empty;
		string description = string.Empty;
		string createdBy = string.Empty;
		DateTime createdOn = DateTime.MinValue;
		string modifiedBy = string.Empty;
		DateTime modifiedOn = DateTime.MinValue;
		/// <summary>
		/// New instances start at revision 1; the copy and deserialization constructors overwrite
		/// it.
		/// </summary>
		int revision = 1;

		public BaseCollection() : base()
		{
			// Assigned through the property rather than the field, so the new value differs from
			// the Guid.Empty default and SetDirty runs for every freshly built collection.
			Guid = Guid.NewGuid();
		}
		public BaseCollection(BaseCollection original): base(original)
		{
			// Fields are copied directly, so the copy gets the same Guid as the original and no
			// SetDirty call is made.
			collectionId       = original.collectionId;
			guid               = original.guid;
			collectionType     = original.collectionType;
			name               = original.name;
			description        = original.description;
			createdBy          = original.createdBy;
			createdOn          = original.createdOn;
			modifiedBy         = original.modifiedBy;
			modifiedOn         = original.modifiedOn;
			revision           = original.revision;
		}

		/// <summary>
		/// subclasses must override to return appropriately typed clone
		/// </summary>
		abstract public BaseCollection Clone();

		public int CollectionId 
		{
			get {return collectionId;}
			// This guard is shared by every setter below: assigning 5 over 5 does nothing, while
			// assigning 6 over 5 stores it and marks the object dirty.
			set {if (collectionId != value) {collectionId = value; SetDirty();}}
		}
		public Guid Guid 
		{
			get {return(guid);}
			set {if (guid != value) {guid = value; SetDirty();}}
		}
		public int CollectionType 
		{
			get {return collectionType;}
			set {if (collectionType != value) {collectionType = value; SetDirty();}}
		}
		public string Name 
		{
			get {return name;}
			// String comparison is by value here, so null and the empty default count as different
			// values.
			set {if (name != value) {name = value; SetDirty();}}
		}
		public string Description 
		{
			get {return description;}
			set {if (description != value) {description = value; SetDirty();}}
		}
		public string CreatedBy 
		{
			get {return createdBy;}
			set {if (createdBy != value) {createdBy = value; SetDirty();}}
		}
		public DateTime CreatedOn 
		{
			get {return createdOn;}
			set {if (createdOn != value) {createdOn = value; SetDirty();}}
		}
		public string ModifiedBy 
		{
			get {return modifiedBy;}
			set {if (modifiedBy != value) {modifiedBy = value; SetDirty();}}
		}
		public DateTime ModifiedOn 
		{
			get {return modifiedOn;}
			set {if (modifiedOn != value) {modifiedOn = value; SetDirty();}}
		}


		public int Revision 
		{
			get {return revision;}
			set {if (revision != value) {revision = value; SetDirty();}}
		}

		public abstract PelsaVel GetConfig();
		public abstract void SetConfig(PelsaVel rawConfig);

		public abstract int Count();


		#region ISerializable members

		/// <summary>
		/// Keys must match the names written in GetObjectData; a missing key makes
		/// SerializationInfo throw SerializationException, so renaming one breaks previously
		/// serialized data.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected BaseCollection(SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			collectionId   =
				info.GetInt32("collectionId");
			guid =
				(Guid)info.GetValue("guid", typeof(Guid));
			collectionType =
				info.GetInt32("collectionType");
			name           =
				info.GetString("name");
			description    =
				info.GetString("description");
			createdBy      =
				info.GetString("createdBy");
			createdOn      =
				info.GetDateTime("createdOn");
			modifiedBy     =
				info.GetString("modifiedBy");
			modifiedOn     =
				info.GetDateTime("modifiedOn");
			revision     =
				info.GetInt32("revision");
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{
			// Base data is written first under its own keys, mirroring the base(info, context)
			// call in the restoring constructor.
			base.GetObjectData(info, context);
			info.AddValue("collectionId",   collectionId);
			info.AddValue("guid",           guid);
			info.AddValue("collectionType", collectionType);
			info.AddValue("name",           name);
			info.AddValue("description",    description);
			info.AddValue("createdBy",      createdBy);
			info.AddValue("createdOn",      createdOn);
			info.AddValue("modifiedBy",     modifiedBy);
			info.AddValue("modifiedOn",     modifiedOn);
			info.AddValue("revision",       revision);
		}
		#endregion

	}

}
