/*
 * Holds a named, revisioned set of on/off file operation flags, plus who created and last changed
 * it and when, as a persistent object that tracks unsaved changes. Each property setter compares
 * the new value with the current one and calls the base SetDirty only when they differ, so
 * assigning the current value leaves the object unchanged. GetText turns the flags into a readable
 * summary, and ToMask folds them into a bit mask of WfsDriverOperations values; in both, each
 * "all" flag stands for the narrower flags it groups. The copy constructor assigns every field
 * from the original, and the serialization constructor and GetObjectData read and write named
 * entries after the base class handles its own state.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;

namespace MiteVex.GarlaTro.Messages {
  /// <summary>
  /// Data access object for LinuxFsOperationSet
  /// </summary>
  [Serializable()]
  public class LinuxFsOperationSet : PersistentBase, ISerializable {

    #region Construction

    #region ctor()
    /// <summary>
    /// Default Constructor
    /// </summary>
    public LinuxFsOperationSet() {
    }
    #endregion ctor()

    #region ctor(status)
    /// <summary>
    /// Constructor with an initial persistence status
    /// </summary>
    public LinuxFsOperationSet(PersistenceStatus status)
        : base(status) {
    }
    #endregion ctor(status)

    #region Copy-Ctor(original)
    /// <summary>
    /// Copy Constructor
    /// </summary>
    public LinuxFsOperationSet (LinuxFsOperationSet original)
        : base((PersistentBase)original) {
      // Fields are assigned directly, so no setter runs and SetDirty is not called here; any
      // persistence state comes from the base copy constructor. Every field is a value type or an
      // immutable string, so later changes to the original do not show up in the copy.
      this.lfsOpSetId           = original.lfsOpSetId;
      this.name                 = original.name;
      this.description          = original.description;
      this.createdBy            = original.createdBy;
      this.createdOn            = original.createdOn;
      this.modifiedBy           = original.modifiedBy;
      this.modifiedOn           = original.modifiedOn;
      this.revision             = original.revision;
      this.allOperation         = original.allOperation;
      this.allAccessOperation   = original.allAccessOperation;
      this.openOperation        = original.openOperation;
      this.createOperation      = original.createOperation;
      this.readOperation        = original.readOperation;
      this.writeOperation       = original.writeOperation;
      this.closeOperation       = original.closeOperation;
      this.deleteOperation      = original.deleteOperation;
      this.renameOperation      = original.renameOperation;
      this.allPropertyOperation = original.allPropertyOperation;
      this.allAttributeOperation = original.allAttributeOperation;
      this.allDaclOperation     = original.allDaclOperation;
      this.changeOwnerOperation = original.changeOwnerOperation;
      this.allSaclOperation     = original.allSaclOperation;
    }
    #endregion Copy-Ctor(original)
    #endregion Construction

    #region Properties
    #region ClassSchemaRevision
    /// <summary>
    /// A constant for this class's schema, separate from the Revision property, which is
    /// per-instance data.
    /// </summary>
    public override int ClassSchemaRevision {
      get { return 1; }
    }
    #endregion ClassSchemaRevision

    #region LfsOpSetId
    /// <summary>
    /// Starts at 0 and changes only through the setter, the copy constructor or deserialization.
    /// </summary>
    private int lfsOpSetId = 0;
    /// <summary>
    /// Property LfsOpSetId (int)
    /// </summary>
    public int LfsOpSetId {
      get {
        return this.lfsOpSetId; 
      }
      set {
        // Every setter in this class follows the same pattern: compare first, then assign and call
        // SetDirty, so assigning the current value does not mark the object as changed.
        if ( this.lfsOpSetId != value ) {
          this.lfsOpSetId = value;
          SetDirty();
        }
      }
    } // LfsOpSetId
    #endregion LfsOpSetId

    #region Name
    /// <summary>
    /// String fields start as String.Empty rather than null; a setter can still store null, and the
    /// string != operator handles null without throwing.
    /// </summary>
    private string name = String.Empty;
    /// <summary>
    /// Property Name (string)
    /// </summary>
    public string Name {
      get {
        return this.name; 
      }
      set {
        // String != compares by value using ordinal, case-sensitive rules, so a change in letter
        // case alone counts as a change and marks the object dirty.
        if ( this.name != value ) {
          this.name = value;
          SetDirty();
        }
      }
    } // Name
    #endregion Name

    #region Description
    private string description = String.Empty;
    /// <summary>
    /// Property Description (string)
    /// </summary>
    public string Description {
      get {
        return this.description; 
      }
      set {
        if ( this.description != value ) {
          this.description = value;
          SetDirty();
        }
      }
    } // Description
    #endregion Description

    #region CreatedBy
    private string createdBy = String.Empty;
    /// <summary>
    /// Property CreatedBy (string)
    /// </summary>
    public string CreatedBy {
      get {
        return this.createdBy; 
      }
      set {
        if ( this.createdBy != value ) {
          this.createdBy = value;
          SetDirty();
        }
      }
    } // CreatedBy
    #endregion CreatedBy

    #region CreatedOn
    /// <summary>
    /// DateTime != compares ticks only and ignores Kind, so assigning a value with the same ticks
    /// but a different Kind is treated as no change and the setter does not call SetDirty.
    /// </summary>
    private DateTime createdOn = DateTime.MinValue;
    /// <summary>
    /// Property CreatedOn (DateTime)
    /// </summary>
    public DateTime CreatedOn {
      get {
        return this.createdOn; 
      }
      set {
        if ( this.createdOn != value ) {
          this.createdOn = value;
          SetDirty();
        }
      }
    } // CreatedOn
    #endregion CreatedOn

    #region ModifiedBy
    private string modifiedBy = String.Empty;
    /// <summary>
    /// Property ModifiedBy (string)
    /// </summary>
    public string ModifiedBy {
      get {
        return this.modifiedBy; 
      }
      set {
        if ( this.modifiedBy != value ) {
          this.modifiedBy = value;
          SetDirty();
        }
      }
    } // ModifiedBy
    #endregion ModifiedBy

    #region ModifiedOn
    private DateTime modifiedOn = DateTime.MinValue;
    /// <summary>
    /// Property ModifiedOn (DateTime)
    /// </summary>
    public DateTime ModifiedOn {
      get {
        return this.modifiedOn; 
      }
      set {
        if ( this.modifiedOn != value ) {
          this.modifiedOn = value;
          SetDirty();
        }
      }
    } // ModifiedOn
    #endregion ModifiedOn

    #region Revision
    /// <summary>
    /// Starts at 1, not 0 like the id, and is kept per instance.
    /// </summary>
    private int revision = 1;
    /// <summary>
    /// Property Revision (int)
    /// </summary>
    public int Revision {
      get {
        return this.revision; 
      }
      set {
        if ( this.revision != value ) {
          this.revision = value;
          SetDirty();
        }
      }
    } // Revision
    #endregion Revision

    #region AllOperation
    /// <summary>
    /// The broadest flag. When it is set, GetText returns only "Everything" and ToMask adds every
    /// operation bit, whatever the other flags hold.
    /// </summary>
    private bool allOperation = false;
    /// <summary>
    /// Property AllOperation (bool)
    /// </summary>
    public bool AllOperation {
      get {
        return this.allOperation; 
      }
      set {
        if ( this.allOperation != value ) {
          this.allOperation = value;
          SetDirty();
        }
      }
    } // AllOperation
    #endregion AllOperation

    #region AllAccessOperation
    /// <summary>
    /// Stands for the seven access flags (open, create, read, write, close, delete, rename);
    /// GetText and ToMask treat it as if all seven were set.
    /// </summary>
    private bool allAccessOperation = false;
    /// <summary>
    /// Property AllAccessOperation (bool)
    /// </summary>
    public bool AllAccessOperation {
      get {
        return this.allAccessOperation; 
      }
      set {
        if ( this.allAccessOperation != value ) {
          this.allAccessOperation = value;
          SetDirty();
        }
      }
    } // AllAccessOperation
    #endregion AllAccessOperation

    #region OpenOperation
    private bool openOperation = false;
    /// <summary>
    /// Property OpenOperation (bool)
    /// </summary>
    public bool OpenOperation {
      get {
        return this.openOperation; 
      }
      set {
        if ( this.openOperation != value ) {
          this.openOperation = value;
          SetDirty();
        }
      }
    } // OpenOperation
    #endregion OpenOperation

    #region CreateOperation
    private bool createOperation = false;
    /// <summary>
    /// Property CreateOperation (bool)
    /// </summary>
    public bool CreateOperation {
      get {
        return this.createOperation; 
      }
      set {
        if ( this.createOperation != value ) {
          this.createOperation = value;
          SetDirty();
        }
      }
    } // CreateOperation
    #endregion CreateOperation

    #region ReadOperation
    private bool readOperation = false;
    /// <summary>
    /// Property ReadOperation (bool)
    /// </summary>
    public bool ReadOperation {
      get {
        return this.readOperation; 
      }
      set {
        if ( this.readOperation != value ) {
          this.readOperation = value;
          SetDirty();
        }
      }
    } // ReadOperation
    #endregion ReadOperation

    #region WriteOperation
    private bool writeOperation = false;
    /// <summary>
    /// Property WriteOperation (bool)
    /// </summary>
    public bool WriteOperation {
      get {
        return this.writeOperation; 
      }
      set {
        if ( this.writeOperation != value ) {
          this.writeOperation = value;
          SetDirty();
        }
      }
    } // WriteOperation
    #endregion WriteOperation

    #region CloseOperation
    private bool closeOperation = false;
    /// <summary>
    /// Property CloseOperation (bool)
    /// </summary>
    public bool CloseOperation {
      get {
        return this.closeOperation; 
      }
      set {
        if ( this.closeOperation != value ) {
          this.closeOperation = value;
          SetDirty();
        }
      }
    } // CloseOperation
    #endregion CloseOperation

    #region DeleteOperation
    private bool deleteOperation = false;
    /// <summary>
    /// Property DeleteOperation (bool)
    /// </summary>
    public bool DeleteOperation {
      get {
        return this.deleteOperation; 
      }
      set {
        if ( this.deleteOperation != value ) {
          this.deleteOperation = value;
          SetDirty();
        }
      }
    } // DeleteOperation
    #endregion DeleteOperation

    #region RenameOperation
    private bool renameOperation = false;
    /// <summary>
    /// Property RenameOperation (bool)
    /// </summary>
    public bool RenameOperation {
      get {
        return this.renameOperation; 
      }
      set {
        if ( this.renameOperation != value ) {
          this.renameOperation = value;
          SetDirty();
        }
      }
    } // RenameOperation
    #endregion RenameOperation

    #region AllPropertyOperation
    /// <summary>
    /// Stands for the four property-change flags (attributes, DACLs, owner, SACLs), the same way
    /// AllAccessOperation stands for the access flags.
    /// </summary>
    private bool allPropertyOperation = false;
    /// <summary>
    /// Property AllPropertyOperation (bool)
    /// </summary>
    public bool AllPropertyOperation {
      get {
        return this.allPropertyOperation; 
      }
      set {
        if ( this.AllPropertyOperation != value ) {
          this.allPropertyOperation = value;
          SetDirty();
        }
      }
    } // AllPropertyOperation
    #endregion AllPropertyOperation

    #region AllAttributeOperation
    private bool allAttributeOperation = false;
    /// <summary>
    /// Property AllAttributeOperation (bool)
    /// </summary>
    public bool AllAttributeOperation {
      get {
        return this.allAttributeOperation; 
      }
      set {
        if ( this.allAttributeOperation != value ) {
          this.allAttributeOperation = value;
          SetDirty();
        }
      }
    } // AllAttributeOperation
    #endregion AllAttributeOperation

    #region AllDaclOperation
    private bool allDaclOperation = false;
    /// <summary>
    /// Property AllDaclOperation (bool)
    /// </summary>
    public bool AllDaclOperation {
      get {
        return this.allDaclOperation; 
      }
      set {
        if ( this.allDaclOperation != value ) {
          this.allDaclOperation = value;
          SetDirty();
        }
      }
    } // AllDaclOperation
    #endregion AllDaclOperation

    #region ChangeOwnerOperation
    private bool changeOwnerOperation = false;
    /// <summary>
    /// Property ChangeOwnerOperation (bool)
    /// </summary>
    public bool ChangeOwnerOperation {
      get {
        return this.changeOwnerOperation; 
      }
      set {
        if ( this.changeOwnerOperation != value ) {
          this.changeOwnerOperation = value;
          SetDirty();
        }
      }
    } // ChangeOwnerOperation
    #endregion ChangeOwnerOperation

    #region AllSaclOperation
    private bool allSaclOperation = false;
    /// <summary>
    /// Property AllSaclOperation (bool)
    /// </summary>
    public bool AllSaclOperation {
      get {
        return this.allSaclOperation; 
      }
      set {
        if ( this.allSaclOperation != value ) {
          this.allSaclOperation = value;
          SetDirty();
        }
      }
    } // AllSaclOperation
    #endregion AllSaclOperation
    #endregion Properties

    #region Methods
    #region GetText
    /// <summary>
    /// Builds a one-line summary with an access part and a property-change part, joined by a padded
    /// "|". For example, with read, delete and AllPropertyOperation set, the result is "Access
    /// Operations: Read, Delete    |    All Property Changes". The listing order is fixed here and
    /// differs from the bit order in ToMask.
    /// </summary>
    public string GetText() {
      string inString = string.Empty;

      // When AllOperation is set no other flag is examined, so the whole text is just
      // "Everything".
      if (this.AllOperation) {
        inString = "Everything";
      }
      else {
        if (this.AllAccessOperation)  {
          // inString is still empty at this point, so += yields exactly this phrase.
          inString += "All Access Operations";
        }
        else {
          // count tracks how many names have been written so far, so that ", " is placed before
          // every name except the first.
          int count = 0;
          inString = "Access Operations: ";

          // Names appear in the fixed order Read, Write, Open, Close, Create, Delete, Rename,
          // regardless of the order in which the flags were set.
          if (this.readOperation) {
            count++;
            inString += "Read";
          }

          if (this.writeOperation) {
            if (count > 0) {
              inString += ", ";
            }
            count++;
            inString += "Write";
          }

          if (this.openOperation) {
            if (count > 0) {
              inString += ", ";
            }
            count++;
            inString += "Open";
          }

          if (this.closeOperation) {
            if (count > 0) {
              inString += ", ";
            }
            count++;
            inString += "Close";
          }

          if (this.CreateOperation) {
            if (count > 0) {
              inString += ", ";
            }
            count++;
            inString += "Create";
          }

          if (this.DeleteOperation) {
            if (count > 0) {
              inString += ", ";
            }
            count++;
            inString += "Delete";
          }

          if (this.RenameOperation) {
            if (count > 0) {
              inString += ", ";
            }
            count++;
            inString += "Rename";
          }

          // With no access flag set the section still appears, as "Access Operations: None".
          if (count == 0) {
            inString += "None";
          }
        }

        // The separator is added whichever branch ran above, so both parts always appear unless
        // AllOperation is set.
        inString += "    |    ";

        // One phrase replaces the list of four property flags, mirroring how AllAccessOperation
        // replaces the access list.
        if (this.AllPropertyOperation) {
          inString += "All Property Changes";
        }
        else {
          // A separate count for this part, so the first property name gets no leading comma even
          // when access names were already written.
          int count = 0;
          inString += "Property Changes: ";

          // Names here follow the order attributes, DACLs, owner, SACLs.
          if (this.AllAttributeOperation) {
            count++;
            inString += "All Attributes";
          }

          if (this.AllDaclOperation) {
            if (count > 0) {
              inString += ", ";
            }
            count++;
            inString += "All DACLs";
          }

          if (this.ChangeOwnerOperation) {
            if (count > 0) {
              inString += ", ";
            }
            count++;
            inString += "Owner";
          }

          if (this.AllSaclOperation) {
            if (count > 0) {
              inString += ", ";
            }
            count++;
            inString += "All SACLs";
          }

          // For example, with no flag set at all, the method returns "Access Operations: None    |
          // Property Changes: None".
          if (count == 0) {
            inString += "None";
          }
        }
      }

      return inString;
    }
    #endregion GetText

    #region ToMask
    /// <summary>
    /// ORs one WfsDriverOperations bit for each individual flag, then ORs the whole group for each
    /// "all" flag. Because OR is idempotent, a bit set both individually and through a group
    /// appears once, and the result depends only on which flags are set, not on this order. For
    /// example, readOperation plus allPropertyOperation gives the read bit together with the
    /// attribute, DACL, owner and SACL bits.
    /// </summary>
    public uint ToMask() {
      // Stays 0 when no flag is set, so an empty set yields an empty mask.
      uint returnVal = 0;

      if (this.openOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kOpenOperation;
      }

      if (this.createOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kCreateOperation;
      }

      if (this.readOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kReadOperation;
      }

      if (this.writeOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kWriteOperation;
      }

      if (this.closeOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kCloseOperation;
      }

      if (this.deleteOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kDeleteOperation;
      }

      if (this.renameOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kRenameOperation;
      }

      if (this.allAttributeOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kAllAttributeOperation;
      }

      if (this.allDaclOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kAllDaclOperation;
      }

      if (this.changeOwnerOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kChangeOwnerOperation;
      }

      if (this.allSaclOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kAllSaclOperation;
      }

      // Adds the same seven bits as the individual access flags above, so this flag gives the same
      // mask as setting those seven.
      if (this.allAccessOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kOpenOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kCreateOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kReadOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kWriteOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kCloseOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kDeleteOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kRenameOperation;
      }

      // Adds the same four bits as the individual property flags above.
      if (this.allPropertyOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kAllAttributeOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kAllDaclOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kChangeOwnerOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kAllSaclOperation;
      }

      // The union of both groups, so AllOperation gives the same mask as setting
      // AllAccessOperation and AllPropertyOperation together.
      if (this.allOperation) {
        returnVal |= (uint)Enumerations.WfsDriverOperations.kOpenOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kCreateOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kReadOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kWriteOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kCloseOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kDeleteOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kRenameOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kAllAttributeOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kAllDaclOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kChangeOwnerOperation;
        returnVal |= (uint)Enumerations.WfsDriverOperations.kAllSaclOperation;
      }

      return returnVal;
    }
    #endregion ToMask

    #region ClearFlags
    /// <summary>
    /// Writes the fields directly, skipping the per-property comparisons, then calls SetDirty once.
    /// The object is marked dirty even if every flag was already false. The id, name, description,
    /// audit fields and Revision are left unchanged.
    /// </summary>
    public void ClearFlags() {
        this.allOperation         = false;
        this.allAccessOperation   = false;
        this.openOperation        = false;
        this.createOperation      = false;
        this.readOperation        = false;
        this.writeOperation       = false;
        this.closeOperation       = false;
        this.deleteOperation      = false;
        this.renameOperation      = false;
        this.allPropertyOperation = false;
        this.allAttributeOperation = false;
        this.allDaclOperation     = false;
        this.changeOwnerOperation = false;
        this.allSaclOperation     = false;

        SetDirty();
    }
    #endregion ClearFlags
    #endregion Methods

    #region Serialization
    #region Deserialization Constructor
    // This constructor is required for deserialization when implementing
    // the ISerializable interface.
    [SecurityPermissionAttribute (SecurityAction.Demand, SerializationFormatter=true)]
    protected LinuxFsOperationSet (SerializationInfo info, StreamingContext context) 
      : base(info, context) {
      // Each entry is read by the name GetObjectData writes; SerializationInfo throws when a name
      // is missing, so renaming a key on only one side breaks reading streams written by the
      // other.
      lfsOpSetId            = info.GetInt32("lfsOpSetId");
      name                  = info.GetString("name");
      description           = info.GetString("description");
      createdBy             = info.GetString("createdBy");
      createdOn             = info.GetDateTime("createdOn");
      modifiedBy            = info.GetString("modifiedBy");
      modifiedOn            = info.GetDateTime("modifiedOn");

      allOperation          = info.GetBoolean("allOperation");
      allAccessOperation    = info.GetBoolean("allAccessOperation");
      openOperation         = info.GetBoolean("openOperation");
      createOperation       = info.GetBoolean("createOperation");
      readOperation         = info.GetBoolean("readOperation");
      writeOperation        = info.GetBoolean("writeOperation");
      closeOperation        = info.GetBoolean("closeOperation");
      deleteOperation       = info.GetBoolean("deleteOperation");
      renameOperation       = info.GetBoolean("renameOperation");
      allPropertyOperation  = info.GetBoolean("allPropertyOperation");
      allAttributeOperation = info.GetBoolean("allAttributeOperation");
      allDaclOperation      = info.GetBoolean("allDaclOperation");
      changeOwnerOperation  = info.GetBoolean("changeOwnerOperation");
      allSaclOperation      = info.GetBoolean("allSaclOperation");
    }
    #endregion Deserialization Constructor

    #region ISerializable Implementation
    /// <summary>
    /// This function is called when serialization takes place
    /// </summary>
    /// <param name="info">Entry metadata in stream</param>
    /// <param name="context">Stream context block</param>
    [SecurityPermissionAttribute (SecurityAction.Demand, SerializationFormatter=true)]
    public override void GetObjectData (SerializationInfo info, StreamingContext context) {
      // Base state is written first, matching the deserialization constructor, which calls the
      // base constructor before reading these entries.
      base.GetObjectData(info, context);
      // Keys are the field names and must stay identical to the names read in the deserialization
      // constructor.
      info.AddValue("lfsOpSetId",         lfsOpSetId);
      info.AddValue("name",               name);
      info.AddValue("description",        description);
      info.AddValue("createdBy",          createdBy);
      info.AddValue("createdOn",          createdOn);
      info.AddValue("modifiedBy",         modifiedBy);
      info.AddValue("modifiedOn",         modifiedOn);
      info.AddValue("allOperation",       allOperation);
      info.AddValue("allAccessOperation", allAccessOperation);
      info.AddValue("openOperation",      openOperation);
      info.AddValue("createOperation",    createOperation);
      info.AddValue("readOperation",      readOperation);
      info.AddValue("writeOperation",     writeOperation);
      info.AddValue("closeOperation",     closeOperation);
      info.AddValue("deleteOperation",    deleteOperation);
      info.AddValue("renameOperation",    renameOperation);
      info.AddValue("allPropertyOperation", allPropertyOperation);
      info.AddValue("allAttributeOperation",allAttributeOperation);
      info.AddValue("allDaclOperation",   allDaclOperation);
      info.AddValue("changeOwnerOperation",changeOwnerOperation);
      info.AddValue("allSaclOperation",   allSaclOperation);
    }
    #endregion ISerializable Implementation
    #endregion Serialization
  }
}
