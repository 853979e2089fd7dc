using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;
using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// A WindowsFsOperationSet is a filter that is applied to a WindowsFsPathFilter
	/// object.
	/// </summary>
	[Serializable()]
	[Obsolete]
	public class WindowsFsOperationSet : PersistentBase, ISerializable
	{
		#region private fields

		private int wfsOpSetId;
		/// <summary>
		/// Strings start as empty rather than null, and dates start at DateTime.MinValue, which
		/// stands for "not set".
		/// </summary>
		private string name = string.Empty;
		private string description = string.Empty;
		private string createdBy = string.Empty;
		private DateTime createdOn = DateTime.MinValue;
		private string modifiedBy = string.Empty;
		private DateTime modifiedOn = DateTime.MinValue;
		/// <summary>
		/// The revision starts at 1, and it is copied in the cloning constructor. GetObjectData
		/// does not write it, so after deserialization it keeps this initial value.
		/// </summary>
		private int revision = 1;

		private bool allOperation;
		private bool allAccessOperation;
		private bool openOperation;
		private bool createOperation;
		private bool readOperation;
		private bool writeOperation;
		private bool closeOperation;
		private bool deleteOperation;
		private bool renameOperation;
		private bool allPropertyOperation;
		private bool allAttributeOperation;
		private bool allDaclOperation;
		private bool changeOwnerOperation;
		private bool allSaclOperation;
		#endregion

		#region constructors

		/// <summary>
		/// Creates empty WindowsFsOperationSet.
		/// </summary>
		public WindowsFsOperationSet()
		{

		}

		/// <summary>
		/// Create a WindowsFsOperationSet with the specified PersistenceStatus.
		/// </summary>
		/// <param name="status">The status.</param>
		public WindowsFsOperationSet(PersistenceStatus status) : base(status)
		{

		}

		/// <summary>
		/// Clone an existing WindowsFsOperationSet.
		/// </summary>
		/// <param name="original">The original WindowsFsOpSet to clone.</param>
		public WindowsFsOperationSet(WindowsFsOperationSet original) : base(original)
		{
			this.wfsOpSetId = original.wfsOpSetId;
			this.name = original.name;
			this.description = original.description;
			this.createdBy = original.createdBy;
			this.createdOn = original.createdOn;
			this.modifiedBy = original.modifiedBy;
			this.modifiedOn = original.modifiedOn;
			this.revision = original.revision;
			this.allOperation = original.allOperation;
			this.allAccessOperation = original.allAccessOperation;
			this.openOperation = original.openOperation;
			this.createOperation = original.createOperation;
			this.readOperation = original.readOperation;
			this.writeOperation = original.writeOperation;
			this.closeOperation = original.closeOperation;
			this.deleteOperation = original.deleteOperation;
			this.renameOperation = original.renameOperation;
			this.allPropertyOperation = original.allPropertyOperation;
			this.allAttributeOperation = original.allAttributeOperation;
			this.allDaclOperation = original.allDaclOperation;
			this.changeOwnerOperation = original.changeOwnerOperation;
			this.allSaclOperation = original.allSaclOperation;
		}
		#endregion

		#region properties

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
		/// The database id for the operation set, calling code should not
		/// attempt to use or set this field.
		/// </summary>
		public int WfsOpSetId
		{
			get
			{
				return wfsOpSetId;
			}

			set
			{
				// The dirty flag is set only when the value actually changes, so assigning the
				// same value leaves the object clean. The other setters follow the same pattern.
				if(wfsOpSetId != value)
				{
					wfsOpSetId = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the name.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}

			set
			{
				if(name != value)
				{
					name = value;
					this.SetDirty();
				}
			}
		}
		
		/// <summary>
		/// Gets/Sets the description.
		/// </summary>
		public string Description
		{
			get
			{
				return this.description;
			}

			set
			{
				if(description != value)
				{
					description = value;
					this.SetDirty();
				}
			}
		}
		
		/// <summary>
		/// Gets/Sets who created this item.
		/// </summary>
		public string CreatedBy
		{
			get
			{
				return createdBy;
			}

			set
			{
				if(createdBy != value)
				{
					createdBy = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// The Date/Time this item was created on.
		/// </summary>
		public System.DateTime CreatedOn
		{
			get
			{
				return createdOn;
			}

			set
			{
				if(createdOn != value)
				{
					createdOn = value;
					this.SetDirty();
				}
			}
		}
		
		/// <summary>
		/// Gets/Sets who last modified this item.
		/// </summary>
		public string ModifiedBy
		{
			get
			{
				return modifiedBy;
			}

			set
			{
				if(modifiedBy != value)
				{
					modifiedBy = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// The Date/Time this item was modified on.
		/// </summary>
		public System.DateTime ModifiedOn
		{
			get
			{
				return modifiedOn;
			}

			set
			{
				if(modifiedOn != value)
				{
					modifiedOn = value;
					this.SetDirty();
				}
			}
		}
		
		/// <summary>
		/// Gets/Sets the revision of this item.
		/// </summary>
		public int Revision
		{
			get
			{
				return revision;
			}

			set
			{
				if(revision != value)
				{
					revision = value;
					this.SetDirty();
				}
			}
		}

		#region Operation Properties

		/// <summary>
		/// Gets/Sets the AllOperation bit in this object.
		/// </summary>
		public bool AllOperation
		{
			get
			{
				return allOperation;
			}

			set
			{
				if(allOperation != value)
				{
					allOperation = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the AllAccessOperation bit in this object.
		/// </summary>
		public bool AllAccessOperation
		{
			get
			{
				return allAccessOperation;
			}

			set
			{
				if(allAccessOperation != value)
				{
					allAccessOperation = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the OpenOperation bit in this object.
		/// </summary>
		public bool OpenOperation
		{
			get
			{
				return openOperation;
			}

			set
			{
				if(openOperation != value)
				{
					openOperation = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the CreateOperation bit in this object.
		/// </summary>
		public bool CreateOperation
		{
			get
			{
				return createOperation;
			}

			set
			{
				if(createOperation != value)
				{
					createOperation = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the ReadOperation bit in this object.
		/// </summary>
		public bool ReadOperation
		{
			get
			{
				return readOperation;
			}

			set
			{
				if(readOperation != value)
				{
					readOperation = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the WriteOperation bit in this object.
		/// </summary>
		public bool WriteOperation
		{
			get
			{
				return writeOperation;
			}

			set
			{
				if(writeOperation != value)
				{
					writeOperation = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the CloseOperation bit in this object.
		/// </summary>
		public bool CloseOperation
		{
			get
			{
				return closeOperation;
			}

			set
			{
				if(closeOperation != value)
				{
					closeOperation = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the DeleteOperation bit in this object.
		/// </summary>
		public bool DeleteOperation
		{
			get
			{
				return deleteOperation;
			}

			set
			{
				if(deleteOperation != value)
				{
					deleteOperation = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the RenameOperation bit in this object.
		/// </summary>
		public bool RenameOperation
		{
			get
			{
				return renameOperation;
			}

			set
			{
				if(renameOperation != value)
				{
					renameOperation = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the AllPropertyOperation bit in this object.
		/// </summary>
		public bool AllPropertyOperation
		{
			get
			{
				return allPropertyOperation;
			}

			set
			{
				// This compares through the property getter, which returns the same field, so the
				// behaviour matches the other setters.
				if(AllPropertyOperation != value)
				{
					allPropertyOperation = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the AllAttributeOperation bit in this object.
		/// </summary>
		public bool AllAttributeOperation
		{
			get
			{
				return allAttributeOperation;
			}

			set
			{
				if(allAttributeOperation != value)
				{
					allAttributeOperation = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the AllDaclOperation bit in this object.
		/// </summary>
		public bool AllDaclOperation
		{
			get
			{
				return allDaclOperation;
			}

			set
			{
				if(allDaclOperation != value)
				{
					allDaclOperation = value;
					this.SetDirty();
				}
			}
		}
		/// <summary>
		/// Gets/Sets the ChangeOwnerOperation bit in this object.
		/// </summary>
		public bool ChangeOwnerOperation
		{
			get
			{
				return changeOwnerOperation;
			}

			set
			{
				if(changeOwnerOperation != value)
				{
					changeOwnerOperation = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the AllSaclOperation bit in this object.
		/// </summary>
		public bool AllSaclOperation
		{
			get
			{
				return allSaclOperation;
			}

			set
			{
				if(allSaclOperation != value)
				{
					allSaclOperation = value;
					this.SetDirty();
				}
			}
		}
		#endregion

		#endregion

		#region methods

		/// <summary>
		/// Get a description of permissions granted by this WindowsFsOperationSet.
		/// </summary>
		/// <returns>A string describing the permissions.</returns>
		public string GetText()
		{
			// AllOperation short-circuits everything else, giving the single word "Everything".
			// Otherwise the text has two halves, access and property, separated by a bar.
			string retVal = string.Empty;

			if(this.AllOperation)
			{
				retVal = "Everything";
			}
			else
			{
				if(this.AllAccessOperation)
				{
					retVal += "All Access Operations";
				}
				else
				{
					// opCount only controls comma placement and the "None" fallback. For example,
					// read and delete give "Access Operations: Read, Delete".
					int opCount = 0;
					retVal = "Access Operations: ";

					if(readOperation)
					{
						opCount++;
						retVal += "Read";
					}

					if(writeOperation)
					{
						if(opCount > 0)
						{
							retVal += ", ";
						}

						opCount++;
						retVal += "Write";
					}

					if(openOperation)
					{
						if(opCount > 0)
						{
							retVal += ", ";
						}

						opCount++;
						retVal += "Open";
					}

					if(closeOperation)
					{
						if(opCount > 0)
						{
							retVal += ", ";
						}

						opCount++;
						retVal += "Close";
					}

					if(this.CreateOperation)
					{
						if(opCount > 0)
						{
							retVal += ", ";
						}

						opCount++;
						retVal += "Create";
					}

					if(this.DeleteOperation)
					{
						if(opCount > 0)
						{
							retVal += ", ";
						}

						opCount++;
						retVal += "Delete";
					}

					if(this.RenameOperation)
					{
						if(opCount > 0)
						{
							retVal += ", ";
						}

						opCount++;
						retVal += "Rename";
					}

					if(opCount == 0)
					{
						retVal += "None";
					}
				}

				// AllAccessOperation suppresses the individual access names, but the property half
				// is still built. For example, "All Access Operations    |    Property Changes:
				// Owner".
				retVal += "    |    ";

				if(AllPropertyOperation)
				{
					retVal += "All Property Changes";
				}
				else
				{
					int propCount = 0;
					retVal += "Property Changes: ";

					if(this.AllAttributeOperation)
					{
						propCount++;
						retVal += "All Attributes";
					}

					if(this.AllDaclOperation)
					{
						if(propCount > 0)
						{
							retVal += ", ";
						}

						propCount++;
						retVal += "All DACLs";
					}

					if(this.ChangeOwnerOperation)
					{
						if(propCount > 0)
						{
							retVal += ", ";
						}

						propCount++;
						retVal += "Owner";
					}

					if(this.AllSaclOperation)
					{
						if(propCount > 0)
						{
							retVal += ", ";
						}

						propCount++;
						retVal += "All SACLs";
					}

					if(propCount == 0)
					{
						retVal += "None";
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Calculate the jests mask for this WindowsFsOperationSet.
		/// </summary>
		/// <returns>The JEST's mask.</returns>
		public uint ToMask()
		{
			// The mask starts at zero, so an empty set returns 0. Individual flags are ORed in
			// first, and the broader flags below add their groups on top; nothing is ever removed.
			uint retVal = 0;

			if(openOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kOpenOperation;
			}

			if(createOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kCreateOperation;
			}

			if(readOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kReadOperation;
			}

			if(writeOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kWriteOperation;
			}
			
			if(closeOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kCloseOperation;
			}

			if(deleteOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kDeleteOperation;
			}

			if(renameOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kRenameOperation;
			}

			if(allAttributeOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kAllAttributeOperation;
			}

			if(allDaclOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kAllDaclOperation;
			}

			if(changeOwnerOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kChangeOwnerOperation;
			}
			
			if(allSaclOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kAllSaclOperation;
			}

			// AllAccessOperation covers the seven access bits: open, create, read, write, close,
			// delete and rename.
			if(allAccessOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kOpenOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kCreateOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kReadOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kWriteOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kCloseOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kDeleteOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kRenameOperation;
			}

			// AllPropertyOperation covers the four change bits: attribute, DACL, owner and SACL.
			if(allPropertyOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kAllAttributeOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kAllDaclOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kChangeOwnerOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kAllSaclOperation;
			}

			// AllOperation is the union of both groups, all eleven bits.
			if(allOperation)
			{
				retVal |= (uint)Enumerations.WfsDriverOperations.kOpenOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kCreateOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kReadOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kWriteOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kCloseOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kDeleteOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kRenameOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kAllAttributeOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kAllDaclOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kChangeOwnerOperation;
				retVal |= (uint)Enumerations.WfsDriverOperations.kAllSaclOperation;
			}
			return retVal;
		}

		/// <summary>
		/// Clears the values of this filter.
		/// </summary>
		public void ClearFlags()
		{
			this.allOperation = false;
			this.allAccessOperation = false;
			this.openOperation = false;
			this.createOperation = false;
			this.readOperation = false;
			this.writeOperation = false;
			this.closeOperation = false;
			this.deleteOperation = false;
			this.renameOperation = false;
			this.allPropertyOperation = false;
			this.allAttributeOperation = false;
			this.allDaclOperation = false;
			this.changeOwnerOperation = false;
			this.allSaclOperation = false;
			// The dirty flag is set unconditionally, even when every flag was already false.
			this.SetDirty();
		}

		#region Serialization support

		/// <summary>
		/// Creates a new WindowsFsOperationSet based on the serialized data specified.
		/// </summary>
		/// <param name="info">The SerializationInfo containing the serialized data.</param>
		/// <param name="context">The StreamingContext for this serialization.</param>
		/// <remarks>This method is an implemenation of the ISerializable interface which
		/// allows this type to be deserialized by the .NET framework.</remarks>
		[SecurityPermission(SecurityAction.Demand,SerializationFormatter = true)]
		protected WindowsFsOperationSet(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{
			// The keys read here must match those written in GetObjectData. Revision is written by
			// neither, so it is not round-tripped.
			this.wfsOpSetId = info.GetInt32("wfsOpSetId");
			this.name = info.GetString("name");
			this.description = info.GetString("description");
			this.createdBy = info.GetString("createdBy");
			this.createdOn = info.GetDateTime("createdOn");
			this.modifiedBy = info.GetString("modifiedBy");
			this.modifiedOn = info.GetDateTime("modifiedOn");

			this.allOperation = info.GetBoolean("allOperation");
			this.allAccessOperation = info.GetBoolean("allAccessOperation");
			this.openOperation = info.GetBoolean("openOperation");
			this.createOperation = info.GetBoolean("createOperation");
			this.readOperation = info.GetBoolean("readOperation");
			this.writeOperation = info.GetBoolean("writeOperation");
			this.closeOperation = info.GetBoolean("closeOperation");
			this.deleteOperation = info.GetBoolean("deleteOperation");
			this.renameOperation = info.GetBoolean("renameOperation");
			this.allPropertyOperation = info.GetBoolean("allPropertyOperation");
			this.allAttributeOperation = info.GetBoolean("allAttributeOperation");
			this.allDaclOperation = info.GetBoolean("allDaclOperation");
			this.changeOwnerOperation = info.GetBoolean("changeOwnerOperation");
			this.allSaclOperation = info.GetBoolean("allSaclOperation");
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

			info.AddValue("wfsOpSetId", wfsOpSetId);
			info.AddValue("name", name);
			info.AddValue("description", description);
			info.AddValue("createdBy", createdBy);
			info.AddValue("createdOn", createdOn);
			info.AddValue("modifiedBy", modifiedBy);
			info.AddValue("modifiedOn", modifiedOn);

			info.AddValue("allOperation", allOperation);
			info.AddValue("allAccessOperation", allAccessOperation);
			info.AddValue("openOperation", openOperation);
			info.AddValue("createOperation", createOperation);
			info.AddValue("readOperation", readOperation);
			info.AddValue("writeOperation", writeOperation);
			info.AddValue("closeOperation", closeOperation);
			info.AddValue("deleteOperation", deleteOperation);
			info.AddValue("renameOperation", renameOperation);
			info.AddValue("allPropertyOperation", allPropertyOperation);
			info.AddValue("allAttributeOperation", allAttributeOperation);
			info.AddValue("allDaclOperation", allDaclOperation);
			info.AddValue("changeOwnerOperation", changeOwnerOperation);
			info.AddValue("allSaclOperation", allSaclOperation);
		}
		#endregion Serialization Support
		#endregion
	}
}
