using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections.Specialized;

using MiteVex.Common.Messages;
using MiteVex.Common.Util;

namespace MiteVex.GarlaTro.Messages.Collections  {
  /// <summary>
  /// Summary description for WindowsAdClassCollection.
  /// </summary>
  [Serializable()]
  public class WindowsAdClassCollection : BaseCollection {
    #region Data
    /// <summary>
    /// Left null until Members is read or a config or stream fills it; Count and Clone accept null.
    /// </summary>
    private StringCollection members;
    #endregion Data

    #region Construction
    #region ctor() 
    /// <summary>
    /// Default Constructor
    /// </summary>
    public WindowsAdClassCollection() {
      // The collection type is set here only; the copy and deserialization constructors rely on
      // the base to carry it.
      CollectionType = RegistrationFilterTags.kWindowsAdClassIndex;
    }
    #endregion ctor()

    #region Copy-Ctor(original)
    /// <summary>
    /// Copy Constructor
    /// Copies the values from an original instance to this instance
    /// </summary>
    public WindowsAdClassCollection(WindowsAdClassCollection original)
      : base(original) {
      // A null list in the original stays null, so Count is 0 and the getter creates one on first
      // use.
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
    /// Gets or sets the list of classes in the collection
    /// </summary>
    public StringCollection Members {
      get { 
        if (members == null)
            members = new StringCollection();
        return members; 
      }
      set {
        // Reference comparison only: the same list is no change, and edits to the list's contents
        // never mark the object dirty.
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

        // members may be null when Members was never read; FromStringCollection receives it as is.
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

        // Throws InvalidCastException if the key holds a non-array; the list is replaced without
        // calling SetDirty.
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
      return members == null ? 0 : members.Count ;
    }
    #endregion Count()

    #region Clone (IClonable) 
    /// <summary>
    /// Clone the instance
    /// </summary>
    /// <returns>New copy of the original instance</returns>
    public override BaseCollection Clone() {
      // MemberwiseClone alone would leave the clone sharing the same StringCollection, so the list
      // is copied below.
      WindowsAdClassCollection obj = (WindowsAdClassCollection) MemberwiseClone();

      // deep copy reference types
      if (members != null) {
        // A fresh list with the same strings keeps the clone and the original independent; null
        // stays null.
        StringCollection lMembersCopy = new StringCollection();
        foreach (string str in members) 
          lMembersCopy.Add(str);
        obj.members = lMembersCopy;
      }
      
      return obj;
    }
    #endregion Clone (IClonable) 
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
    protected WindowsAdClassCollection(SerializationInfo info, StreamingContext context) : base(info,context) {
      // Must use the same key as GetObjectData; a null list written there is read back as null.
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
      // Base fields are written first to match the order of the base deserialization constructor.
      base.GetObjectData(info, context);
      info.AddValue(kMembersKey, members);
    }
    #endregion GetObjectData()
    #endregion ISerializable Implementation

    #endregion Serialization
  }
}
