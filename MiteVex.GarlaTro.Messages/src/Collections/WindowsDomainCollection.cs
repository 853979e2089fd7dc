using System;
using System.IO;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Security.Permissions;

using MiteVex.Common.Messages;
using MiteVex.Common.Util;

namespace MiteVex.GarlaTro.Messages.Collections  {
  /// <summary>
  /// Summary description for WindowsDomainCollection.
  /// </summary>
  [Serializable()]
  public class WindowsDomainCollection : BaseCollection {
    #region Data
    /// <summary>
    /// Left null until Members is read or a config or stream fills it; Count and Clone accept null,
    /// and GetConfig passes it on as is.
    /// </summary>
    private StringCollection members;
    #endregion Data

    #region Construction
    #region ctor()
    /// <summary>
    /// Default Constructor
    /// Initializes all data members
    /// </summary>
    public WindowsDomainCollection() {
      // The collection type is set here only; the deserialization and copy constructors rely on
      // the base to carry it.
      CollectionType = RegistrationFilterTags.kWindowsDomainIndex;
    }
    #endregion ctor()

    #region Clone (IClonable) 
    /// <summary>
    /// Clone the instance
    /// </summary>
    /// <returns>New copy of the original instance</returns>
    public override BaseCollection Clone() {
      // MemberwiseClone copies the base fields and the type, but the clone would share the same
      // StringCollection without the step below.
      WindowsDomainCollection obj = (WindowsDomainCollection) MemberwiseClone();

      // deep copy reference types
      if (members != null) {
        // A new list with the same strings, so adding to or removing from the clone leaves the
        // original untouched; a null list stays null in the clone.
        StringCollection lMembersCopy = new StringCollection();
        foreach (string str in members) 
          lMembersCopy.Add(str);
        obj.members = lMembersCopy;
      }
      
      return obj;
    }
    #endregion Clone (IClonable) 
 
    #region Copy-Ctor(original)
    /// <summary>
    /// Copy Constructor
    /// Copies the values from an original instance to this instance
    /// </summary>
    /// <param name="original">Instance of WindowsDomainCollection to copy values from</param>
    public WindowsDomainCollection(WindowsDomainCollection original)
        : base(original) {
      // A null list in the original stays null here, so Count is 0 and the getter makes a new one
      // on first use.
      if (original.members != null)  
        members = StringUtil.CloneStringCollection(original.members);
    }
    #endregion Copy-Ctor(original)
    #endregion Construction

    #region Properties
    #region ClassSchemaRevision
    /// <summary>
    /// Gets the revision of the schema for the current class
    /// </summary>
    public override int ClassSchemaRevision {
      get { return 1; }
    }
    #endregion ClassSchemaRevision

    #region Members
    /// <summary>
    /// Gets or sets the list of domains in the collection
    /// </summary>
    public StringCollection Members {
      // Reading Members on an empty instance creates the list without calling SetDirty, so a read
      // never marks the object changed.
      get { 
        if (members == null)
            members = new StringCollection();
        return members; 
      }
      set {
        // Reference comparison: assigning the same list is not a change, while changes made to the
        // list's contents never mark the object dirty.
        if( members != value ) {
          members = value;
          SetDirty();
        }
      }
    }
    #endregion Members
    #endregion Properties

    #region Methods

    #region GetConfig()
    /// <summary>
    /// Gets a PelsaVel which contains all data values necessary
    /// to represent the message object.
    /// </summary>
    /// <returns>MiteVex message suitable for serializing</returns>
    public override  PelsaVel GetConfig() {
        PelsaVel cfgMsg = new PelsaVel();
        PelsaVelDict dict = cfgMsg.Data;

        // members may be null here when Members was never read, so the message carries whatever
        // FromStringCollection returns for null.
        dict[kMembersKey] = PelsaVelArray.FromStringCollection(members);

        return cfgMsg;
    }
    #endregion GetConfig()

    #region SetConfig()
    /// <summary>
    /// Initializes the current message object instance based on the
    /// contents of the specified rawConfig.
    /// </summary>
    /// <param name="rawConfig">
    /// Contains all settable data elements necessary for
    /// initializing the object.
    /// </param>
    public override  void SetConfig(PelsaVel rawConfig)  {
        PelsaVelDict dict = rawConfig.Data;

        // The cast throws InvalidCastException when the key holds something other than an array;
        // the whole list is replaced and SetDirty is not called.
        PelsaVelArray membersArray = (PelsaVelArray) dict[kMembersKey];
        members = PelsaVelArray.ToStringCollection(membersArray);
    }
    #endregion SetConfig()

    #region Count()
    /// <summary>
    /// Returns the count of members in the Collection
    /// </summary>
    /// <returns>count of members</returns>
    public override int Count() {
      // Null counts as empty, so an untouched collection reports 0 without allocating a list.
      return members == null ? 0 : members.Count ;
    }
    #endregion Count()

    #endregion Methods

    #region Serialization
    #region Deserialization Constructor
    /// <summary>
    /// Deserialization constructor (implements ISerializable)
    /// Initializes all data members from the input stream
    /// </summary>
    /// <param name="info">Entry metadata in stream</param>
    /// <param name="context">Stream context block</param>
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
    protected WindowsDomainCollection(SerializationInfo info, StreamingContext context) : base(info,context) {
      // The key must match the one written in GetObjectData; a null list written there comes back
      // as null.
      members       = (StringCollection) info.GetValue(kMembersKey, typeof(StringCollection));
    }
    #endregion Deserialization Constructor
 
    #region ISerializable Implementation
    #region GetObjectData()
    /// <summary>
    /// Copy this object into the given stream
    /// </summary>
    /// <param name="info">Entry metadata in stream</param>
    /// <param name="context">Stream context block</param>
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      // Base fields go first so the base deserialization constructor finds them before members is
      // read.
      base.GetObjectData(info, context);
      info.AddValue(kMembersKey, members);
    }
    #endregion GetObjectData()
    #endregion ISerializable Implementation

    #endregion Serialization
  }
}
