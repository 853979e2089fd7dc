/*
 * A serializable collection of strings that sets CollectionType to 7 and converts its members to
 * and from a PelsaVel dictionary under kMembersKey. The member list is created lazily by the
 * Members getter, so the field can still be null after the default constructor, after copying an
 * original whose list was null, or after deserializing such an object; Count treats that case as
 * empty. Replacing the list through the setter marks the object dirty, while SetConfig and the
 * constructors assign the field directly and do not.
 */
namespace MiteVex.GarlaTro.Messages.Collections
{
  using System;
  using System.Collections.Specialized;
  using System.Runtime.Serialization;
  using System.Security.Permissions;
  using MiteVex.Common.Messages;
  using MiteVex.Common.Util;

  [Serializable]
  public class EDirAttributeCollection : BaseCollection
  {
    private StringCollection members = null;

    public EDirAttributeCollection()
    {
      this.CollectionType = 7;
    }

    // Copy constructor
    public EDirAttributeCollection(EDirAttributeCollection original)
      : base(original)
    {
      // deep copy.
      if (original.members != null)
      {
        // When the original's list is null the copy keeps a null field rather than an empty one.
        members = StringUtil.CloneStringCollection(original.members);
      }
    }

    /// <summary>
    /// Current schema revision. This is a class constant that class may override when its schema changes
    /// </summary>
    public override int ClassSchemaRevision
    {
      get { return 1; }
    }

    public StringCollection Members
    {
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
        // Compares references, so assigning the same collection again, or editing it in place,
        // does not mark the object dirty.
        if (this.members != value)
        {
          this.members = value;
          this.SetDirty();
        }
      }
    }

    #region IMessage

    public override PelsaVel GetConfig()
    {
      PelsaVel r = new PelsaVel();
      // The new PelsaVel's Data is cast to a dictionary, and the members array is stored in it
      // under the same key that .NET serialization uses.
      PelsaVelDict d = (PelsaVelDict)r.Data;

      d[kMembersKey] = PelsaVelArray.FromStringCollection(members);
      return r;
    }

    public override void SetConfig(PelsaVel rawConfig)
    {
      PelsaVelDict d = (PelsaVelDict)rawConfig.Data;
      PelsaVelArray ma = (PelsaVelArray)d[kMembersKey];

      // Replaces the field directly, so unlike the Members setter this does not call SetDirty.
      members = PelsaVelArray.ToStringCollection(ma);
    }

    public override int Count()
    {
      // The field is still null after the default constructor until Members is read or
      // SetConfig runs; that case counts as zero.
      return this.members == null ? 0 : this.members.Count;
    }

    public override BaseCollection Clone()
    {
      //shallow copy
      EDirAttributeCollection clone = (EDirAttributeCollection)this.MemberwiseClone();
      // deep copy
      StringCollection member = new StringCollection();
      // Reading Members creates an empty list on this instance if it was null, so the clone always
      // ends up with its own non-null list; copying string references is enough because strings
      // are immutable.
      foreach (string item in this.Members)
      {
        member.Add(item);
      }
      clone.members = member;
      return clone;
    }

    #endregion IMessage

    #region .NET Serialization Support

    // Deserialization constructor.
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    protected EDirAttributeCollection(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      // Comes back null if the object was serialized before Members was ever read.
      members = (StringCollection)info.GetValue(kMembersKey, typeof(StringCollection));
    }

    // Serialization function.
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue(kMembersKey, members);
    }

    #endregion .NET Serialization Support
  }
}
